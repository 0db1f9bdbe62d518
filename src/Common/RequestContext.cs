namespace LandeRen.Foundation.Common
{
    /// <summary>
    /// The caller's context for a service call; its tenant is sent with every request.
    /// </summary>
    public class RequestContext
    {
        public string TenantId { get; set; }
    }
}
