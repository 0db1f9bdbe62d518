namespace LandeRen.Foundation.Audit
{
    /// <summary>
    /// A report request: the filters, and the predicates to return (SelectAttributes; none returns all).
    /// </summary>
    public interface IAuditGetRequestRoot : IAuditCountRequestRoot
    {
    }
}
