/*
 * Supplies the service-type values passed with requests to the logging and auditing services.
 */
using LandeRen.Foundation.Common.Web;

namespace LandeRen.Foundation.Common
{
    public class LoggingServiceType : AllServiceTypes
    {
        private LoggingServiceType(string appName)
            : base(appName)
        {

        }

        public static LoggingServiceType LOGGING_SERVICE = new LoggingServiceType("log");

        /// <summary>
        /// Same instance as LOGGING_SERVICE, so audit calls use the "log" type.
        /// </summary>
        public static LoggingServiceType AUDIT_SERVICE = LOGGING_SERVICE;
    }
}
