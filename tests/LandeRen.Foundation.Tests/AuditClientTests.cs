/*
 * Tests AuditClient against the local service that the shared LogServiceFixture starts. xUnit
 * builds a new instance for each test, so each test saves under its own GUID tenant and sees none
 * of the records left by other tests. The constructor restores the static base URL, because two of
 * the tests overwrite it. The tests cover saving and reporting, annotating, counting,
 * interceptors, argument checks, and which calls return HTTP errors and which throw them.
 */
using LandeRen.Foundation.Audit;
using LandeRen.Foundation.Common;
using LandeRen.Foundation.HttpClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xunit;

namespace LandeRen.Foundation.Tests
{
    /// <summary>
    /// Being in this collection shares the one service process and keeps these tests from running
    /// in parallel with LoggingClientTests, since both classes change static client state.
    /// </summary>
    [Collection("LogService")]
    public class AuditClientTests
    {
        private const string Code = "OrderRequest.OrderRef.Requests.Category.Product.Code";

        private readonly LogServiceFixture service;
        /// <summary>
        /// A fresh GUID for each test means a report on this tenant holds only what that test
        /// saved; for example, SaveThree's report lists exactly its three records.
        /// </summary>
        private readonly RequestContext context = new RequestContext { TenantId = Guid.NewGuid().ToString() };

        public AuditClientTests(LogServiceFixture service)
        {
            this.service = service;
            AuditClient.AuditBaseUrl = service.BaseUrl;
        }

        private static AuditModel Record(string code, string user)
        {
            return new AuditModel { predicates = new Dictionary<string, string> { { Code, code }, { "User", user } } };
        }

        private List<AuditModel> SaveThree()
        {
            var result = AuditClient.SaveAuditRecord(context, new List<AuditModel> { Record("EDG-3", "ann"), Record("NEVEROUT", "bob"), Record("EDG-3", "cy") });
            Assert.True(result.Item1);
            return AuditClient.GetAuditsReport(context, new AuditGetRequestRoot()).Results[0].Audits;
        }

        private static AuditGetRequestRoot Filter(string code)
        {
            AuditGetRequestRoot request = new AuditGetRequestRoot();
            // This keeps only the records whose Code predicate equals the given value; a predicate
            // that has no filter is not restricted.
            request.Filters.Add(Code, new List<string> { code });
            return request;
        }

        [Fact]
        public void SavedRecords_AreReported_WithIds_Filtered_AndPerTenant()
        {
            List<AuditModel> all = SaveThree();

            List<AuditModel> filtered = AuditClient.GetAuditsReport(context, Filter("EDG-3")).Results[0].Audits;
            List<AuditModel> otherTenant = AuditClient.GetAuditsReport(new RequestContext { TenantId = "other" }, new AuditGetRequestRoot()).Results[0].Audits;

            // All three ids must be present, non-empty and distinct.
            Assert.Equal(3, all.Select(a => a.id).Where(id => !string.IsNullOrEmpty(id)).Distinct().Count());
            // Of ann/EDG-3, bob/NEVEROUT and cy/EDG-3, the EDG-3 filter must return ann and then
            // cy.
            Assert.Equal(new[] { "ann", "cy" }, filtered.Select(a => a.predicates["User"]));
            Assert.Empty(otherTenant);
        }

        [Fact]
        public void AnnotateAuditRecord_AddsTheComment_RejectsEmptyInput_AndReturnsFalseForAnUnknownId()
        {
            // The second record (bob) is annotated, so the test does not only pass for the first
            // one.
            string id = SaveThree()[1].id;

            Assert.True(AuditClient.AnnotateAuditRecord(context, new Dictionary<string, string> { { id, "checked by ann" } }));
            AuditModel annotated = AuditClient.GetAuditsReport(context, new AuditGetRequestRoot()).Results[0].Audits.Single(a => a.id == id);
            Assert.Equal(new[] { "checked by ann" }, annotated.annotations);
            // An empty dictionary is rejected with an ArgumentException, while an unknown id gives
            // false rather than an exception.
            Assert.Throws<ArgumentException>(() => AuditClient.AnnotateAuditRecord(context, new Dictionary<string, string>()));
            Assert.False(AuditClient.AnnotateAuditRecord(context, new Dictionary<string, string> { { "no-such-id", "lost" } }));
        }

        [Fact]
        public void GetAuditCounts_CountsEachWantedValue()
        {
            SaveThree();
            IAuditGetRequestRoot fromThesePredicates = new AuditGetRequestRoot();
            fromThesePredicates.CountColumns.Add(Code);
            fromThesePredicates.Filters.Add(Code, new List<string> { "EDG-3", "NEVEROUT" });

            List<AuditEventCountDetails> counts = AuditClient.GetAuditCounts(context, fromThesePredicates);

            // Trace: EDG-3, NEVEROUT, EDG-3 all pass the filter; EDG-3 matches 2 and NEVEROUT
            // matches 1, giving one entry per wanted value in list order.
            Assert.Equal(new[] { "EDG-3=2", "NEVEROUT=1" }, counts.Select(c => c.Value + "=" + c.Count));
        }

