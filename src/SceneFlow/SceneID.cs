/*
 * Lists the scenes a transition can target; only Battle here.
 */
namespace Shared
{
    public enum SceneID
    {
        Battle
    }
}
