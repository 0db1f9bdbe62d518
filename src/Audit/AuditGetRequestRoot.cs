using System.Collections.Generic;

namespace LandeRen.Foundation.Audit
{
    /// <summary>
    /// A report or count request whose lists exist from the start, ready to be added to.
    /// </summary>
    public class AuditGetRequestRoot : IAuditGetRequestRoot
    {
        public List<string> SelectAttributes { get; set; } = new List<string>();

        public List<string> CountColumns { get; set; } = new List<string>();

        public Dictionary<string, List<string>> Filters { get; set; } = new Dictionary<string, List<string>>();
    }
}
