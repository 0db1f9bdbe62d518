using LandeRen.Foundation.Common;
using LandeRen.Foundation.HttpClient;
using LandeRen.Foundation.Logging.Http.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;

namespace LandeRen.Foundation.Audit
{
    /// <summary>
    /// Static client for the audit service; AuditBaseUrl and the interceptor list are shared by all
    /// callers.
    /// </summary>
    public class AuditClient
    {
        public static string AuditBaseUrl { get; set; }

        protected static List<IAuditInterceptor> interceptors = new List<IAuditInterceptor>();

        public interface IAuditInterceptor
        {
            void BeforeSave(List<AuditModel> events);
        }


        /// <summary>
        /// AuditClient provides ability to get a complete snapshot of an audit entry, which includes, audit metadata, 
        /// annotations and events.
        /// </summary>
        /// <param name="requestContext"></param>
        /// <param name="auditRequest">Request for Get audit </param>
        /// <returns>AuditGetResponse.</returns>
        /// <value>AuditGetResponse, whcih contains a collection of audit report, nested in a list of results.
        /// In case of an error the Results collection will be empty.</value>
        /// <exception cref="HttpResponseException">When the server provides an error.</exception>
        public static AuditGetResponse GetAuditsReport(RequestContext requestContext, IAuditGetRequestRoot auditRequest)
        {
            Tuple<bool, HttpStatusCode, string, HttpClientException> response = null;
            AuditGetResponse aGetResponse = new AuditGetResponse();

            try
            {
                // The tenant of the request context is sent as a query parameter, so results are
                // limited to that tenant.
                ListDictionary paramList = new ListDictionary();
                paramList.Add("tenantId", requestContext.TenantId);

                string endPoint = HttpClientCoreUtility.CreateEndpoint(AuditBaseUrl, ServiceEndPoints.AUDITING_SERVICE_URL, "event", paramList);
                response = HttpClientCoreUtility.DoPost(requestContext, LoggingServiceType.AUDIT_SERVICE, endPoint, auditRequest);

                // A non-OK status without an HttpClientException falls through and returns an
                // empty response instead of throwing.
                if (response.Item2 == HttpStatusCode.OK && response.Item3 != null)
                {
                    aGetResponse = JsonConvert.DeserializeObject<AuditGetResponse>(response.Item3);
                }

                else
                {
                    if (response.Item4 != null)
                    {
                        throw response.Item4.ToHttpResponseException();
                    }
                }

                return aGetResponse;

            }
            catch (Exception)
            {
                throw;
            }

        }


        /// <summary>
        /// Saves a single or a collection of Audit records. 
        /// Authorization tokens may also be included along in the request.
        /// </summary>
        /// <param name="requestContext"></param>
        /// <param name="listAuditModel"></param>
        /// <returns>Tuple HttpStatuscode, string Message (if success or error)!</returns>
        /// <exception cref="ArgumentNullException"></exception> list list is empty.
        /// <exception cref="ArgumentNullException"></exception> if the audit list contains an item where the predicate list is empty1
        public static Tuple<bool, HttpStatusCode, string, HttpClientException> SaveAuditRecord(RequestContext requestContext, List<AuditModel> listAuditModel)
        {
            Tuple<bool, HttpStatusCode, string, HttpClientException> response = null;

            // The endpoint is built before validation, so a bad base URL fails here before the
            // argument check runs.
            string endPoint = HttpClientCoreUtility.CreateEndpoint(AuditBaseUrl, ServiceEndPoints.AUDITING_SERVICE_URL, "saveaudit", null);

            //if request is empty, then throw an exception
            if (listAuditModel == null || listAuditModel?.Count == 0 || listAuditModel?.Find(x => x.predicates == null || x.predicates?.Count == 0) != null)
            {
                // Null, empty, or any record with null or empty predicates rejects the whole batch
                // before interceptors run.
                throw new ArgumentNullException(nameof(listAuditModel));
            }

            //intercept the call
            IAuditInterceptor[] current;
            lock (interceptors)
            {
                current = interceptors.ToArray();
            }
            foreach (var interceptor in current)
            {
                // Interceptor exceptions are swallowed so a failing hook never blocks saving the
                // audit records.
                try
                {
                    interceptor.BeforeSave(listAuditModel);
                }
                catch (Exception)
                {
                }
            }

            try
            {
                response = HttpClientCoreUtility.DoPost(requestContext, LoggingServiceType.AUDIT_SERVICE, endPoint, listAuditModel);

                // This exception is caught just below, so an HTTP error reaches the caller as a
                // ServiceUnavailable tuple with its message, not as a thrown exception.
                if (response.Item4 != null)
                {
                    throw response.Item4.ToHttpResponseException();
                }
            }
            catch (Exception e)
            {
                response = new Tuple<bool, HttpStatusCode, string, HttpClientException>(false, HttpStatusCode.ServiceUnavailable, e.Message, null);//HttpStatusCode represents a problem here so do not log
            }
            return response;
        }

