namespace Shared
{
    /// <summary>A scene's entry point: gets the data passed to the scene transition.</summary>
    public interface ISceneDataReceiver
    {
        void OnReceivedData(SceneData data);
    }
}
