// Stand-in for the logging and auditing web service, which cannot be had here: it keeps audit
// records in memory, per tenant, writes log events to its console, and listens where --urls says.
using LandeRen.Foundation.Audit;
using LandeRen.Foundation.Logging;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
WebApplication app = builder.Build();
Dictionary<string, List<AuditModel>> audits = new Dictionary<string, List<AuditModel>>();
int lastId = 0;

// The tenant is forwarded by the client in a header on posts, and as a query parameter on reads.
List<AuditModel> TenantAudits(string tenantId)
{
    if (!audits.TryGetValue(tenantId, out List<AuditModel> list))
    {
        list = audits[tenantId] = new List<AuditModel>();
    }
    return list;
}

IEnumerable<AuditModel> Matching(string tenantId, IAuditCountRequestRoot request)
{
    return TenantAudits(tenantId).Where(a => request.Filters.All(f => a.predicates.TryGetValue(f.Key, out string value) && f.Value.Contains(value)));
}

app.MapPost("/svc-fnd-log/services/logging/savelog", (EventMessagesModel msg, HttpRequest req) =>
{
    foreach (EventMessageModel log in msg.logs)
    {
        Console.WriteLine($"[{req.Headers["tenantId"]}] {log.level}: {log.message}");
    }
    return Results.Ok();
});

app.MapPost("/svc-fnd-log/services/auditing/saveaudit", (List<AuditModel> records, HttpRequest req) =>
{
    lock (audits)
    {
        foreach (AuditModel record in records)
        {
            record.id = (++lastId).ToString();
            TenantAudits(req.Headers["tenantId"].ToString()).Add(record);
        }
    }
    return Results.Ok();
});

app.MapPost("/svc-fnd-log/services/auditing/event", (AuditGetRequestRoot request, string tenantId) =>
{
    lock (audits)
    {
        List<AuditModel> found = Matching(tenantId ?? "", request).Select(a => new AuditModel
        {
            id = a.id,
            predicates = a.predicates.Where(p => request.SelectAttributes.Count == 0 || request.SelectAttributes.Contains(p.Key)).ToDictionary(),
            annotations = a.annotations.ToList(),
        }).ToList();
        return Results.Ok(new AuditGetResponse { Results = { new AuditGetModel { Audits = found } } });
    }
});

app.MapPost("/svc-fnd-log/services/auditing/event/counts", (AuditGetRequestRoot request, string tenantId) =>
{
    lock (audits)
    {
        List<AuditModel> found = Matching(tenantId ?? "", request).ToList();
        List<AuditEventCountDetails> counts = request.CountColumns.SelectMany(c => request.Filters[c].Select(v => new AuditEventCountDetails
        {
            Predicate = c,
            Value = v,
            Count = found.Count(a => a.predicates.TryGetValue(c, out string value) && value == v),
        })).ToList();
        return Results.Ok(new AuditGetResponse { Results = { new AuditGetModel { Counts = counts } } });
    }
});

// 201 Created when every id was found among the tenant's records, 200 when some were not.
app.MapPost("/svc-fnd-log/services/auditing/annotations", (Dictionary<string, string> comments, HttpRequest req) =>
{
    lock (audits)
    {
        List<AuditModel> records = TenantAudits(req.Headers["tenantId"].ToString());
        int found = 0;
        foreach (KeyValuePair<string, string> comment in comments)
        {
            AuditModel record = records.Find(a => a.id == comment.Key);
            record?.annotations.Add(comment.Value);
            found += record == null ? 0 : 1;
        }
        return found == comments.Count ? Results.StatusCode(201) : Results.Ok();
    }
});

app.Run();
