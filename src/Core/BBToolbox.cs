namespace BeastBreaker
{
    /// <summary>Scene-independent helpers: the aiming cursor and the scene transitioner.</summary>
    public class BBToolbox : VoSingleton<BBToolbox>
    {
        public AimingCursor cursor;
        public global::Shared.SceneTransitioner sceneTransitioner;

        public override void Awake()
        {
            base.Awake();
            if (cursor == null)
            {
                cursor = GetComponent<AimingCursor>();
            }
            if (cursor == null)
            {
                cursor = gameObject.AddComponent<AimingCursor>();
            }
            if (sceneTransitioner == null)
            {
                sceneTransitioner = GetComponent<global::Shared.SceneTransitioner>();
            }
            if (sceneTransitioner == null)
            {
                sceneTransitioner = gameObject.AddComponent<global::Shared.SceneTransitioner>();
            }
        }
    }
}
