namespace Lorvolia.SD.Win8.Enumerators
{
    /// <summary>
    /// The preset grid layouts of ListHelper.StyleItemsForVariableGridViewById; 0 and any other
    /// id fall back to uniform tiles.
    /// </summary>
    public enum EnuPredefinedList
    {
        StyleFullPane = 1,
        StyleFullPaneClassified,
        StyleFullPaneClassifiedBig,
        StyleFullPaneClassifiedReverse,
        StyleFullPaneClassifiedSquare,
        StyleFullPaneClassifiedWide,
        StyleTripleItemPane,
        StyleAudioPodcasts,
        StylePlayedMusics,
        StyleLastAudioPodcasts,
        StyleShows,
        StyleVideos,
        StyleVideosFirstMedium,
        StyleVideosAllSmall,
        StyleDestaqueFirstBig,
        StyleRubricas
    }
}

namespace Lorvolia.SD.Win8.Data.Enums
{
    /// <summary>
    /// Where a data manager reads from. Only DatabaseOnly (the stored copy alone) and WebApiOnly
    /// (always remote when connected) change AbstractDataManager's choice; the others read the
    /// stored copy while it is fresh and go remote otherwise.
    /// </summary>
    public enum DataSourcePolicy
    {
        Default = 0,
        DatabaseOnly,
        WebApiOnly,
        OnlineIfFails,
        LocalOrRemote,
        UseOnlineFirst,
        NetworkPriority,
        CacheOrLive,
        Any,
        Auto
    }
}
