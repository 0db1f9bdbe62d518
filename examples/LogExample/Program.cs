// Example: sends two log events, then saves, annotates, reports and counts three audit records,
// against the service whose base URL is the first argument.
using LandeRen.Foundation.Audit;
using LandeRen.Foundation.Common;
using LandeRen.Foundation.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

// Both clients keep their base URL in static properties, so these must be set before any call; if
// no argument is given, args[0] throws IndexOutOfRangeException.
LoggingClient.LoggingBaseUrl = args[0];
AuditClient.AuditBaseUrl = args[0];
// Every call below goes out under this one tenant, so the reports and counts further down see only
// records saved under "example".
RequestContext context = new RequestContext { TenantId = "example" };
// This predicate name keys the saved records, the count column and the filter alike, so the three
// uses must match exactly.
string code = "OrderRequest.OrderRef.Requests.Category.Product.Code";

var logged = LoggingClient.SaveLog(context, new EventMessagesModel
{
    logs = new List<EventMessageModel>
    {
        new EventMessageModel { level = "Info", message = "Order received" },
        new EventMessageModel { level = "Warn", message = "Product NEVEROUT is low on stock" },
    },
});
Console.WriteLine($"SaveLog: {logged.Item1} {logged.Item2}");

var saved = AuditClient.SaveAuditRecord(context, new List<AuditModel>
{
    new AuditModel { predicates = new Dictionary<string, string> { { code, "EDG-3" }, { "User", "ann" } } },
    new AuditModel { predicates = new Dictionary<string, string> { { code, "NEVEROUT" }, { "User", "bob" } } },
    new AuditModel { predicates = new Dictionary<string, string> { { code, "EDG-3" }, { "User", "cy" } } },
});
Console.WriteLine($"SaveAuditRecord: {saved.Item1} {saved.Item2}");

// A request with no filters and no selected attributes reports all of the tenant's records, so the
// first one listed is annotated; if there are no records, the indexer throws.
string firstId = AuditClient.GetAuditsReport(context, new AuditGetRequestRoot()).Results[0].Audits[0].id;
bool annotated = AuditClient.AnnotateAuditRecord(context, new Dictionary<string, string> { { firstId, "Checked by ann" } });
Console.WriteLine($"AnnotateAuditRecord {firstId}: {annotated}");

// The report is fetched again so that the annotation just added appears in the output.
foreach (AuditModel audit in AuditClient.GetAuditsReport(context, new AuditGetRequestRoot()).Results[0].Audits)
{
    Console.WriteLine($"Audit {audit.id}: {string.Join(", ", audit.predicates.Select(p => p.Key + "=" + p.Value))}; annotations: {string.Join("; ", audit.annotations)}");
}

IAuditGetRequestRoot fromThesePredicates = new AuditGetRequestRoot();
fromThesePredicates.CountColumns.Add(code);
fromThesePredicates.Filters.Add(code, new List<string> { "EDG-3", "NEVEROUT" });
// On a fresh tenant, the three saved records give one count per wanted value, in filter order:
// EDG-3 counts 2 and NEVEROUT counts 1.
foreach (AuditEventCountDetails count in AuditClient.GetAuditCounts(context, fromThesePredicates))
{
    Console.WriteLine($"Count {count.Predicate}={count.Value}: {count.Count}");
}
