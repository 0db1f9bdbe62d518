using System.Collections.Generic;

namespace LandeRen.Foundation.Audit
{
    /// <summary>
    /// The answer to a report or count request; empty when the service gave nothing.
    /// </summary>
    public class AuditGetResponse
    {
        public List<AuditGetModel> Results { get; set; } = new List<AuditGetModel>();
    }
}
