namespace RalsaLio
{
    /// <summary>
    /// Where a resource is loaded from. The name is also the prefix of ResourceManager's cache key.
    /// </summary>
    public enum ResourceLocation
    {
        Resources,
        StreamingAssets,
        SDCard,
        Web
    }
}
