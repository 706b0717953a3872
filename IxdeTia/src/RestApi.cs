/*
 * Wraps the app's remote HTTP API in a shared instance whose methods build requests, send them
 * through one static HttpClient, and turn the JSON replies into view objects. Calls that need a
 * signed-in user first await IsAuthorisedAsync. When App.Settings reports the access token as
 * expired, it renews the token with a refresh-token grant, and GetAuthSettingsFromResult writes
 * the new tokens and expiry back into App.Settings. GetHttpRequestMessage then reads AccessToken
 * for the bearer header. Reads go through ExecuteGetAsync (authenticated, with a version query) or
 * ExecuteOpenGetAsync (no header added), while writes post a view's ToString text as an
 * application/json body. Failures come back as null, default or error ApiResponse values, or
 * through the RequestDidFail, UnknownError and AuthorisationFailed events, and IsBusy is one flag
 * shared by every call on the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.Shared;
using IxdeTia.Shared.Views;
using IxdeTia.Shared.Views.Assessment;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxdeTia
{
    /// <summary>
    /// Callers normally reach this class through Instance, so event subscribers and the IsBusy and
    /// RequestFailed flags belong to that shared object. The httpClient field is static, so every
    /// instance, including any built through the public constructor, sends through the same client.
    /// </summary>
    public class RestApi
    {
        /// <summary>
        /// Carries a message the UI can show. It is either a TextResources message, the server's
        /// Message or ApiError text, or an exception message, depending on which method raises it.
        /// Handlers may run on a thread-pool thread, because the awaits before many of the raise
        /// points use ConfigureAwait(false).
        /// </summary>
        public event EventHandler<string> RequestDidFail;

        /// <summary>
        /// Raised only by AuthoriseAsync when an exception escapes the sign-in request. It carries
        /// the last HTTP status seen, which is PreconditionFailed if no response arrived, plus the
        /// exception's message and stack trace.
        /// </summary>
        public event EventHandler<ApiRequestError> UnknownError;

        /// <summary>
        /// Raised only by IsAuthorisedAsync when the token refresh gets a response that is not 200
        /// OK. A refresh that throws returns false without raising it.
        /// </summary>
        public event EventHandler AuthorisationFailed;

        /// <summary>
        /// Lock object used only while Instance creates the shared object, so two threads cannot
        /// both construct it.
        /// </summary>
        private static readonly object syncRoot = new object();

        private static RestApi instance;

        /// <summary>
        /// Double-checked lazy creation: the outer test skips the lock once the instance exists,
        /// and the inner test stops a second thread that also saw null from replacing the first
        /// thread's object. After the first call, every read returns the same object.
        /// </summary>
        public static RestApi Instance 
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                             instance = new RestApi();
                        }
                    }
                }
                
                return instance;
            }
        }

        /// <summary>
        /// Created on the first HttpClient() call and reused for every later request. The handler,
        /// timeout and User-Agent are fixed at that moment, so a later change to
        /// AppSettings.WebAPIRequestTimeout does not reach requests.
        /// </summary>
        private static HttpClient httpClient;

        /// <summary>
        /// Set true while a request runs and cleared in finally blocks. Because one flag serves all
        /// calls, a call that finishes clears it even if another call on the same instance is still
        /// running.
        /// </summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// Written only by AddToLogbookAsync, which resets it to false after authorisation succeeds
        /// and sets it true on any failure path. If authorisation fails, the flag keeps whatever
        /// value an earlier call left.
        /// </summary>
        public bool RequestFailed { get; set; }

        public RestApi()
        {
            // Records the running app version in Xamarin.Essentials' version history when the
            // shared object is first built, so version lookups elsewhere have data.
            VersionTracking.Track();
        }

        /// <summary>
        /// Builds the shared client on first use and returns the stored one afterwards. Every
        /// request in this class, including the embed lookup and the token calls, goes through it.
        /// </summary>
        private static HttpClient HttpClient()
        {
            if (httpClient.IsNull())
            {
                HttpGZipClientHandler httpClientHandler;

                // Both platform branches turn on gzip response decompression. The Android handler
                // also sets ClientCertificateOptions to Manual, and that setting is the only
                // difference between the two branches.
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    httpClientHandler = new HttpGZipClientHandler
                    {
                        AutomaticDecompression = DecompressionMethods.GZip,
                        ClientCertificateOptions = ClientCertificateOption.Manual
                    };
                }
                else
                {
                    httpClientHandler = new HttpGZipClientHandler
                    {
                        AutomaticDecompression = DecompressionMethods.GZip
                    };
                }

                // The timeout is AppSettings.WebAPIRequestTimeout seconds. A request that runs
                // longer is cancelled with a TaskCanceledException, which ExecuteGetAsync and
                // ExecuteOpenGetAsync report with MessageErrorCallingIntitializeAPI.
                httpClient = new HttpClient(httpClientHandler)
                {
                    Timeout = TimeSpan.FromSeconds(AppSettings.WebAPIRequestTimeout),
                };

                // Added to DefaultRequestHeaders, so every request from the shared client carries
                // this User-Agent without setting it per call.
                httpClient.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("MoonBoard", "1.0"));
            }

            return httpClient;
        }

        /// <summary>
        /// Builds a request that carries App.Settings.AccessToken as read at the moment of the
        /// call. Authenticated methods therefore build it after IsAuthorisedAsync has had a chance
        /// to renew the token. The sign-in and refresh calls also use this method, so they send
        /// whatever token is stored, even an empty or expired one.
        /// </summary>
        private HttpRequestMessage GetHttpRequestMessage(string url, HttpMethod method)
        {
            return new HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = method,
                Headers =
                {
                    Authorization = new AuthenticationHeaderValue("BEARER", App.Settings.AccessToken),
                }
            };
        }

        #region Contacts

        /// <summary>
        /// Posts the contact view to the approve endpoint. On success it returns the parsed
        /// response body. A non-success status gives an ApiResponse whose Status is Error and whose
        /// Message is not set. It returns null when authorisation fails or any exception is thrown,
        /// including a body that will not parse.
        /// </summary>
        public async Task<ApiResponse> ApproveContactAsync(AddContactView view)
        {
            if (await IsAuthorisedAsync())
            {
                try
                {
                    this.IsBusy = true;

                    // The content and response sit in using blocks, so both are disposed when the
                    // method leaves, whichever return path runs.
                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiApproveContact, HttpMethod.Post);
                        requestMessage.Content = content;

                        // ResponseContentRead makes SendAsync finish only after the whole body has
                        // been buffered, so the ReadAsStringAsync that follows reads from memory.
                        using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            if (response.IsSuccessStatusCode)
                            {
                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }

                            var error = JsonConvert.DeserializeObject<ApiResponse>(jsonString);

                            // Only the Error status reaches the caller here. The server's own
                            // message from the body is not copied into the returned object.
                            return new ApiResponse { Status = ApiStatus.Error };
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    this.IsBusy = false;
                }
            }

            return null;
        }


        /// <summary>
        /// Same flow as ApproveContactAsync, posted to MoonApiRemoveContact. The result is parsed
        /// JSON on success, a bare Error response on a failed status, and null when unauthorised or
        /// when an exception is thrown.
        /// </summary>
        public async Task<ApiResponse> RemoveContactAsync(AddContactView view)
        {
            if (await IsAuthorisedAsync())
            {
                try
                {
                    IsBusy = true;

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiRemoveContact, HttpMethod.Post);
                        requestMessage.Content = content;

                        using (var response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            if (response.IsSuccessStatusCode)
                            {
                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }

                            var error = JsonConvert.DeserializeObject<ApiResponse>(jsonString);

                            return new ApiResponse { Status = ApiStatus.Error };
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return null;
        }

        // Blocks a contact
        public async Task<ApiResponse> BlockContactAsync(AddContactView view)
        {
            // Same three outcomes as the other contact calls: parsed JSON on success, a bare Error
            // response on a non-success status, and null when unauthorised or on an exception. The
            // request goes to MoonApiBlockContact.
            if (await this.IsAuthorisedAsync())
            {
                try
                {
                    this.IsBusy = true;

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(
                            TextResources.MoonApiHost + TextResources.MoonApiBlockContact,
                            HttpMethod.Post);

                        requestMessage.Content = content;

                        using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            if (response.IsSuccessStatusCode)
                            {
                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }

                            var error = JsonConvert.DeserializeObject<ApiResponse>(jsonString);

                            return new ApiResponse { Status = ApiStatus.Error };
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return null;
        }

        /// <summary>
        /// Posts the contact view to MoonApiSendContactRequest and follows the contact pattern
        /// above. Callers must check for null as well as for Status Error.
        /// </summary>
        public async Task<ApiResponse> SendContactRequestAsync(AddContactView view)
        {
            if (await IsAuthorisedAsync())
            {
                try
                {
                    IsBusy = true;

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiSendContactRequest, HttpMethod.Post);
                        requestMessage.Content = content;

                        using (var response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            if (response.IsSuccessStatusCode)
                            {
                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }

                            var error = JsonConvert.DeserializeObject<ApiResponse>(jsonString);

                            return new ApiResponse
                            {
                                Status = ApiStatus.Error,
                            };
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return null;
        }

        #endregion

        #region Helper methods
        /// <summary>
        /// Unauthenticated GET. No IsAuthorisedAsync check is made, no bearer header is added and
        /// no version query is appended, so it works before any token is stored. A non-200 reply
        /// returns default(T) with no event. A timeout raises RequestDidFail with
        /// MessageErrorCallingIntitializeAPI, and any other exception raises it with
        /// MessageUnknownError.
        /// </summary>
        private async Task<T> ExecuteOpenGetAsync<T>(string url)
        {
            IsBusy = true;

            var requestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(url),
            };

            try
            {
                using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
                {
                    // Both tests must pass, so a success status other than 200 gives default(T)
                    // with no event. For example, 204 No Content is a success status but still
                    // returns default.
                    if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                    {
                        var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        return JsonConvert.DeserializeObject<T>(jsonString);
                    }
                }
            }
            catch (TaskCanceledException)
            {
                IsBusy = false;
                RequestDidFail?.Invoke(this, TextResources.MessageErrorCallingIntitializeAPI);
                return default;
            }
            catch (Exception)
            {
                IsBusy = false;
                RequestDidFail?.Invoke(this, TextResources.MessageUnknownError);
                return default;
            }
            finally
            {
                IsBusy = false;
            }

            return default;
        }

        /// <summary>
        /// Authenticated GET used by most read methods. When IsAuthorisedAsync returns false it
        /// returns default(T) without raising RequestDidFail, so a null result can mean no token, a
        /// non-200 reply, or a failure that was reported through the event.
        /// </summary>
        private async Task<T> ExecuteGetAsync<T>(string url)
        {
            // The version goes in as a query string, so the URL passed in must not already contain
            // one. For example, host + problems path + "/0" becomes ".../0?v=" followed by
            // AppSettings.CurrentAppVersion. The change happens before authorisation, but it only
            // reaches the request that is actually sent.
            url = url + "?v=" + AppSettings.CurrentAppVersion;

            if (await IsAuthorisedAsync())
            {
                // Do the work
                IsBusy = true;

                try
                {
                    var requestMessage = this.GetHttpRequestMessage(url, HttpMethod.Get);

                    using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
                    {
                        // The body is read before the status is checked, so a failed read or an
                        // unparsable 200 body ends in the general catch and raises
                        // MessageUnknownError.
                        var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        // Only a 200 reply is parsed. Any other status falls out of the using
                        // block to the final return default with no event, even a 401 from an
                        // expired token.
                        if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                        {
                            return JsonConvert.DeserializeObject<T>(jsonString);
                        }
                    }
                }
                catch (TaskCanceledException canceledException)
                {
                    IsBusy = false;
                    var message = canceledException.Message;

                    RequestDidFail?.Invoke(this, TextResources.MessageErrorCallingIntitializeAPI);
                    return default;
                }
                catch (Exception)
                {
                    IsBusy = false;
                    RequestDidFail?.Invoke(this, TextResources.MessageUnknownError);
                    return default;
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return default;
        }
        #endregion

        #region Logbook

        /// <summary>
        /// Posts a logbook entry and returns the entry the server sends back. It returns null when
        /// authorisation fails, when the server answers with an error, when it answers success with
        /// an empty entry, or when an exception is thrown. Every failure after authorisation sets
        /// RequestFailed and raises RequestDidFail with a message.
        /// </summary>
        public async Task<LogbookEntryView> AddToLogbookAsync(LogbookEntryView view)
        {
            if (await this.IsAuthorisedAsync())
            {
                try
                {
                    this.IsBusy = true;
                    RequestFailed = false;

                    // The app uses the vGrade entry rather than font when saving locally and maintains a local hidden font grade of the same.
                    // When saving to API we need to ensure we pass up the right one.
                    // Basically, if the saved grade (The font grade), matches the vGrade converted from the grade we are currently saving,
                    // then the user hasn't updated the grade, so just push up the grade as saved and the API will convert back to vGrade
                    // Else, push up the converted font grade from the vGrade we are currently saving and issued to API
                    if (App.MyMoonboard.UseVGrade && view.Grade.StartsWith("V"))
                    {
                        // Looks up the local copy of the problem by its API id, taking the first
                        // row. If no row exists, problem is null, reading problem.Grade throws,
                        // and the catch below reports the exception's message.
                        var problem = App.Workunit.ProblemRepository.FindBySql("select * from problem where apiid = ? limit 1", view.Problem.ApiId);

                        // For example, suppose the stored font grade converts to the same V grade
                        // the user submitted. Then the stored font grade is sent unchanged. If the
                        // user picked a different V grade, that V grade is converted to a font
                        // grade instead. In both cases the caller's view object keeps the
                        // rewritten Grade after the call.
                        if (GradeView.FontGradeToVGrade(problem.Grade) == view.Grade)
                        {
                            view.Grade = problem.Grade;
                        }
                        else
                        {
                            view.Grade = GradeView.VGradeToFontGrade(view.Grade);
                        }
                    }

                    // The view is serialised only after the grade rewrite above, so the body
                    // carries a font grade whenever the V-grade branch ran.
                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiAddToLogbookUri, HttpMethod.Post);
                        requestMessage.Content = content;

                        using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            // Unlike most methods here, these awaits keep the captured context, so
                            // when the call starts on the UI thread, the code after them and the
                            // RequestDidFail handlers run back on that context.
                            var jsonString = await response.Content.ReadAsStringAsync();

                            if (response.IsSuccessStatusCode)
                            {
                                var logbookEntryView = JsonConvert.DeserializeObject<LogbookEntryView>(jsonString);

                                // We can get a success response with a null object back.
                                // This is because the API has successfully processed the request.
                                // But the fact the logbook already has the entry.
                                if (logbookEntryView.IsNull())
                                {
                                    RequestFailed = true;
                                    // The same body is parsed a second time as an ApiResponse just
                                    // to take its Message for the event. If that parse yields
                                    // null, the exception is caught below and its message is
                                    // reported instead.
                                    var apiResponse = JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                                    RequestDidFail?.Invoke(this, apiResponse.Message);
                                }
                                else
                                {
                                    return logbookEntryView;
                                }

                            }
                            else
                            {
                                RequestFailed = true;
                                // A non-success status is reported with the server's Message from
                                // the body. The body must therefore be ApiResponse JSON, or the
                                // parse falls through to the general catch.
                                var apiResponse = JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                                RequestDidFail?.Invoke(this, apiResponse.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches network, timeout, lookup and JSON failures alike. The method then
                    // falls through to return null after IsBusy is cleared.
                    RequestFailed = true;
                    RequestDidFail?.Invoke(this, ex.Message);
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return null;
        }

        /// <summary>
        /// Each date that is supplied becomes a "/"+Ticks segment, in the order inserted then
        /// updated. For example, a lastInserted with Ticks 5 and no lastUpdated gives
        /// ".../contacts-path/5". Because the segments are positional, passing only lastUpdated
        /// puts its ticks in the first segment.
        /// </summary>
        public async Task<T> GetMoonboardContactsAsync<T>(DateTime? lastInserted = null, DateTime? lastUpdated = null)
        {
            var lastInsertedDate = !lastInserted.HasValue ? string.Empty : "/" + lastInserted.Value.Ticks;
            var lastUpdatedDate = !lastUpdated.HasValue ? string.Empty : "/" + lastUpdated.Value.Ticks;

            return await this.ExecuteGetAsync<T>(TextResources.MoonApiHost + TextResources.MoonApiContactsGetUri + lastInsertedDate + lastUpdatedDate);
        }

        public async Task<List<RankingView>> GetMoonboardRankingsAsync()
        {
            // Builds host + rankings path + "/" + holdsetup ApiId + "/" + configuration id from
            // App.MyMoonboard. A board must therefore be selected, or reading Holdsetup.ApiId
            // throws before any request is made.
            return await this.ExecuteGetAsync<List<RankingView>>(string.Format("{0}{1}/{2}/{3}", TextResources.MoonApiHost, TextResources.MoonApiRankings, App.MyMoonboard.Holdsetup.ApiId, App.MyMoonboard.MoonBoardConfigurationId));
        }

        public async Task<UserProfileView> GetMoonboardUserProfileAsync(string Id)
        {
            // Id is appended directly to MoonApiUserProfile with no slash between them, while the
            // holdsetup and configuration ids that follow are each preceded by "/".
            return await this.ExecuteGetAsync<UserProfileView>(string.Format("{0}{1}{2}/{3}/{4}", TextResources.MoonApiHost, TextResources.MoonApiUserProfile, Id, App.MyMoonboard.Holdsetup.ApiId, App.MyMoonboard.MoonBoardConfigurationId));
        }

        public async Task<MyProfileView> GetMyProfileAsync()
        {
            // Authenticated GET of the signed-in user's profile through ExecuteGetAsync. A null
            // result covers every failure case.
            return await this.ExecuteGetAsync<MyProfileView>(TextResources.MoonApiHost + TextResources.MoonApiMyProfile);
        }

        /// <summary>
        /// Returns the parsed body whether or not the status is a success, so callers read Status
        /// from the server's JSON. An exception gives an Error response carrying the exception
        /// message, and failed authorisation gives an Error response with no message. Null is
        /// returned only if the body itself parses to null.
        /// </summary>
        public async Task<ApiResponse> UpdateMyProfilePrivacyAsync(MyProfileView view)
        {
            if (await this.IsAuthorisedAsync())
            {
                try
                {
                    this.IsBusy = true;

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        // The request message is disposed by its using block, which also disposes
                        // its content. The outer using on the same content then disposes it again
                        // when it closes.
                        using (var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiUpdateMyProfilePrivacy, HttpMethod.Post))
                        {
                            requestMessage.Content = content;

                            using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                            {
                                var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                                var statusCode = response.StatusCode;

                                if (response.IsSuccessStatusCode)
                                {
                                    return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                                }

                                // A failed status is parsed the same way as a success. A non-JSON
                                // error page throws here and becomes an Error response carrying
                                // the parser's message.
                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    return new ApiResponse
                    {
                        Status = ApiStatus.Error,
                        Message = ex.Message,
                    };
                }
                finally
                {
                    this.IsBusy = false;
                }
            }

            return new ApiResponse
            {
                Status = ApiStatus.Error,
            };
        }

        /// <summary>
        /// Updates my profile information.
        /// </summary>
        /// <returns>The API response.</returns>
        /// <param name="view">View.</param>
        public async Task<ApiResponse> UpdateMyProfileAsync(MyProfileView view)
        {
            // Same outcome rules as UpdateMyProfilePrivacyAsync: the parsed body for any status,
            // an Error response with the exception message on failure, and a bare Error response
            // when authorisation fails. The request goes to MoonApiUpdateMyProfile.
            if (await this.IsAuthorisedAsync())
            {
                try
                {
                    this.IsBusy = true;

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiUpdateMyProfile, HttpMethod.Post);

                        requestMessage.Content = content;

                        using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            var statusCode = response.StatusCode;

                            if (response.IsSuccessStatusCode)
                            {
                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }

                            return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                        }
                    }
                }
                catch (Exception ex)
                {
                    return new ApiResponse
                    {
                        Status = ApiStatus.Error,
                        Message = ex.Message,
                    };
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return new ApiResponse
            {
                Status = ApiStatus.Error,
            };
        }

        public async Task<ApiResult<List<ProblemView>>> GetMyProblemsAsync()
        {
            // Authenticated GET of the user's own problems, wrapped in ApiResult. A null result
            // covers every failure case.
            return await this.ExecuteGetAsync<ApiResult<List<ProblemView>>>(TextResources.MoonApiHost + TextResources.MoonApiMyProblemsUri);
        }

        public async Task<T> GetMoonboardProblemsAsync<T>(int lastProblemId, DateTime? lastInserted, DateTime? lastUpdated, DateTime? lastDeleted, bool persistLastProblemId)
        {
            // Each supplied date adds a "/"+Ticks segment, in the order inserted, updated,
            // deleted.
            var lastInsertedDate = !lastInserted.HasValue ? string.Empty : "/" + lastInserted.Value.Ticks;
            var lastUpdatedDate = !lastUpdated.HasValue ? string.Empty : "/" + lastUpdated.Value.Ticks;
            var lastDeletedDate = !lastDeleted.HasValue ? string.Empty : "/" + lastDeleted.Value.Ticks;

            // The caller's lastProblemId is kept only when lastInserted, lastUpdated and
            // lastDeleted all pass IsNull. Otherwise it is forced to 0, so a date-based query does
            // not also carry the caller's id.
            lastProblemId = lastInserted.IsNull() && lastUpdated.IsNull() && lastDeleted.IsNull() ? lastProblemId : 0;

            // The single & evaluates both sides, which gives the same result as && for these
            // bools. For example, (0, no dates, persist true) with a stored LastProblemId of 120
            // requests ".../120". A call with id 50, an inserted date and persist true is forced
            // to 0 above and then becomes 120 followed by "/" and the date's ticks.
            if (lastProblemId == 0 & persistLastProblemId)
            {
                lastProblemId = App.Settings.LastProblemId;
            }

            // lastProblemId is appended straight after MoonApiProblemsUri with no slash, and the
            // date segments, each with a leading "/", follow it.
            return await this.ExecuteGetAsync<T>(TextResources.MoonApiHost + TextResources.MoonApiProblemsUri + lastProblemId + lastInsertedDate + lastUpdatedDate + lastDeletedDate);
        }

        public async Task<T> GetMoonboardListsAsync<T>(DateTime? lastInserted = null)
        {
            // Unlike the other sync methods, the ticks are appended with no leading "/". For
            // example, Ticks 5 gives MoonApiListsGetUri + "5", and no date leaves the bare path.
            var insertedDate = !lastInserted.HasValue ? string.Empty : lastInserted.Value.Ticks.ToString();

            return await this.ExecuteGetAsync<T>(TextResources.MoonApiHost + TextResources.MoonApiListsGetUri + insertedDate);
        }

        #endregion

        #region Authorisation

        /// <summary>
        /// Registers a new user and, on a 200 reply, signs straight in with the same username and
        /// password. The result is therefore AuthoriseAsync's settings, with tokens already saved.
        /// A failed status raises RequestDidFail with the ApiError text and returns null. An
        /// exception returns null with no event.
        /// </summary>
        public async Task<AuthSettingsView> SignupAsync(UserView view)
        {
            try
            {
                IsBusy = true;

                using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                {
                    // No IsAuthorisedAsync check is made here, but GetHttpRequestMessage still
                    // attaches whatever access token is stored, which may be empty or expired.
                    var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiRegisterUri, HttpMethod.Post);
                    requestMessage.Content = content;

                    using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                    {
                        var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                        {
                            // AuthoriseAsync sets and clears IsBusy itself, so IsBusy is already
                            // false when this returns, before the finally block below clears it
                            // again.
                            return await AuthoriseAsync(view.Username, view.Password);
                        }

                        // The error body is parsed as ApiError, not ApiResponse. If it is not
                        // valid JSON, the throw is swallowed by the catch and the caller just gets
                        // null.
                        var error = JsonConvert.DeserializeObject<ApiError>(jsonString);
                        RequestDidFail?.Invoke(this, error.ToString());
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                IsBusy = false;
            }

            return null;
        }

        /// <summary>
        /// Signs in with the OAuth 2 password grant: username, password, grant_type and client_id
        /// sent form-encoded to MoonApiAuthoriseUri. A 200 reply stores the tokens and returns the
        /// parsed settings. Other replies raise RequestDidFail with the ApiError text, and
        /// exceptions raise UnknownError. Both failure paths return null.
        /// </summary>
        public async Task<AuthSettingsView> AuthoriseAsync(string username, string password)
        {
            // Starts as PreconditionFailed so that an exception thrown before any response, such
            // as a timeout, is reported to UnknownError with that code rather than a real status.
            HttpStatusCode statusCode = HttpStatusCode.PreconditionFailed;
            try
            {
                IsBusy = true;

                var pairs = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("password", password),
                        new KeyValuePair<string, string>("grant_type", "password"),
                        new KeyValuePair<string, string>("client_id", AppSettings.Client)
                    };

                using (FormUrlEncodedContent content = new FormUrlEncodedContent(pairs))
                {
                    var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiAuthoriseUri, HttpMethod.Post);
                    requestMessage.Content = content;

                    using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                    {
                        // The status is saved outside the response's scope so the catch below can
                        // report it if reading or parsing the body fails afterwards.
                        statusCode = response.StatusCode;
                        var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        if (response.IsSuccessStatusCode && statusCode == HttpStatusCode.OK)
                        {
                            // Storing the tokens here is what makes later IsAuthorisedAsync calls
                            // see a fresh expiry and skip a refresh.
                            return GetAuthSettingsFromResult(jsonString);
                        }

                        var error = JsonConvert.DeserializeObject<ApiError>(jsonString);

                        RequestDidFail?.Invoke(this, error.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                this.UnknownError?.Invoke(this, new ApiRequestError { Code = statusCode, Message = ex.Message, StackTrace = ex.StackTrace });
                return null;
            }
            finally
            {
                IsBusy = false;
            }

            return null;
        }

        /// <summary>
        /// Returns true at once, with no network call, while App.Settings says the token is still
        /// valid. When it has expired, it posts a refresh-token grant to the same authorise URI as
        /// sign-in. A 200 reply saves the new tokens and returns true, while any other status
        /// raises AuthorisationFailed and returns false. Callers treat false as a reason to skip
        /// their request.
        /// </summary>
        private async Task<bool> IsAuthorisedAsync()
        {
            if (App.Settings.TokenHasExpired())
            {
                try
                {
                    IsBusy = true;

                    // The stored refresh token is sent with grant_type refresh_token and the same
                    // client id as the password grant.
                    var pairs = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("refresh_token", App.Settings.RefreshToken),
                        new KeyValuePair<string, string>("grant_type", "refresh_token"),
                        new KeyValuePair<string, string>("client_id", AppSettings.Client)
                    };

                    using (FormUrlEncodedContent content = new FormUrlEncodedContent(pairs))
                    {
                        // This request also carries the expired access token in its bearer header,
                        // because GetHttpRequestMessage always reads the stored value.
                        var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiAuthoriseUri, HttpMethod.Post);
                        requestMessage.Content = content;

                        using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                            {
                                GetAuthSettingsFromResult(jsonString);

                                return true;
                            }
                            else
                            {
                                AuthorisationFailed?.Invoke(this, EventArgs.Empty);
                                return false;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Exceptions such as timeouts or no connection return false without raising
                    // AuthorisationFailed, so callers cannot tell an offline refresh from a
                    // rejected one through this result.
                    return false;
                }
                finally
                {
                    // Clears IsBusy before returning to the caller, which usually sets it again
                    // for its own request.
                    IsBusy = false;
                }
            }

            return true;
        }

        /// <summary>
        /// Parses a token reply and saves it into App.Settings before returning the parsed view.
        /// For example, if ExpiresIn converts to 3600, Expires becomes the issue time plus 3600
        /// seconds.
        /// </summary>
        private AuthSettingsView GetAuthSettingsFromResult(string result)
        {
            var authSettingsView = JsonConvert.DeserializeObject<AuthSettingsView>(result);

            App.Settings.AccessToken = authSettingsView.AccessToken;

            // A reply with an empty refresh token keeps the stored one, so a refresh that does not
            // rotate the token does not erase it.
            if (authSettingsView.RefreshToken.IsNotEmpty())
            {
                App.Settings.RefreshToken = authSettingsView.RefreshToken;
            }

            // Issued must be set before Expires, because Expires is computed from it. The issue
            // time is the device clock when the reply is parsed, not a time sent by the server.
            App.Settings.Issued = DateTimeOffset.Now;
            App.Settings.ExpiresIn = authSettingsView.ExpiresIn;
            App.Settings.Expires = App.Settings.Issued.AddSeconds(App.Settings.ExpiresIn.ToDouble());
            // Update is called once, after every field has been assigned, so the saved settings
            // hold one consistent set of token values.
            App.Settings.Update();

            return authSettingsView;
        }

        #endregion

        #region Assessment
        /// <summary>
        /// Adds the moon board assessment async.
        /// Returns an error response if the request fails.
        /// </summary>
        /// <returns>The API response.</returns>
        /// <param name="view">View.</param>
        public async Task<ApiResponse> AddMoonBoardAssessmentAsync(MoonBoardAssessmentView view)
        {
            // Posts an assessment and returns the parsed body whatever the status. An exception or
            // failed authorisation gives an ApiResponse with Status Error and no message.
            if (await IsAuthorisedAsync())
            {
                try
                {
                    // The user's measurement is fetched and written onto the view before
                    // serialisation, so it replaces any value the caller set and is part of the
                    // body.
                    view.Measurement = await AppSettings.GetUserMeasurementAsync();

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiAssessmentAddAssessmentUri, HttpMethod.Post);
                        requestMessage.Content = content;

                        using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            if (response.IsSuccessStatusCode)
                            {
                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }

                            return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                        }
                    }
                }
                catch (Exception)
                {
                    return new ApiResponse { Status = ApiStatus.Error };
                }
                finally
                {
                    this.IsBusy = false;
                }
            }

            return new ApiResponse { Status = ApiStatus.Error };
        }

        #endregion

        #region Problem

        /// <summary>
        /// Add Instagram beta via API
        /// </summary>
        /// <returns>The API response.</returns>
        /// <param name="view">View.</param>
        public async Task<ApiResponse> AddMoonboardBetaVideoAsync(BetaVideoView view)
        {
            // Two-step flow. First it looks up embed markup for view.EmbedCode at the external
            // embed endpoint, then it posts the view to MoonApiAddBetaVideoUri with EmbedCode
            // replaced by that markup. An embed lookup that fails or returns nothing gives an
            // Error response with MessageInstagramFailedToEmbed, and failed authorisation gives an
            // Error response with no message.
            if (await IsAuthorisedAsync())
            {
                try
                {
                    IsBusy = true;

                    // We need to capture the Instagram embed code now
                    // Using their REST API
                    InstagramPostView instagramPostView = null;

                    // Built directly rather than through GetHttpRequestMessage, so no bearer
                    // header goes to the external service. EscapeDataString percent-encodes
                    // characters such as ':' and '/' so a post URL fits in a query value, and a
                    // null code is sent as empty. The escaped code is appended right after
                    // TextResources.InstagramEmbedApi and is followed by "&hidecaption", so that
                    // resource must end in an open query parameter.
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, new Uri($"{TextResources.InstagramEmbedApi}{Uri.EscapeDataString(view.EmbedCode ?? string.Empty)}&hidecaption=true&omitscript=true")))
                    {
                        using (HttpResponseMessage response = await HttpClient().SendAsync(request, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
                        {
                            if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                            {
                                var responseJsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                                instagramPostView = JsonConvert.DeserializeObject<InstagramPostView>(responseJsonString);

                                if (instagramPostView.IsNull())
                                {
                                    return new ApiResponse
                                    {
                                        Status = ApiStatus.Error,
                                        Message = TextResources.MessageInstagramFailedToEmbed,
                                    };
                                }

                            }
                            else
                            {
                                return new ApiResponse
                                {
                                    Status = ApiStatus.Error,
                                    Message = TextResources.MessageInstagramFailedToEmbed,
                                };
                            }
                        }
                    }

                    // instagramPostView is non-null here because both failure branches above have
                    // already returned. The caller's view keeps the replacement markup even if the
                    // post below fails.
                    view.EmbedCode = instagramPostView.Html;

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        using (var request = GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiAddBetaVideoUri, HttpMethod.Post))
                        {
                            request.Content = content;

                            using (HttpResponseMessage response = await HttpClient().SendAsync(request, HttpCompletionOption.ResponseContentRead))
                            {
                                var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                                if (response.IsSuccessStatusCode)
                                {
                                    var statusCode = response.StatusCode;

                                    // Success and failure both return the parsed body, so callers
                                    // read Status from the server's JSON. A non-JSON body throws
                                    // and becomes an Error response with no message.
                                    return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                                }
                                else
                                {
                                    return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return new ApiResponse { Status = ApiStatus.Error };
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return new ApiResponse { Status = ApiStatus.Error };
        }

        public async Task<ApiResponse> AddMoonboardProblemAsync(ProblemView view)
        {
            // Adds a problem through the shared private overload, posting to MoonApiAddProblemUri.
            return await this.AddMoonboardProblemAsync(view, TextResources.MoonApiHost + TextResources.MoonApiAddProblemUri);
        }

        public async Task<ApiResponse> PublishMoonboardProblemAsync(ProblemView view)
        {
            // The Id is cleared before posting to the publish endpoint, and the caller's view
            // keeps Id 0 after the call.
            view.Id = 0;

            return await this.AddMoonboardProblemAsync(view, TextResources.MoonApiHost + TextResources.MoonApiMyProblemPublish);
        }

        /// <summary>
        /// Shared body for the add and publish calls. The grade is converted first, then the
        /// holdsets flag is switched off, then the view is serialised and posted. The parsed body
        /// is returned for any status. An exception or failed authorisation gives an ApiResponse
        /// with Status Error.
        /// </summary>
        private async Task<ApiResponse> AddMoonboardProblemAsync(ProblemView view, string url)
        {
            if (await IsAuthorisedAsync())
            {
                try
                {
                    // Only V grades are rewritten, and only when the board uses V grades. For
                    // example, a "V5" is sent as VGradeToFontGrade("V5"), while a font grade
                    // passes through unchanged. A null Grade throws only when UseVGrade is true,
                    // and that throw is caught below as an Error response.
                    if (App.MyMoonboard.UseVGrade && view.Grade.StartsWith("V"))
                    {
                        view.Grade = GradeView.VGradeToFontGrade(view.Grade);
                    }

                    IsBusy = true;

                    // Switched off before ToString runs so the holdsets are left out of the
                    // serialised body. The flag stays false on the caller's Holdsetup afterwards.
                    view.Holdsetup.IncludeHoldsetsInSerialization = false;

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(url, HttpMethod.Post);
                        requestMessage.Content = content;

                        using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            if (response.IsSuccessStatusCode)
                            {
                                var statusCode = response.StatusCode;

                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }
                            else
                            {
                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return new ApiResponse { Status = ApiStatus.Error };
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return new ApiResponse { Status = ApiStatus.Error };
        }

        public async Task<ApiResponse> AddMyMoonboardProblemAsync(ProblemView view)
        {
            // Same flow as the private AddMoonboardProblemAsync but posted to
            // MoonApiAddMyProblemUri. Here IsBusy is set before the grade conversion rather than
            // after it.
            if (await IsAuthorisedAsync())
            {
                try
                {
                    IsBusy = true;

                    if (App.MyMoonboard.UseVGrade && view.Grade.StartsWith("V"))
                    {
                        view.Grade = GradeView.VGradeToFontGrade(view.Grade);
                    }

                    view.Holdsetup.IncludeHoldsetsInSerialization = false;

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiAddMyProblemUri, HttpMethod.Post);
                        requestMessage.Content = content;

                        using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            if (response.IsSuccessStatusCode)
                            {
                                var statusCode = response.StatusCode;

                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }
                            else
                            {
                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return new ApiResponse { Status = ApiStatus.Error };
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return new ApiResponse { Status = ApiStatus.Error };
        }

        public async Task<ApiResponse> RemoveProblemAsync(ProblemView view)
        {
            // Sends the delete as a GET with the problem's ApiId as the last path segment. It
            // returns the parsed body for any status, so callers read Status from the JSON. It
            // returns null when unauthorised or when an exception is thrown.
            if (await IsAuthorisedAsync())
            {
                try
                {
                    IsBusy = true;

                    var requestMessage = this.GetHttpRequestMessage(string.Format("{0}{1}/{2}", TextResources.MoonApiHost, TextResources.MoonApiRemoveProblem, view.ApiId), HttpMethod.Get);

                    using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
                    {
                        var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        var isSuccessful = response.IsSuccessStatusCode;
                        return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return null;
        }

        public async Task<ApiResponse> RemoveMyProblemAsync(ProblemView view)
        {
            // Same as RemoveProblemAsync but uses the MoonApiRemoveMyProblem path. A null result
            // covers both failed authorisation and exceptions.
            if (await IsAuthorisedAsync())
            {
                try
                {
                    IsBusy = true;

                    var requestMessage = this.GetHttpRequestMessage(string.Format("{0}{1}/{2}", TextResources.MoonApiHost, TextResources.MoonApiRemoveMyProblem, view.ApiId), HttpMethod.Get);

                    using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
                    {
                        var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        var isSuccessful = response.IsSuccessStatusCode;
                        return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return null;
        }

        public async Task<List<AssessmentProblemView>> GetAssessmentProblemsAsync(int holdsetupApiId, int moonBoardConfigurationId)
        {
            // The holdsetup and configuration ids come from the caller rather than from
            // App.MyMoonboard, so assessments can be fetched for a board other than the selected
            // one.
            return await this.ExecuteGetAsync<List<AssessmentProblemView>>(string.Format("{0}{1}/{2}/{3}", TextResources.MoonApiHost, TextResources.MoonApiAssessmentProblemsUri, holdsetupApiId, moonBoardConfigurationId));
        }

        #endregion

        #region Countries
        public async Task<List<DataViews.CountryView>> GetCountriesAsync()
        {
            // Goes through ExecuteOpenGetAsync, so it needs no stored token and skips the version
            // query that authenticated reads append.
            return await this.ExecuteOpenGetAsync<List<DataViews.CountryView>>(TextResources.MoonApiHost + TextResources.MoonApiGetCountries);
        }
        #endregion

        #region System Settings

        public async Task<SystemSettingsView> GetSystemSettingsAsync()
        {
            // Authenticated GET. A null result means no token, a non-200 reply, or a failure
            // already reported through RequestDidFail.
            return await this.ExecuteGetAsync<SystemSettingsView>(TextResources.MoonApiHost + TextResources.MoonApiSystemSettingsUrl);
        }
        #endregion

        #region MoonBoard Directory

        public async Task<List<MoonBoardDirectoryView>> GetMoonBoardDirectoryAsync()
        {
            // Authenticated GET of the board directory list. Failures give null, as in
            // ExecuteGetAsync.
            return await this.ExecuteGetAsync<List<MoonBoardDirectoryView>>(TextResources.MoonApiHost + TextResources.MoonApiMoonBoardDirectoryUrl);
        }
        #endregion

        #region Shared Collection

        public async Task<T> GetMoonboardShareItemsAsync<T>(DateTime? lastInserted = null)
        {
            // A supplied date adds "/"+Ticks. For example, Ticks 5 gives MoonApiGetShareItemsUri +
            // "/5", and no date requests the bare path.
            var insertedDate = !lastInserted.HasValue ? string.Empty : "/" + lastInserted.Value.Ticks;

            return await ExecuteGetAsync<T>(TextResources.MoonApiHost + TextResources.MoonApiGetShareItemsUri + insertedDate);
        }

        public async Task<ApiResponse> ShareItemAsync<T>(ShareView<T> view)
        {
            // Posts the share view and returns the parsed body on success. A failed status gives a
            // bare Error response, and failed authorisation or an exception gives null.
            if (await IsAuthorisedAsync())
            {
                try
                {
                    IsBusy = true;

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiShareItem, HttpMethod.Post);
                        requestMessage.Content = content;

                        using (var response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            if (response.IsSuccessStatusCode)
                            {
                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }

                            var error = JsonConvert.DeserializeObject<ApiResponse>(jsonString);

                            return new ApiResponse
                            {
                                Status = ApiStatus.Error,
                            };
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return null;
        }

        // Remove from shared collection
        public async Task<ApiResponse> RemoveMoonboardShareItemsAsync(List<int> itemsList)
        {
            if (await this.IsAuthorisedAsync())
            {
                try
                {
                    this.IsBusy = true;

                    // The id list is wrapped in APIPayloadView under View before serialisation, so
                    // the body is that wrapper rather than a bare list.
                    var view = new APIPayloadView<List<int>> { View = itemsList };

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiShareRemoveItem, HttpMethod.Post);

                        requestMessage.Content = content;

                        using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            // Same outcomes as ShareItemAsync: parsed JSON on success, a bare
                            // Error response on a failed status, and null when unauthorised or on
                            // an exception.
                            if (response.IsSuccessStatusCode)
                            {
                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }

                            var error = JsonConvert.DeserializeObject<ApiResponse>(jsonString);

                            return new ApiResponse
                            {
                                Status = ApiStatus.Error,
                            };
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    this.IsBusy = false;
                }
            }

            return null;
        }
        #endregion

        #region Holdset

        public async Task<T> GetMoonboardHoldsetsAsync<T>(DateTime? lastInserted, DateTime? lastUpdated)
        {
            // Each supplied date adds a "/"+Ticks segment, inserted first and then updated, as in
            // the contacts sync.
            var lastInsertedDate = !lastInserted.HasValue ? string.Empty : "/" + lastInserted.Value.Ticks;
            var lastUpdatedDate = !lastUpdated.HasValue ? string.Empty : "/" + lastUpdated.Value.Ticks;

            return await this.ExecuteGetAsync<T>(TextResources.MoonApiHost + TextResources.MoonApiHoldsetupUri + lastInsertedDate + lastUpdatedDate);
        }

        #endregion

        #region MoonBoardUser

        public async Task<List<LogbookEntryView>> GetUserLogbookAsync(DateTime? lastEntryDate)
        {
            // lastInsertedDate already starts with "/", and another "/" is added before it. With
            // Ticks 5 the path is MoonApiLogbookUri + "//5", and with no date it is
            // MoonApiLogbookUri + "/". ExecuteGetAsync then appends the version query.
            var lastInsertedDate = !lastEntryDate.HasValue ? string.Empty : "/" + lastEntryDate.Value.Ticks;

            return await this.ExecuteGetAsync<List<LogbookEntryView>>(TextResources.MoonApiHost + TextResources.MoonApiLogbookUri + "/" + lastInsertedDate);
        }

        /// <summary>
        /// Removes all entries on specified date and holdsetup.
        /// </summary>
        /// <returns>The API response.</returns>
        public async Task<ApiResponse> RemoveLogbookEntryAsync(DateTime entryDate)
        {
            // Sends the delete as a GET whose path carries the entry day's ticks and the selected
            // holdsetup's ApiId. It returns the parsed body for any status, and null when
            // unauthorised or on an exception.
            if (await IsAuthorisedAsync())
            {
                try
                {
                    IsBusy = true;

                    // Date drops the time of day, so any moment on the same day gives the same
                    // ticks as that day's midnight. Reading App.MyMoonboard.Holdsetup throws when
                    // no board is selected, and that throw is caught as null.
                    var requestMessage = this.GetHttpRequestMessage(string.Format("{0}{1}/{2}/{3}", TextResources.MoonApiHost, TextResources.MoonApiRemoveLogbookEntry, entryDate.Date.Ticks, App.MyMoonboard.Holdsetup.ApiId), HttpMethod.Get);

                    using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
                    {
                        var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        var isSuccessful = response.IsSuccessStatusCode;
                        return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the entry's problem from the user's logbook.
        /// </summary>
        /// <returns>The API response.</returns>
        /// <param name="view">View.</param>
        public async Task<ApiResponse> RemoveProblemFromLogbookAsync(LogbookEntryView view)
        {
            if (await this.IsAuthorisedAsync())
            {
                try
                {
                    this.IsBusy = true;

                    // The path carries the problem's ApiId followed by the entry's own ApiId. A
                    // null view.Problem throws here and is returned as null by the catch.
                    var requestMessage = this.GetHttpRequestMessage(
                        string.Format("{0}{1}/{2}/{3}", TextResources.MoonApiHost, TextResources.MoonApiRemoveProblemFromLogbook, view.Problem.ApiId, view.ApiId),
                        HttpMethod.Get);

                    using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
                    {
                        var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        var isSuccessful = response.IsSuccessStatusCode;

                        // The body is parsed whatever the status, so callers read the outcome from
                        // the returned ApiResponse.
                        return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return null;
        }

        /// <summary>
        /// Posts the search view and returns the list of matching users on success. A failed status
        /// raises RequestDidFail with the server's Message and returns null. Failed authorisation
        /// or an exception returns null with no event.
        /// </summary>
        public async Task<List<MoonBoardUserView>> QueryUsers(SearchView view)
        {
            if (await IsAuthorisedAsync())
            {
                try
                {
                    IsBusy = true;

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiSearchUsers, HttpMethod.Post);
                        requestMessage.Content = content;

                        // This response is not wrapped in a using block, unlike the other calls
                        // here.
                        var response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead);

                        var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        if (response.IsSuccessStatusCode)
                        {
                            return JsonConvert.DeserializeObject<List<MoonBoardUserView>>(jsonString);
                        }

                        var error = JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                        RequestDidFail?.Invoke(this, error.Message);
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return null;
        }

        /// <summary>
        /// Registers the push token and returns true only for a success status. A failed status, a
        /// failed authorisation or any exception gives false. This method does not touch IsBusy, so
        /// a background registration does not change the busy state.
        /// </summary>
        public async Task<bool> RegisterDeviceTokenAsync(PushPayloadView view)
        {
            if (await IsAuthorisedAsync())
            {
                try
                {
                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiRegisterDeviceToken, HttpMethod.Post);

                        requestMessage.Content = content;

                        using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            if (response.IsSuccessStatusCode)
                            {
                                // The body is parsed but the result does not depend on it. An
                                // unparsable body throws here, and the JsonReaderException filter
                                // below turns that into false.
                                var apiResponse = JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                                return true;
                            }
                        }
                    }
                }
                catch (Exception exc) when (exc is HttpRequestException || exc is TaskCanceledException) // We swallow these rubbish exceptions just as we do when the device is out of coverage or net is off
                {
                    return false;
                }
                catch (Exception exc) when (exc is WebException)
                {
                    // Probably a timeout or internet connection drop
                    return false;
                }
                catch (Exception exc) when (exc is JsonReaderException)
                {
                    // Possible JSON parse error due to server overload
                    return false;
                }
                catch (Exception exc) when (exc != null) // We swallow all other exceptions too
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Unregisters the push token and returns true only on a success status. Only
        /// HttpRequestException and TaskCanceledException are turned into false. Any other
        /// exception, such as one from ToString or GetHttpRequestMessage, reaches the caller.
        /// </summary>
        public async Task<bool> UnRegisterDeviceTokenAsync(PushPayloadView view)
        {
            if (await IsAuthorisedAsync())
            {
                try
                {
                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiUnRegisterDeviceToken, HttpMethod.Post);

                        requestMessage.Content = content;

                        using (HttpResponseMessage response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            // The body is read and discarded, so the result depends only on the
                            // status code.
                            await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            if (response.IsSuccessStatusCode)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (Exception exc) when (exc is HttpRequestException || exc is TaskCanceledException) // We swallow these rubbish exceptions just as we do when the device is out of coverage or net is off
                {
                    return false;
                }
            }

            return false;
        }

        public async Task<ApiResponse> AddMoonboardListAsync(APIListView view)
        {
            // Posts a list change and returns the parsed body on success. A failed status gives a
            // bare Error response, and failed authorisation or an exception gives null. The
            // request is built before the content and receives it inside the using block.
            if (await IsAuthorisedAsync())
            {
                try
                {
                    IsBusy = true;

                    var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiAddList, HttpMethod.Post);

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        requestMessage.Content = content;

                        using (var response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            if (response.IsSuccessStatusCode)
                            {
                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }

                            var error = JsonConvert.DeserializeObject<ApiResponse>(jsonString);

                            return new ApiResponse
                            {
                                Status = ApiStatus.Error,
                            };

                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return null;
        }

        public async Task<ApiResponse> RemoveFromMoonboardListAsync(APIListView view)
        {
            // Same flow and outcomes as AddMoonboardListAsync, posted to MoonApiRemoveFromList.
            if (await IsAuthorisedAsync())
            {
                try
                {
                    IsBusy = true;

                    var requestMessage = this.GetHttpRequestMessage(TextResources.MoonApiHost + TextResources.MoonApiRemoveFromList, HttpMethod.Post);

                    using (HttpContent content = new StringContent(view.ToString(), Encoding.UTF8, "application/json"))
                    {
                        requestMessage.Content = content;

                        using (var response = await HttpClient().SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead))
                        {
                            var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                            if (response.IsSuccessStatusCode)
                            {
                                return JsonConvert.DeserializeObject<ApiResponse>(jsonString);
                            }

                            var error = JsonConvert.DeserializeObject<ApiResponse>(jsonString);

                            return new ApiResponse
                            {
                                Status = ApiStatus.Error,
                            };
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return null;
        }

        #endregion
    }
}
