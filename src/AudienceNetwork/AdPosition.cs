/*
 * Ad placement values: custom, top or bottom, numbered 0 to 2.
 */
namespace AudienceNetwork
{
    public enum AdPosition
    {
        CUSTOM = 0,
        TOP = 1,
        BOTTOM = 2
    }
}
