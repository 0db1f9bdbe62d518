using System.Collections.Generic;

namespace LandeRen.Foundation.Audit
{
    /// <summary>
    /// One audit record: its id, its predicates (name to value) and the comments annotated on it.
    /// </summary>
    public class AuditModel
    {
        public string id { get; set; }

        public Dictionary<string, string> predicates { get; set; }

        public List<string> annotations { get; set; } = new List<string>();
    }
}
