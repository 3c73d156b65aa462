namespace BeastBreaker
{
    /// <summary>The camera that films the map.</summary>
    public class WorldCamera : VoSingleton<WorldCamera>
    {
        public CameraShaker shaker;

        public override void Awake()
        {
            base.Awake();
            if (shaker == null)
            {
                shaker = GetComponent<CameraShaker>();
            }
            if (shaker == null)
            {
                shaker = gameObject.AddComponent<CameraShaker>();
            }
        }
    }
}
