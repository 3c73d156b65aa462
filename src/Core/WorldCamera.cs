namespace BeastBreaker
{
    /// <summary>The camera that films the map.</summary>
    public class WorldCamera : VoSingleton<WorldCamera>
    {
        public CameraShaker shaker;
    }
}