        [Fact]
        public void AuditInterceptor_ChangesWhatIsSent_UntilUnregistered()
        {
            // The interceptor edits the batch in place before it is sent, so the first record
            // arrives with its User changed.
            Interceptor interceptor = new Interceptor { OnAudits = records => records[0].predicates["User"] = "intercepted" };
            AuditClient.RegisterInterceptor(interceptor);
            AuditClient.SaveAuditRecord(context, new List<AuditModel> { Record("EDG-3", "ann") });
            // After unregistering, bob's record is saved unchanged; the report must read
            // "intercepted" and then "bob".
            AuditClient.UnRegisterInterceptor(interceptor);
            AuditClient.SaveAuditRecord(context, new List<AuditModel> { Record("EDG-3", "bob") });

            List<AuditModel> saved = AuditClient.GetAuditsReport(context, new AuditGetRequestRoot()).Results[0].Audits;
            Assert.Equal(new[] { "intercepted", "bob" }, saved.Select(a => a.predicates["User"]));
        }

        [Fact]
        public void SaveAuditRecord_RejectsBadBatches_BeforeAnyInterceptorRuns()
        {
            int calls = 0;
            Interceptor interceptor = new Interceptor { OnAudits = records => calls++ };
            AuditClient.RegisterInterceptor(interceptor);
            // The finally block unregisters the interceptor even when an assertion fails, because
            // the interceptor list is static and would otherwise reach later tests.
            try
            {
                Assert.Throws<ArgumentNullException>(() => AuditClient.SaveAuditRecord(context, null));
                Assert.Throws<ArgumentNullException>(() => AuditClient.SaveAuditRecord(context, new List<AuditModel>()));
                // A null batch, an empty batch, or a batch with a record lacking predicates each
                // gives an ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => AuditClient.SaveAuditRecord(context, new List<AuditModel> { Record("EDG-3", "ann"), new AuditModel() }));
                AuditClient.AuditBaseUrl = "not a url";
                // Even with a null batch, a bad base URL gives UriFormatException rather than
                // ArgumentNullException, so the URL is checked first; the next test's constructor
                // restores the URL.
                Assert.Throws<UriFormatException>(() => AuditClient.SaveAuditRecord(context, null));
            }
            finally
            {
                AuditClient.UnRegisterInterceptor(interceptor);
            }
            // Zero calls shows that every rejected batch failed before any interceptor ran.
            Assert.Equal(0, calls);
        }

        [Fact]
        public void HttpErrors_AreReturnedBySave_ButThrownByReportAndAnnotate()
        {
            // The service serves nothing under this path, so every call gets a 404.
            AuditClient.AuditBaseUrl = service.BaseUrl + "/not-served";

            var saved = AuditClient.SaveAuditRecord(context, new List<AuditModel> { Record("EDG-3", "ann") });
            var report = Assert.Throws<HttpResponseException>(() => AuditClient.GetAuditsReport(context, new AuditGetRequestRoot()));
            var annotate = Assert.Throws<HttpResponseException>(() => AuditClient.AnnotateAuditRecord(context, new Dictionary<string, string> { { "1", "x" } }));

            Assert.False(saved.Item1);
            // Save returns false with ServiceUnavailable instead of the 404 it got, while report
            // and annotate throw HttpResponseException carrying the 404.
            Assert.Equal(HttpStatusCode.ServiceUnavailable, saved.Item2);
            Assert.Equal(HttpStatusCode.NotFound, report.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, annotate.StatusCode);
        }

        [Fact]
        public void CountRequests_NeedCountColumnsWithFilters_AndNoSelectAttributes()
        {
            AuditGetRequestRoot withSelect = Filter("EDG-3");
            withSelect.CountColumns.Add(Code);
            withSelect.SelectAttributes.Add(Code);
            AuditGetRequestRoot withoutFilter = new AuditGetRequestRoot();
            withoutFilter.CountColumns.Add(Code);

            // Three invalid count requests are checked: one with SelectAttributes, one with no
            // CountColumns, and one whose count column has no filter values; each must give an
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => AuditClient.GetAuditCounts(context, withSelect));
            Assert.Throws<ArgumentException>(() => AuditClient.GetAuditCountDetails(context, Filter("EDG-3")));
            Assert.Throws<ArgumentException>(() => AuditClient.GetAuditCountDetails(context, withoutFilter));
        }
    }
}
