/// <summary>
/// Five string attribution fields, each null until it is assigned.
/// </summary>
public struct AppsFlyerConversionInfo
{
    public string UserCategory;
    public string AFChannel;
    public string CampaignID;
    public string MediaSource;
    public string AFSiteId;
}
