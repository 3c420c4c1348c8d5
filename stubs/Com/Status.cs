// Stand-in for Google Play services' Com.Google.Android.Gms.Common.Api.Status (Java binding), which the game's
// Result interface names. Nothing uses it at run time, so it is bare.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }
}
