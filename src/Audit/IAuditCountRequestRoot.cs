using System.Collections.Generic;

namespace LandeRen.Foundation.Audit
{
    /// <summary>
    /// A count request: the predicates to count, and for each filtered predicate the wanted values.
    /// </summary>
    public interface IAuditCountRequestRoot
    {
        List<string> SelectAttributes { get; }

        List<string> CountColumns { get; }

        Dictionary<string, List<string>> Filters { get; }
    }
}
