/*
 * Treats the server as reachable whenever the device has an active, connected network; no request
 * to the server is made.
 */
using Android.App;
using Android.Net;
using NordeRex.Core.Shared.DAL.Model;

namespace NordeRex.Android
{
    public static class Reachability
    {
        public static bool IsNordeRexReachable()
        {
            return IsNetworkAvailable();
        }

        private static bool IsNetworkAvailable()
        {
            // "connectivity" is the ConnectivityManager service name.
            var connectivityManager = Application.Context.GetSystemService("connectivity") as ConnectivityManager;
            NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
            return activeNetworkInfo != null && activeNetworkInfo.IsConnected;
        }
    }
}
