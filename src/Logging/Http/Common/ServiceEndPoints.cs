/*
 * Path segments joined with a base URL to form logging and auditing endpoints.
 */
namespace LandeRen.Foundation.Logging.Http.Common
{
    public static class ServiceEndPoints
    {
        public const string LOGGING_SERVICE_URL = "/svc-fnd-log/services/logging";
        public const string AUDITING_SERVICE_URL = "/svc-fnd-log/services/auditing";
    }

}