        /// <summary>
        /// AnnotateAuditIds to add a comment to audit record in a batch process.
        /// </summary>
        /// <param name="requestContext"></param>
        /// <param name="annotationCollection">Required Fields:  Audit Id and Comment )</param>
        /// <returns>If all entries are "created" returns true, otherwise  returns false (example: one audit entry might not be found resulting in a false return type.)</returns>
        /// <exception cref="ArgumentException">Minimum one Auditid and one the comment is required.</exception>  
        /// <exception cref="HttpResponseException">Can throw a HTTPRESPONSEexception on blocked  token</exception>  
        public static Boolean AnnotateAuditRecord(RequestContext requestContext, Dictionary<string, string> annotationCollection)
        {
            Boolean annotateSuccessFlag = false;

            // Only null or empty input is rejected; individual ids and comments are not checked
            // here.
            if (annotationCollection == null || annotationCollection.Count < 1)
            {
                throw new ArgumentException("Invalid Input", nameof(annotationCollection));
            }

            Tuple<bool, HttpStatusCode, string, HttpClientException> response = null;
            string endPoint = HttpClientCoreUtility.CreateEndpoint(AuditBaseUrl, ServiceEndPoints.AUDITING_SERVICE_URL, "annotations", null);

            // Unlike the save methods, transport exceptions from DoPost are not caught and
            // propagate to the caller.
            response = HttpClientCoreUtility.DoPost(requestContext, LoggingServiceType.AUDIT_SERVICE, endPoint, annotationCollection);

            // Only 201 Created counts as success; 200 OK or any other status returns false.
            if (response.Item2 == HttpStatusCode.Created) //CREATED!
            {
                annotateSuccessFlag = true;
            }

            else
            {
                // A non-Created status without an HttpClientException returns false rather than
                // throwing.
                if (response.Item4 != null)
                {
                    throw response.Item4.ToHttpResponseException();
                }
            }
            return annotateSuccessFlag;
        }

