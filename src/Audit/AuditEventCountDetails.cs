namespace LandeRen.Foundation.Audit
{
    /// <summary>
    /// How many audit records have the given value for a predicate.
    /// </summary>
    public class AuditEventCountDetails
    {
        public string Predicate { get; set; }

        public string Value { get; set; }

        public int Count { get; set; }
    }
}
