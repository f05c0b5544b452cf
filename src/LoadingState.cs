namespace Ixtelin.Daltevia.Settings
{
    /// <summary>
    /// Picks the label that the loading dialog shows.
    /// </summary>
    public enum LoadingState
    {
        VERIFY_ACCOUNT,
        SYNC_SETTINGS
    }
}
