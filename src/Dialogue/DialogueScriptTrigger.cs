namespace BeastBreaker.Dialogue
{
    /// <summary>Game events that can offer a companion dialogue script.</summary>
    public enum DialogueScriptTrigger
    {
        FailedTrackingRegion,
        FoundTrackingClue,
        OnItemCrafted
    }
}
