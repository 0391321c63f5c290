/*
 * Ad sizes by height: 50 and 90 banners and a 250 rectangle, numbered 0 to 2.
 */
namespace AudienceNetwork
{
    public enum AdSize
    {
        BANNER_HEIGHT_50 = 0,
        BANNER_HEIGHT_90 = 1,
        RECTANGLE_HEIGHT_250 = 2
    }
}
