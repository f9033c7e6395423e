using System.Net.NetworkInformation;

namespace Qualeria.Utilities
{
    public static class NetHelper
    {
        private static bool? _lastResult;

        /// <summary>
        /// True when a network connection other than loopback is up. With useLastResult the first
        /// answer is kept for later calls; false asks again.
        /// </summary>
        public static bool IsConnectedToInternet( bool useLastResult = true )
        {
            if ( !useLastResult || !_lastResult.HasValue )
            {
                _lastResult = NetworkInterface.GetIsNetworkAvailable();
            }

            return _lastResult.Value;
        }
    }
}
