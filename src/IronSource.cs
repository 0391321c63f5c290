/*
 * Banner position and size codes; both start at 1, and TABLET_BANNER is obsolete.
 */
using System;

public enum IronSourceBannerPosition {
    TOP = 1,
    BOTTOM = 2
}

public enum IronSourceBannerSize {
    BANNER = 1,
    LARGE_BANNER = 2,
    RECTANGLE_BANNER = 3,
    [Obsolete]
    TABLET_BANNER = 4,
    SMART_BANNER = 5
}
