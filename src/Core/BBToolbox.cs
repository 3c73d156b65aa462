namespace BeastBreaker
{
    /// <summary>Scene-independent helpers: the aiming cursor and the scene transitioner.</summary>
    public class BBToolbox : VoSingleton<BBToolbox>
    {
        public AimingCursor cursor;
        public global::Shared.SceneTransitioner sceneTransitioner;
    }
}
