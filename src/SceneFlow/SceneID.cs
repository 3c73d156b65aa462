namespace Shared
{
    public enum SceneID
    {
        Tracking,
        Battle
    }
}