        /// <summary>
        /// This method is useful for getting Counts of audit logs, without returning an entire blob of data.
        /// AuditClient provides ability to get counts or a snapshot of an audit entry.
        /// </summary>
        /// <example>
        ///         string predicateString = "OrderRequest.OrderRef.Requests.Category.Product.Code ";
        ///
        ///         IAuditGetRequestRoot fromThesePredicates = new AuditGetRequestRoot();
        ///
        ///         fromThesePredicates.CountColumns.Add(predicateString);
        ///
        ///         fromThesePredicates.Filters.Add(predicateString, new List<string> { "EDG-3", "NEVEROUT" });
        ///
        /// </example>
        /// <param name="requestContext"></param>
        /// <param name="auditRequest">MANDATORY: MUST HAVE COUNT COLUMNS AND ONLY COUNT AUDIT COLUMNS: Optionally populate AuditEventsStart and End as an input parameter</param>
        /// <returns>AuditGetModel Contains a list of AuditEventCountDetails</returns>
        /// <value>Counts are taken for the tenant of the Request Context.</value>
        /// <exception cref="ArgumentException">Thrown if no count columns are provided, since this call ought to be made for counting only.</exception>
        /// <exception cref="HttpResponseException">When the server provides an error.</exception> 
        public static List<AuditEventCountDetails> GetAuditCounts(RequestContext requestContext, IAuditCountRequestRoot auditRequest)
        {
            //For Count only calls, select attributes not allowed!
            if (auditRequest.SelectAttributes != null && auditRequest.SelectAttributes.Count > 0)
            {
                throw new ArgumentException("auditRequest cannot have any SelectAttributes.");
            }

            AuditGetResponse aGetResponse = GetAuditCountDetails(requestContext, auditRequest);
            // An empty Results list, such as after a non-OK reply with no exception, gives an
            // empty list rather than an index error.
            if (aGetResponse.Results.Count == 0)
            {
                return new List<AuditEventCountDetails>();
            }

            //there will always be one and only one AuditGetModel in this list.
            return aGetResponse.Results[0].Counts;


        }


        /// <summary>
        /// AuditClient provides ability to get counts or a snapshot of an audit entry.
        /// </summary>
        /// <param name="requestContext"></param>
        /// <param name="auditRequest"></param>
        /// <returns>AuditGetResult</returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="HttpResponseException">When the server provides an error.</exception>
        public static AuditGetResponse GetAuditCountDetails(RequestContext requestContext, IAuditCountRequestRoot auditRequest)
        {
            //Check for a valid count column and Matching Filter
            if (auditRequest.CountColumns == null || auditRequest.CountColumns.Count == 0)
            {
                // At least one count column is required, otherwise there is nothing to count.
                throw new ArgumentException("auditRequest must have at least one count column which is the predicate to be counted.");
            }
            else
            {
                //Check for a valid filter to match each count column
                foreach (var item in auditRequest.CountColumns)
                {
                    if (!auditRequest.Filters.ContainsKey(item.ToString()))
                    {

                        throw new ArgumentException("auditRequest must have a filter for each count column to indicate desired values");
                    }
                }
            }
            Tuple<bool, HttpStatusCode, string, HttpClientException> response = null;

            AuditGetResponse aGetResponse = new AuditGetResponse();

            try
            {
                ListDictionary paramList = new ListDictionary();
                paramList.Add("tenantId", requestContext.TenantId);

                string endPoint = HttpClientCoreUtility.CreateEndpoint(AuditBaseUrl, ServiceEndPoints.AUDITING_SERVICE_URL, "event/counts", paramList);


                response = HttpClientCoreUtility.DoPost(requestContext, LoggingServiceType.AUDIT_SERVICE, endPoint, auditRequest);

                // Same handling as GetAuditsReport: non-OK without an HttpClientException yields
                // an empty AuditGetResponse.
                if (response.Item2 == HttpStatusCode.OK && response.Item3 != null)
                {
                    aGetResponse = JsonConvert.DeserializeObject<AuditGetResponse>(response.Item3);
                }

                else
                {
                    if (response.Item4 != null)
                    {
                        throw response.Item4.ToHttpResponseException();
                    }
                }

                return aGetResponse;

            }
            catch (Exception)
            {
                throw;
            }
        }

        public static void RegisterInterceptor(IAuditInterceptor interceptor)
        {
            if (interceptor == null)
            {
                throw new ArgumentException("interceptor cannot be null", "interceptor");
            }
            // Duplicates are not rejected; an interceptor registered twice runs twice per save.
            lock (interceptors)
            {
                interceptors.Add(interceptor);
            }
        }

        public static void UnRegisterInterceptor(IAuditInterceptor interceptor)
        {
            // Removes only the first matching registration; removing an unregistered interceptor
            // does nothing.
            lock (interceptors)
            {
                interceptors.Remove(interceptor);
            }
        }

    }

}
