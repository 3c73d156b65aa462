namespace TestSetup
{
    /// <summary>Scene data added by test setups to change how a scene starts.</summary>
    public class TestSetupData
    {
        public bool shouldSkipAutosave;
    }
}
