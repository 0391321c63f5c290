// Stands in for the Audience Network SDK's AdView, the banner type that IAdViewBridge.Create names; nothing calls into it.
namespace AudienceNetwork
{
    public class AdView
    {
    }
}
