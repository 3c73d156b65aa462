namespace BeastBreaker.AssetManagement
{
    /// <summary>
    /// Loads are counted per group so a scene can wait for the ones it queued.
    /// </summary>
    public enum BBAssetGroup
    {
        UI,
        Regions,
        Tracking,
        ExpeditionBeastSprites,
        ExpeditionLogic
    }
}
