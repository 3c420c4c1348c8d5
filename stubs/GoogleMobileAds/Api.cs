// Stand-in for the Google Mobile Ads plugin's API types that the game's ad-client interfaces name.
// Nothing uses them at run time, so they are bare.
using System;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
    }

    public class AdRequest
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }
}
