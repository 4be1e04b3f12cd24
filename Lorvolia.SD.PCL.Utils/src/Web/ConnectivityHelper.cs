/*
 * Keeps one shared connectivity flag that callers may set directly. IsAppConnectedToInternet fills
 * the flag from CheckConnectivity only while it is still null.
 */
namespace Lorvolia.SD.PCL.Utils.Web
{
    public static class ConnectivityHelper
    {
        #region Public Properties

        /// <summary>
        /// Null means the state is not yet known. Once the flag is set, its value is returned
        /// without any new check.
        /// </summary>
        public static bool? ConnectedToInternet { get; set; }

        #endregion

        #region Public Methods

        public static bool IsAppConnectedToInternet()
        {
            if (!ConnectedToInternet.HasValue) ConnectedToInternet = CheckConnectivity();

            if (!ConnectedToInternet.HasValue) return false;

            return ConnectedToInternet.GetValueOrDefault();
        }

        private static bool CheckConnectivity()
        {
            return true;
        }

        #endregion
    }
}
