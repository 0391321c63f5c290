/// <summary>
/// The install attribution the login sends: AppsFlyer's conversion info, whose fields stay null
/// until a conversion is reported into ConversionInfo.
/// </summary>
public class AppsFlyerDataManager : Singleton<AppsFlyerDataManager>
{
    public AppsFlyerConversionInfo ConversionInfo;

    public string UserCategory { get { return ConversionInfo.UserCategory; } }
    public string CampaignID { get { return ConversionInfo.CampaignID; } }
    public string AFChannel { get { return ConversionInfo.AFChannel; } }
    public string MediaSource { get { return ConversionInfo.MediaSource; } }
}
