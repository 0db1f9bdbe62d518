using System.Collections.Generic;

namespace LandeRen.Foundation.Audit
{
    /// <summary>
    /// One result: the audit records of a report, or the counts of a count request.
    /// </summary>
    public class AuditGetModel
    {
        public List<AuditModel> Audits { get; set; }

        public List<AuditEventCountDetails> Counts { get; set; }
    }
}
