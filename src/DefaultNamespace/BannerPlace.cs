namespace DefaultNamespace
{
    /// <summary>
    /// Where a banner is requested from; its number is handed to the ad SDK.
    /// </summary>
    public enum BannerPlace
    {
        Main
    }
}
