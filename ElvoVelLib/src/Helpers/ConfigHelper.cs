using System.Configuration;
using System.Deployment.Application;

namespace ElvoVel.Helpers
{
    public class ConfigHelper
    {
        /// <summary>
        /// Values are grouped in bands: general results from 0, network and vehicle results from
        /// 10, and the TIME_OUT_ variants sit exactly 128 above their base, so 138 is
        /// NETWORK_NOT_AVAILABLE plus 128.
        /// </summary>
        public enum ErrorCodesEnum
        {
            OK = 0,
            UNKNOWN_ERROR,
            PARAM_NOT_IN_CONFIG_FILE,
            NETWORK_NOT_AVAILABLE = 10,
            REPLY_TIMEOUT,
            RX_CAN_MSG_ERROR,
            INTERNAL_ERROR,
            IGNITION_OFF,
            VEHICLE_NOT_STATIONARY,
            TIME_OUT_OK = 128,
            TIME_OUT_UNKNOWN_ERROR,
            TIME_OUT_PARAM_NOT_IN_CONFIG_FILE,
            TIME_OUT_NETWORK_NOT_AVAILABLE = 138,
            TIME_OUT_REPLY_TIMEOUT,
            TIME_OUT_RX_CAN_MSG_ERROR,
            TIME_OUT_INTERNAL_ERROR,
            TIME_OUT_IGNITION_OFF,
            TIME_OUT_VEHICLE_NOT_STATIONARY,
            /// <summary>
            /// 0x7F is 127, just below the TIME_OUT_ band.
            /// </summary>
            NOT_EVALUATED = 0x7F
        };

        /// <summary>
        /// Returns the base address used by every cloud handler, the appSettings ServiceURL when the
        /// config file sets it; the result is the same whether or not the application is network
        /// deployed.
        /// </summary>
        public static string GetURL()
        {
            _ = ApplicationDeployment.IsNetworkDeployed;
            return ConfigurationManager.AppSettings.Get("ServiceURL") ?? "https://api.telematics-cloud.example";
        }
    }
}
