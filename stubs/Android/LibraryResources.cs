// Stands in for the Resource classes that Xamarin builds into the Android libraries the app used
// (PullToRefresharp, ZXing.Net.Mobile, the SQLite component): the app's Resource.UpdateIdValues
// copies its own resource ids into these fields.
namespace PullToRefresharp
{
    /// <summary>
    /// Unlike the Resource classes Xamarin generates for these libraries, whose fields start out
    /// holding the library's own ids, every field here starts at 0, and each Styleable array starts
    /// as null, until the app's Resource.UpdateIdValues assigns it.
    /// </summary>
    public class Resource
    {
        public class Attribute
        {
            public static int contentViewId, fastScrollThumbWidth, headerIconDrawable, headerId, headerTextColor, ptrHeaderBackground,
                pullDownProgressIndicatorId, pullDownTension, pullEnabled, pullToRefreshText, refreshingText, releaseToRefreshText, snapbackDuration;
        }

        public class Color
        {
            public static int ptrsharp_sb_gradient_end, ptrsharp_sb_gradient_start, ptrsharp_sb_header_text, ptrsharp_sb_header_text_shadow;
        }

        public class Dimension
        {
            public static int fastscroll_thumb_width;
        }

        public class Drawable
        {
            public static int progress_medium_holo, ptrsharp_serious_business_gradient, serious_business_arrow, serious_business_arrow2,
                spinner_20_inner_holo, spinner_20_outer_holo;
        }

        public class Id
        {
            public static int header, header_container, icon, pullDownProgressIndicator, text;
        }

        public class Layout
        {
            public static int ptrsharp_header;
        }

        public class String
        {
            public static int library_name, ptrsharp_pull_to_refresh, ptrsharp_refreshing, ptrsharp_release_to_refresh;
        }

        public class Style
        {
            public static int HoloProgressMedium;
        }

        public class Styleable
        {
            public static int[] PullToRefresharpWrapper;
            public static int PullToRefresharpWrapper_contentViewId, PullToRefresharpWrapper_fastScrollThumbWidth, PullToRefresharpWrapper_headerIconDrawable,
                PullToRefresharpWrapper_headerId, PullToRefresharpWrapper_headerTextColor, PullToRefresharpWrapper_ptrHeaderBackground,
                PullToRefresharpWrapper_pullDownProgressIndicatorId, PullToRefresharpWrapper_pullDownTension, PullToRefresharpWrapper_pullEnabled,
                PullToRefresharpWrapper_pullToRefreshText, PullToRefresharpWrapper_refreshingText, PullToRefresharpWrapper_releaseToRefreshText,
                PullToRefresharpWrapper_snapbackDuration;
        }
    }
}

namespace ZXing.Mobile
{
    public class Resource
    {
        public class Id
        {
            public static int contentFrame;
        }

        public class Layout
        {
            public static int zxingscanneractivitylayout, zxingscannerfragmentlayout;
        }
    }
}

namespace SQLite
{
    public class Resource
    {
        public class String
        {
            public static int ApplicationName, Hello;
        }
    }
}
