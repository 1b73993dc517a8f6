/*
 * HTTP client for the web API whose request methods record failures in Error instead of throwing.
 * Each verb method builds the full address from ApiRequestManager's shared settings, sends through
 * SendRequest, and deserializes the JSON reply only when no error was recorded. SendRequest
 * attaches the shared token, clears the previous error, and sends with its own cancellation
 * timeout; IsRequestSuccess, ErrorCode and ErrorMessage expose the outcome, and a failing call
 * returns default(T) or false. Error and CURRENT_JOBID describe only the latest request, so check
 * them before the instance sends another. The job methods read a server-side job's context, status
 * or result by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using evsaNor.Sync;
using evsaNor.Sync.ConstantValues;
using evsaNor.Sync.Types;

using Exception = System.Exception;

namespace evsaNor.ApiCommunication2
{
    public class WebApiHttpClient : HttpClient
    {
        #region Public Properties

        /// <summary>
        /// Null after a successful request. It is set by SendRequest, the verb methods' catch
        /// blocks and the public SetError methods, and reset at the start of every send.
        /// </summary>
        protected ResponseError Error { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Fetched with a POST whose body is the JSON text null, not with a GET.
        /// </summary>
        public async Task<JobQueueContext> GetJobContext(Guid jobId)
        {
            return await PostAsync<JobQueueContext>($"jobs/{jobId}", null).ConfigureAwait(false);
        }

        public async Task<TaskStatus> GetJobStatus(Guid jobId)
        {
            JobQueueContext context = await GetJobContext(jobId).ConfigureAwait(false);            
            // Returns Faulted if the request failed and returned no context; Error holds the failure.
            return context?.Status ?? TaskStatus.Faulted;
        }
        
        public async Task<T> GetJobResult<T>(Guid jobId)
        {
            return await GetAsync<T>($"jobresult\\{jobId}").ConfigureAwait(false);
        }

        /// <summary>
        /// Taken from the JobId header of the latest response; a response without that header
        /// resets it to null.
        /// </summary>
        public Guid? CURRENT_JOBID { get; private set; } = null;

        #region Constructors

        public WebApiHttpClient(string baseAddress)
        {
            Init(baseAddress, string.Empty);
        }

        public WebApiHttpClient(string baseAddress, string apiPrefix)
        {
            Init(baseAddress, apiPrefix);
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Writes the static addresses shared by every client, so creating a client changes where
        /// all existing clients send. Without a prefix, ApiAddress keeps any value set earlier.
        /// </summary>
        private void Init(string baseAddress, string apiPrefix)
        {
            // A value of -1 ms gives HttpClient an infinite timeout. SendRequest applies its own
            // per-request cancellation instead, so HttpClient's default 100 s limit cannot cut a
            // longer timeOut short.
            Timeout = new TimeSpan(0, 0, 0, 0, -1);

            ApiRequestManager.SetBaseAddress(baseAddress ?? "");
            if (!string.IsNullOrEmpty(apiPrefix))
            {
                ApiRequestManager.SetApiAddress( baseAddress + "/" + apiPrefix);
            }
        }

        private void TryAppendTokenToRequest(HttpRequestMessage msg)
        {
            if (ApiRequestManager.TOKEN != null)
            {
                // Uses the token's implicit conversion to string: token type, a space, then access
                // token.
                msg.Headers.Add("Authorization", ApiRequestManager.TOKEN);
            }

            // Resets the previous request's error, so IsRequestSuccess afterwards describes only
            // this request.
            ClearErrorInfo();
        }

        /// <summary>
        /// Only the first JobId header value is read.
        /// </summary>
        private void ValidateResponse(HttpResponseMessage response)
        {
            if (response.Headers.TryGetValues("JobId", out IEnumerable<string> values))
            {
                IEnumerator<string> valEnumer = values.GetEnumerator();
                valEnumer.MoveNext();
                // If the header is present but not a Guid, this returns without touching
                // CURRENT_JOBID, so the earlier value stays.
                if (Guid.TryParse(valEnumer.Current, out Guid jobid))
                {
                    CURRENT_JOBID = jobid;
                    return;
                }
            }
            else
            {
                CURRENT_JOBID = null;
            }
        }

        private void ClearErrorInfo()
        {
            Error = null;
        }

        #endregion Private Methods

        #region Public Properties

        /// <summary>
        /// True when the most recent request on this instance recorded no error, and also before
        /// any request has been made.
        /// </summary>
        public bool IsRequestSuccess
        {
            get
            {
                return Error == null;
            }
        }

        /// <summary>
        /// WebApiUndefined when the last request succeeded.
        /// </summary>
        public LANDAVIKApplicationError ErrorCode
        {
            get
            {
                return Error?.GetErrorCode() ?? LANDAVIKApplicationError.WebApiUndefined;
            }
        }

        /// <summary>
        /// Empty string when the last request succeeded.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return Error?.GetErrorMessage() ?? string.Empty;
            }
        }

        #endregion Public Properties

        /// <summary>
        /// Lets a caller record a connectivity failure found before sending, so IsRequestSuccess
        /// reports it until the next request clears it.
        /// </summary>
        public void SetErrorNoInternetConnection()
        {
            Error = ResponseError.SetError(LANDAVIKApplicationError.NoInternetConnection);
        }

        public void SetErrorBadRequest(Exception ex)
        {
            Error = ResponseError.SetError(ex, HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// Returns the response body even for non-success statuses, so callers must test
        /// IsRequestSuccess before using it. timeOut is in seconds; zero or less means 100.
        /// </summary>
        private async Task<string> SendRequest(HttpRequestMessage msg, int timeOut = 0)
        {
            var result = string.Empty;
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeOut > 0 ? timeOut : 100)))
            {
                try
                {
                    TryAppendTokenToRequest(msg);
                    HttpResponseMessage response = await SendAsync(msg, cts.Token).ConfigureAwait(false);
                    ValidateResponse(response);
                    result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Error responses are parsed from the body text, and the status code decides
                    // fallbacks such as the one for 401.
                    if (!response.IsSuccessStatusCode)
                    {
                        Error = ResponseError.SetError(result, response.StatusCode);
                    }
                }
                catch (OperationCanceledException) when (cts.IsCancellationRequested)
                {
                    // Only a cancellation caused by this token's timeout lands here; other
                    // cancellations fall through to the general catch.
                    Error = ResponseError.SetError(LANDAVIKApplicationError.ConnectionTimeout);
                }
                catch(HttpRequestException hre)
                {
                    // Transport failures such as an unreachable host are recorded as 503, which
                    // ResponseError maps to ServerCouldNotBeReached.
                    Error = ResponseError.SetError(hre, HttpStatusCode.ServiceUnavailable);
                }
                catch (Exception er)
                {
                    // Any other failure, including one thrown while parsing the error body,
                    // becomes a 400 with no application code, so ErrorMessage reports the
                    // unknown-communication text.
                    Error = ResponseError.SetError(er, HttpStatusCode.BadRequest);
                }
            }

            return result;
        }

        public virtual string GetFullAddress(string path)
        {
            string addr = !string.IsNullOrWhiteSpace(ApiRequestManager.ApiAddress) 
                ? ApiRequestManager.ApiAddress 
                : ApiRequestManager.BaseAddress;

            Uri u = new Uri(new Uri(($"{addr}/")), path != null ? path: "");
            return u.ToString();
        }

        /// <summary>
        /// Keys and values are joined as given, without escaping: {a:1, b:2} gives url?a=1&amp;b=2.
        /// Null or empty parameters leave url unchanged.
        /// </summary>
        private string AddParametersToUrl(string url, Dictionary<string, string> parameters)
        {
            if (parameters != null && parameters.Any())
            {
                url += "?" + string.Join("&", parameters.Select(s => (s.Key + "=" + s.Value)));
            }

            return url;
        }

        #region Public Methods

        /// <summary>
        /// Posts the form fields to BaseAddress/token, ignoring ApiAddress. On success it stores
        /// the token statically, so every client sends it from then on; on failure it returns null.
        /// </summary>
        public virtual async Task<LoginTokenContract> Login(Dictionary<string, string> formData)
        {
            LoginTokenContract ret = null;
            try
            {
                var content = new FormUrlEncodedContent(formData);

                using (var msg = new HttpRequestMessage(new HttpMethod("POST"),
                    ApiRequestManager.BaseAddress + "/token"))
                {
                    msg.Content = content;

                    var r = await SendRequest(msg).ConfigureAwait(false);

                    if (IsRequestSuccess)
                    {
                        ret = ApiRequestManager.Deserialize<LoginTokenContract>(r);
                        ApiRequestManager.TOKEN = ret;
                    }
                }
            }
            catch(Exception ex)
            {
                Error = ResponseError.SetError(ex, HttpStatusCode.BadRequest);
            }

            return ret;
        }

        /// <summary>
        /// Clearing the static token removes the Authorization header from later requests of all
        /// clients.
        /// </summary>
        public static void Logout()
        {
            ApiRequestManager.TOKEN = null;
        }

        /// <summary>
        /// Returns default(T) on any failure. For reference types this looks the same as a JSON
        /// null reply unless IsRequestSuccess is checked.
        /// </summary>
        public virtual async Task<T> GetAsync<T>(string path, Dictionary<string, string> parameters = null)
        {
            T ret = default(T);
            try
            {
                path = GetFullAddress(path);
                path = AddParametersToUrl(path, parameters);

                using (var msg = new HttpRequestMessage(new HttpMethod("GET"),
                    path))
                {
                    var r = await SendRequest(msg).ConfigureAwait(false);

                    if (IsRequestSuccess)
                    {
                        ret = ApiRequestManager.Deserialize<T>(r);
                    }
                }
            }
            catch(Exception ex)
            {
                Error = ResponseError.SetError(ex, HttpStatusCode.BadRequest);
            }

            return ret;
        }

        /// <summary>
        /// timeOut, in seconds, is passed on to SendRequest; zero keeps the 100 s default.
        /// </summary>
        public virtual async Task<T> PostAsync<T>(string path, object objToSend, int timeOut = 0)
        {
            T ret = default(T);
            try
            {
                var content = ApiRequestManager.BuildMessageContent(objToSend);

                using (var msg = new HttpRequestMessage(new HttpMethod("POST"),
                    GetFullAddress(path)))
                {
                    msg.Content = content;
                    var r = await SendRequest(msg, timeOut).ConfigureAwait(false);

                    if (IsRequestSuccess)
                    {
                        ret = ApiRequestManager.Deserialize<T>(r);
                    }
                }
            }
            catch(Exception ex)
            {
                Error = ResponseError.SetError(ex, HttpStatusCode.BadRequest);
            }

            return ret;
        }

        public virtual async Task<T> PutAsync<T>(string path, object objToSend)
        {
            T ret = default(T);
            try
            {
                var content = ApiRequestManager.BuildMessageContent(objToSend);

                using (var msg = new HttpRequestMessage(new HttpMethod("PUT"),
                    GetFullAddress(path)))
                {
                    msg.Content = content;
                    var r = await SendRequest(msg).ConfigureAwait(false);

                    if (IsRequestSuccess)
                    {
                        ret = ApiRequestManager.Deserialize<T>(r);
                    }
                }
            }
            catch(Exception ex)
            {
                Error = ResponseError.SetError(ex, HttpStatusCode.BadRequest);
            }

            return ret;
        }

        /// <summary>
        /// Appends the id as the last path segment, sends the object serialized as T, and reads the
        /// reply as T as well.
        /// </summary>
        public virtual async Task<T> PutAsync<T>(string path, T objToSend, Guid objId)
        {
            T ret = default(T);
            try
            {
                var content = ApiRequestManager.BuildMessageContent<T>(objToSend);

                using (var msg = new HttpRequestMessage(new HttpMethod("PUT"),
                    GetFullAddress(path + $"/{objId}")))
                {
                    msg.Content = content;
                    var r = await SendRequest(msg).ConfigureAwait(false);

                    if (IsRequestSuccess)
                    {
                        ret = ApiRequestManager.Deserialize<T>(r);
                    }
                }
            }
            catch(Exception ex)
            {
                Error = ResponseError.SetError(ex, HttpStatusCode.BadRequest);
            }

            return ret;
        }

        /// <summary>
        /// True only when the request succeeded; the response body is ignored.
        /// </summary>
        public virtual async Task<bool> PutAsync(string path, object objToSend)
        {
            bool ret = false;
            try
            {
                var content = ApiRequestManager.BuildMessageContent(objToSend);

                using (var msg = new HttpRequestMessage(new HttpMethod("PUT"),
                    GetFullAddress(path)))
                {
                    msg.Content = content;
                    await SendRequest(msg).ConfigureAwait(false);

                    if (IsRequestSuccess)
                    {
                        ret = true;
                    }
                }
            }
            catch(Exception ex)
            {
                Error = ResponseError.SetError(ex, HttpStatusCode.BadRequest);
            }

            return ret;
        }

        /// <summary>
        /// The id becomes the last path segment, e.g. items and 7 give items/7.
        /// </summary>
        public virtual async Task<bool> DeleteAsync(string path, int objIdToDelete)
        {
            bool ret = false;
            try
            {
                using (var msg = new HttpRequestMessage(new HttpMethod("DELETE"),
                    GetFullAddress(path + $"/{objIdToDelete}")))
                {
                    await SendRequest(msg).ConfigureAwait(false);

                    if (IsRequestSuccess)
                    {
                        ret = true;
                    }
                }
            }
            catch(Exception ex)
            {
                Error = ResponseError.SetError(ex, HttpStatusCode.BadRequest);
            }

            return ret;
        }

        public virtual async Task<bool> DeleteAsync(string path, Guid objIdToDelete)
        {
            bool ret = false;
            try
            {
                using (var msg = new HttpRequestMessage(new HttpMethod("DELETE"),
                    GetFullAddress(path + $"/{objIdToDelete}")))
                {
                    await SendRequest(msg).ConfigureAwait(false);

                    if (IsRequestSuccess)
                    {
                        ret = true;
                    }
                }
            }
            catch(Exception ex)
            {
                Error = ResponseError.SetError(ex, HttpStatusCode.BadRequest);
            }

            return ret;
        }

        /// <summary>
        /// Sends the object as a JSON body on a DELETE to the path as given.
        /// </summary>
        public virtual async Task<bool> DeleteAsync(string path, object objToDelete)
        {
            bool ret = false;
            try
            {
                var content = ApiRequestManager.BuildMessageContent(objToDelete);

                using (var msg = new HttpRequestMessage(new HttpMethod("DELETE"),
                    GetFullAddress(path)))
                {
                    msg.Content = content;
                    await SendRequest(msg).ConfigureAwait(false);

                    if (IsRequestSuccess)
                    {
                        ret = true;
                    }
                }
            }
            catch(Exception ex)
            {
                Error = ResponseError.SetError(ex, HttpStatusCode.BadRequest);
            }

            return ret;
        }

        #endregion Public Methods
    }
}
