/*
 * Client side of a help desk app's server calls: it sends login, logout, help desk ticket, lookup,
 * cache, push notification, attachment and notification preference requests, and turns the JSON
 * replies into typed objects. Most public methods read the stored "Token" preference, pack a
 * method name and a serialized payload into a JSON string array, and pass it to one of four
 * generic transport methods that do the HTTP work. The transport methods pick the base address
 * from App.UserMode on each call, send the token as a "token" header, and accept only HTTP 200.
 * Most callers time the round trip with a Stopwatch and write the elapsed time through
 * Global.WriteLog.
 */
using System;  
using System.Net.Http;  
using System.Threading.Tasks;  
using System.Net.Http.Headers;  
using System.Collections.Generic;  
using Newtonsoft.Json.Linq;  
using Newtonsoft.Json;
using System.IO;  
using System.Diagnostics;
using System.Text;
using System.IO.Compression;

namespace MelteNo.HelpDesk  
{  
    /// <summary>
    /// Implements IServices. Instances are made with new or through Create, and every transport
    /// method builds its own HttpClient for each request.
    /// </summary>
    public class Services : IServices
    {
        /// <summary>
        /// Set up in the constructor with automatic GZip and Deflate decompression and a 360 second
        /// timeout; the transport methods below send through their own local clients.
        /// </summary>
        HttpClient httpClient;
        /// <summary>
        /// Instance state shared by the transport methods and overwritten by each of them before it
        /// builds a URI, so it holds whichever base address the latest request chose.
        /// </summary>
        string BaseAddress = string.Empty;

        public Services()
        {
            try
            {
                // Decompression is handled by the handler here, so reads through this client would
                // get already inflated bodies.
                var httpClientHandler = new HttpClientHandler()
                {
                    AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
                };

                httpClient = new HttpClient(httpClientHandler);
                httpClient.Timeout = TimeSpan.FromSeconds(360);
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");
            }
            catch (Exception ex)
            {
                // Any failure while building the client reaches the caller of the constructor or
                // of Create.
                throw ex;
            }
        }

        /// <summary>
        /// Factory that hands back a new instance typed as the interface.
        /// </summary>
        public static IServices Create()
        {
            return new Services();
        }

        /// <summary>
        /// Builds a semicolon separated credential string, encrypts it, and sends it as the token
        /// header of a POST to the login endpoint. The body holds only the word "Login", and the
        /// reply is deserialized into an Account.
        /// </summary>
        public async Task<Account> LoginDetails(string UserName, string Password, string Deviceid)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string credentials = string.Empty;
            string functionName = "API/lOGINSERVICE";
            // Two letter ISO code of the current UI culture, for example "en" for English UI
            // cultures, placed fourth in the credential string.
            string language = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

            // Android takes the time zone id straight from TimeZoneInfo.Local; other platforms ask
            // the platform's IUtils service through DependencyService, which must be registered or
            // Get returns no instance to call.
            if (Xamarin.Forms.Device.RuntimePlatform == "Android")
            {
                // Field order matters to whatever parses it: user name, password, device id,
                // language, the literal "blue", time zone id, the literal "M". A value that itself
                // contains ";" would shift every later field.
                credentials = UserName + ";" + Password + ";" + Deviceid + ";" + language + ";" + "blue" + ";" + TimeZoneInfo.Local.Id + ";" + "M";
            }
            else
            {
                credentials = UserName + ";" + Password + ";" + Deviceid + ";" + language + ";" + "blue" + ";" + Xamarin.Forms.DependencyService.Get<IUtils>().GetTimeZone() + ";" + "M";
            }
            // The encrypted string, not the plain one, goes out as the header value in
            // DataAccessPost.
            credentials = EncryptDecrypt.EncryptString(credentials, "Test");
            // Serializes to the one element JSON array ["Login"], which is the whole request body.
            var param = JsonConvert.SerializeObject(new string[] { "Login" });
            Account account = await DataAccessPost<Account>(functionName, param, credentials);
            stopWatch.Stop();
            // Logged only when the call succeeds; an exception from DataAccessPost skips the stop
            // and the log line.
            Global.WriteLog("\nLogin Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return account;
        }

        /// <summary>
        /// Posts ["MobileLogout"] to the login endpoint with the stored token as header and returns
        /// the reply deserialized as a string.
        /// </summary>
        public async Task<string> LogoutPreference(string token)
        {
            string functionName = "API/lOGINSERVICE";
            // Preferences.Get returns string.Empty when no token has been stored, so the request
            // still goes out with an empty token header.
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            var param = JsonConvert.SerializeObject(new string[] { "MobileLogout" }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return await DataAccessPost<string>(functionName, param, header);
        }

        /// <summary>
        /// Shared path for help desk reads where the caller names the server method; that name is
        /// both the first array element and the label in the log line.
        /// </summary>
        public async Task<HelpdeskDomain> GetHelpdeskCalls(HelpdeskDomain helpdeskDomain, string methodName)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/HelpdeskService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            // The domain object is serialized on its own first, with null members dropped, and the
            // resulting JSON text becomes the second array element. For methodName "X" and an
            // object that serializes to {"A":1}, the body is ["X","{\"A\":1}"], a string inside a
            // string.
            var param = JsonConvert.SerializeObject(new string[] { methodName, JsonConvert.SerializeObject(helpdeskDomain, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) });
            HelpdeskDomain _helpdeskdetails = await DataAccessPost<HelpdeskDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\n" + methodName + " Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return _helpdeskdetails;

        }

        /// <summary>
        /// Same request shape as GetHelpdeskCalls with the method name fixed to
        /// "CreateHelpdeskDetails".
        /// </summary>
        public async Task<HelpdeskDomain> CreateHelpdeskDetails(HelpdeskDomain helpdeskDomain)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/HelpdeskService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            var param = JsonConvert.SerializeObject(new string[] { "CreateHelpdeskDetails", JsonConvert.SerializeObject(helpdeskDomain, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) });
            HelpdeskDomain _helpdeskdetails = await DataAccessPost<HelpdeskDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\nCreateHelpdeskDetails Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return _helpdeskdetails;

        }

        /// <summary>
        /// Same shape with the method name "CreateHelpdeskResponseDetails"; the argument is the
        /// whole HelpdeskDomain, sent as the second array element.
        /// </summary>
        public async Task<HelpdeskDomain> CreateHelpdeskResponseDetails(HelpdeskDomain helpdeskResponses)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/HelpdeskService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            var param = JsonConvert.SerializeObject(new string[] { "CreateHelpdeskResponseDetails", JsonConvert.SerializeObject(helpdeskResponses, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) });
            HelpdeskDomain _helpdeskdetails = await DataAccessPost<HelpdeskDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\nCreateHelpdeskDetails Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return _helpdeskdetails;

        }
        /// <summary>
        /// Sends "HelpdeskCategoryUpdate" over POST, while SupportCategoryUpdate below uses PUT for
        /// a similar update.
        /// </summary>
        public async Task<HelpdeskDomain> HelpdeskCategoryUpdate(HelpdeskDomain helpdeskResponses)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/HelpdeskService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            var param = JsonConvert.SerializeObject(new string[] { "HelpdeskCategoryUpdate", JsonConvert.SerializeObject(helpdeskResponses, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) });
            HelpdeskDomain _helpdeskdetails = await DataAccessPost<HelpdeskDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\nHelpdeskCategoryUpdate Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return _helpdeskdetails;

        }

        /// <summary>
        /// Sends a push notification record to the landing service, either as a create or as an
        /// update.
        /// </summary>
        public async Task<PushNotificationDomain> PushNotificationDetails(PushNotification pushNotification, string action)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/LandingService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            // Only the exact string "CreatePushNotificationDetails" selects create; any other
            // action, null included, is sent as "UpdatePushNotificationDetails".
            var param = JsonConvert.SerializeObject(new string[] { action == "CreatePushNotificationDetails" ? "CreatePushNotificationDetails" : "UpdatePushNotificationDetails", JsonConvert.SerializeObject(pushNotification, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) });
            PushNotificationDomain _pushNotification = await DataAccessPost<PushNotificationDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\n" + action + " Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return _pushNotification;
        }

        /// <summary>
        /// Uploads attachment data to an MVC style route (no "api/" prefix) and expects a list of
        /// FileAttachment back.
        /// </summary>
        public async Task<List<FileAttachment>> SaveLocalAttachment(FileAttachmentDomain fileAttachment)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "TemplatedUser/SaveFileAttachment";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);

            // Unlike the array bodies, this is a JSON object with "model" and "token" keys. The
            // model keeps null members (Include) and has no depth limit. The token is
            // JSON-serialized too, so a stored token abc is sent as "\"abc\"".
            var param = new Dictionary<string, string>
            {
                { "model", JsonConvert.SerializeObject(fileAttachment, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Include, MaxDepth = Int32.MaxValue }) },
                { "token",JsonConvert.SerializeObject(header)}
            };

            // Goes through DataAccessPostattachment because that method reads a plain or
            // handler-decompressed body rather than forcing GZip, and waits at most 180 seconds.
            List<FileAttachment> attachment = await DataAccessPostattachment<List<FileAttachment>>(functionName, JsonConvert.SerializeObject(param), header);

            stopWatch.Stop();
            Global.WriteLog("\nSaveFileAttachment Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return attachment;
        }

        /// <summary>
        /// Same object shape as SaveLocalAttachment with the list of attachments as "model", here
        /// with null members dropped; the reply is read as a string.
        /// </summary>
        public async Task<string> DeleteLocalAttachment(List<FileAttachment> fileAttachment)
        {
            string functionName = "TemplatedUser/RemoveFileAttachment";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);

            var param = new Dictionary<string, string>
            {
                { "model", JsonConvert.SerializeObject(fileAttachment, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) },
                { "token",JsonConvert.SerializeObject(header)}
            };

            return await DataAccessPostattachment<string>(functionName, JsonConvert.SerializeObject(param), header);

        }

        /// <summary>
        /// Fetches the responses of a ticket with the method name "GetHelpdeskResponseDetails". The
        /// outer array is serialized with NullValueHandling.Ignore too, which does not drop null
        /// elements of a string array.
        /// </summary>
        public async Task<HelpdeskDomain> GetHelpdeskResponse(HelpdeskDomain helpdeskDomain)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/HelpdeskService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            var param = JsonConvert.SerializeObject(new string[] { "GetHelpdeskResponseDetails", JsonConvert.SerializeObject(helpdeskDomain, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            HelpdeskDomain _helpdeskdetails = await DataAccessPost<HelpdeskDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\nGetHelpdeskResponseDetails Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return _helpdeskdetails;

        }

        /// <summary>
        /// Fetches ticket attachment details through the same POST path.
        /// </summary>
        public async Task<HelpdeskDomain> GetHelpdeskAttachmentDetails(HelpdeskDomain helpdeskDomain)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/HelpdeskService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            var param = JsonConvert.SerializeObject(new string[] { "GetHelpdeskAttachmentDetails", JsonConvert.SerializeObject(helpdeskDomain, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            HelpdeskDomain _helpdeskdetails = await DataAccessPost<HelpdeskDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\nGetHelpdeskAttachmentDetails Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return _helpdeskdetails;

        }
        /// <summary>
        /// Requests list-of-values data; the log text ends with "is Ended" immediately followed by
        /// the elapsed time.
        /// </summary>
        public async Task<CommonDomain> GetLovData(CommonDomain commonDomain)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/HelpdeskService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            var param = JsonConvert.SerializeObject(new string[] { "GetLovData", JsonConvert.SerializeObject(commonDomain, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            CommonDomain _commonDomain = await DataAccessPost<CommonDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\nGetLovData Service call is Ended" + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return _commonDomain;

        }

        /// <summary>
        /// Reads reference data for the CommonDomain passed in and returns the server's
        /// CommonDomain reply.
        /// </summary>
        public async Task<CommonDomain> GetCGRefData(CommonDomain commonDomain)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/HelpdeskService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            var param = JsonConvert.SerializeObject(new string[] { "GetCGRefData", JsonConvert.SerializeObject(commonDomain, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            CommonDomain common = await DataAccessPost<CommonDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\nGetCGRefData Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return common;

        }
        /// <summary>
        /// The server method name "GetUserMasterLovDetails" differs from this method's name; it is
        /// the string that reaches the server.
        /// </summary>
        public async Task<CommonDomain> GetUserTypeDetails(CommonDomain commonDomain)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/HelpdeskService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            var param = JsonConvert.SerializeObject(new string[] { "GetUserMasterLovDetails", JsonConvert.SerializeObject(commonDomain, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            CommonDomain common = await DataAccessPost<CommonDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\nGetUserMasterLovDetails Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return common;

        }

        /// <summary>
        /// Asks the cache service to remove entries for the given keys and returns the server's
        /// boolean reply.
        /// </summary>
        public async Task<bool> RemoveServerCache(string cacheKeys)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/CacheService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            // A plain string is JSON-serialized, so cacheKeys a,b becomes "\"a,b\"" as the second
            // array element. How several keys are separated is up to the caller and the server.
            var param = JsonConvert.SerializeObject(new string[] { "RemoveServerCache", JsonConvert.SerializeObject(cacheKeys, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            bool isRemoved = await DataAccessPost<bool>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\nRemoveServerCache Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return isRemoved;

        }

        /// <summary>
        /// Same payload shape as the other help desk calls, but sent with HTTP PUT through
        /// DataAccessPut.
        /// </summary>
        public async Task<HelpdeskDomain> SupportCategoryUpdate(HelpdeskDomain helpdeskDomain)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/HelpdeskService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            var param = JsonConvert.SerializeObject(new string[] { "SupportCategoryUpdate", JsonConvert.SerializeObject(helpdeskDomain, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            // DataAccessPut uses a 180 second timeout, half that of the POST path.
            HelpdeskDomain _helpdeskdetails = await DataAccessPut<HelpdeskDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\nSupportCategoryUpdate Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return _helpdeskdetails;

        }

        /// <summary>
        /// Reads support executive details for the ticket in helpdeskDomain; the log label is
        /// shared with SupportCategoryUpdate, so timings for the two look the same in the log.
        /// </summary>
        public async Task<HelpdeskDomain> GetHelpdeskSupportExecutiveDetails(HelpdeskDomain helpdeskDomain)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/HelpdeskService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            var param = JsonConvert.SerializeObject(new string[] { "GetHelpdeskSupportExecutiveDetails", JsonConvert.SerializeObject(helpdeskDomain, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            HelpdeskDomain _helpdeskdetails = await DataAccessPost<HelpdeskDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\nSupportCategoryUpdate Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return _helpdeskdetails;

        }

        /// <summary>
        /// Sends the pending create or reply to the server under
        /// "PreValidationCreateOrReplyResponse" and returns the HelpdeskDomain it answers with.
        /// </summary>
        public async Task<HelpdeskDomain> PreValidationCreateOrReplyResponse(HelpdeskDomain helpdeskDomain)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            string functionName = "api/HelpdeskService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            var param = JsonConvert.SerializeObject(new string[] { "PreValidationCreateOrReplyResponse", JsonConvert.SerializeObject(helpdeskDomain, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            HelpdeskDomain _helpdeskdetails = await DataAccessPost<HelpdeskDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\nSupportCategoryUpdate Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();
            return _helpdeskdetails;

        }

        /// <summary>
        /// Only GET call with several plain arguments: the array holds the method name followed by
        /// application, userType and userCode in that order.
        /// </summary>
        public async Task<UserNotificationPreferenceDomain> GetUserNotificationPreferenceDetails(string application, string userType, string userCode)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            string functionName = "api/UserNotificationPreferenceService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            // With NullValueHandling.Ignore a null argument still stays as a JSON null element in
            // the array, so its position is kept.
            var parameter = JsonConvert.SerializeObject(new string[] { "GetUserNotificationPreferenceDetails", application, userType, userCode }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            // The JSON array is appended directly after "?param=", giving a relative URL such as
            // api/UserNotificationPreferenceService?param=["GetUserNotificationPreferenceDetails","app","type","code"].
            var param = functionName + "?param=" + parameter;
            UserNotificationPreferenceDomain result = await DataAccessGet<UserNotificationPreferenceDomain>(param, header);

            stopWatch.Stop();
            Global.WriteLog("\nGetUserNotificationPreferenceDetails Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();


            return result;
        }
        /// <summary>
        /// Writes the edited preference list back with PUT. The list is serialized with default
        /// settings, so its null members stay in the payload.
        /// </summary>
        public async Task<UserNotificationPreferenceDomain> UpdateUserNotificationPreferenceDetails(List<UserNotificationPreference> userNotificationPreferenceDetails)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            string functionName = "api/UserNotificationPreferenceService";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            // Body shape is ["UpdateUserNotificationPreferenceDetails","<list as JSON text>"].
            var param = JsonConvert.SerializeObject(new string[] { "UpdateUserNotificationPreferenceDetails", JsonConvert.SerializeObject(userNotificationPreferenceDetails) }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            UserNotificationPreferenceDomain result = await DataAccessPut<UserNotificationPreferenceDomain>(functionName, param, header);

            stopWatch.Stop();
            Global.WriteLog("\nGetUserNotificationPreferenceDetails Service call = " + stopWatch.Elapsed.ToString());
            stopWatch.Reset();

            return result;
        }
        /// <summary>
        /// The token to check travels twice: the argument goes in the query string, and the stored
        /// token goes in the header.
        /// </summary>
        public async Task<bool> ValidateToken(string token)
        {
            string functionName = "api/lOGINSERVICE";
            var header = Xamarin.Essentials.Preferences.Get("Token", string.Empty);
            var parameter = JsonConvert.SerializeObject(new string[] { "ValidateToken", token }, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            var param = functionName + "?param=" + parameter;
            // The reply must be a GZip compressed JSON boolean, as every DataAccessGet reply must
            // be; for example the text true inflates and deserializes to true.
            return await DataAccessGet<bool>(param, header);

        }

        /// <summary>
        /// For All Post Calls
        /// </summary>
        public async Task<T> DataAccessPost<T>(string functionName, string bodyData, string header)
        {
            // Each call builds a new handler and client, so headers added below never carry over
            // between requests. The handler has no automatic decompression, so the body is
            // inflated by hand further down.
            try
            {
                var httpClientHandler = new HttpClientHandler();
                using var httpClient = new HttpClient(httpClientHandler);
                httpClient.Timeout = TimeSpan.FromSeconds(360);
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                // "U" selects the user base address; any other mode, null included, selects the
                // executive one. The function name is appended as is, so the base address needs
                // its own trailing separator.
                BaseAddress = App.UserMode == "U" ? App.Configuration.UserBaseAddress : App.Configuration.ExecutiveBaseAddress;
                var uri = BaseAddress + functionName;
                // The token goes in a custom "token" header, not in Authorization.
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("token", header);

                // The body is sent as UTF-8 with media type application/json whatever default
                // Content-Type headers were attempted above.
                var content = new StringContent(bodyData, Encoding.UTF8, "application/json");
                using HttpResponseMessage response = await httpClient.PostAsync(uri, content);

                // Only 200 counts as success; 201, 204, redirects that are not followed and every
                // error status throw an Exception whose message is the reason phrase.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The reply must be GZip compressed: a plain JSON body makes GZipStream throw
                    // an InvalidDataException while the reader runs ReadToEnd.
                    using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var decompressedStream = new GZipStream(stream, CompressionMode.Decompress))
                    using (var sr = new StreamReader(decompressedStream))
                    {
                        // A body of null, or an empty one, gives default(T), for example null for
                        // HelpdeskDomain or false for bool.
                        return JsonConvert.DeserializeObject<T>(sr.ReadToEnd(), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    }
                }
                else
                { throw (new Exception(response.ReasonPhrase)); }
            }
            catch (Exception ex)
            {
                // Every failure, a timeout cancellation included, is passed on to the public
                // method and from there to its caller.
                throw ex;
            }
        }

        /// <summary>
        /// POST variant for the attachment routes. The handler inflates GZip or Deflate replies by
        /// itself, so the stream is read directly and an uncompressed reply also works. The timeout
        /// is 180 seconds instead of 360.
        /// </summary>
        public async Task<T> DataAccessPostattachment<T>(string functionName, string bodyData, string header)
        {
            try
            {
                var httpClientHandler = new HttpClientHandler()
                {
                    AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
                };
                using var httpClient = new HttpClient(httpClientHandler);
                httpClient.Timeout = TimeSpan.FromSeconds(180);
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
                BaseAddress = App.UserMode == "U" ? App.Configuration.UserBaseAddress : App.Configuration.ExecutiveBaseAddress;
                var uri = BaseAddress + functionName;
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("token", header);

                var content = new StringContent(bodyData, Encoding.UTF8, "application/json");
                using HttpResponseMessage response = await httpClient.PostAsync(uri, content);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // No GZipStream here: the handler has already inflated the body according to
                    // its Content-Encoding.
                    using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var sr = new StreamReader(stream))
                    {
                        return JsonConvert.DeserializeObject<T>(sr.ReadToEnd(), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    }
                }
                else
                { throw (new Exception(response.ReasonPhrase)); }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// GET variant. relativeUrl already contains the query string built by the caller, and like
        /// DataAccessPost it requires a GZip compressed reply body.
        /// </summary>
        public async Task<T> DataAccessGet<T>(string relativeUrl, string header)
        {
            try
            {
                var httpClientHandler = new HttpClientHandler();

                using var httpClient = new HttpClient(httpClientHandler);
                httpClient.Timeout = TimeSpan.FromSeconds(180);
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
                BaseAddress = App.UserMode == "U" ? App.Configuration.UserBaseAddress : App.Configuration.ExecutiveBaseAddress;
                // Plain string concatenation: a base address ending in "/" plus
                // "api/lOGINSERVICE?param=[...]" gives the full request URL.
                var uri = BaseAddress + relativeUrl;
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("token", header);
                using HttpResponseMessage response = await httpClient.GetAsync(uri);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var decompressedStream = new GZipStream(stream, CompressionMode.Decompress))
                    using (var sr = new StreamReader(decompressedStream))
                    {
                        return JsonConvert.DeserializeObject<T>(sr.ReadToEnd(), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    }
                }
                else
                { throw (new Exception(response.ReasonPhrase)); }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// PUT variant with the same base address rule, token header, 200-only check and manual
        /// GZip inflation as DataAccessPost, but a 180 second timeout.
        /// </summary>
        public async Task<T> DataAccessPut<T>(string functionName, string bodyData, string header)
        {
            try
            {
                var httpClientHandler = new HttpClientHandler();

                using var httpClient = new HttpClient(httpClientHandler);
                httpClient.Timeout = TimeSpan.FromSeconds(180);
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
                BaseAddress = App.UserMode == "U" ? App.Configuration.UserBaseAddress : App.Configuration.ExecutiveBaseAddress;
                var uri = BaseAddress + functionName;
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("token", header);
                var content = new StringContent(bodyData, Encoding.UTF8, "application/json");
                using HttpResponseMessage response = await httpClient.PutAsync(uri, content);
                // A successful PUT that returns any other success code, such as 204 with no body,
                // throws here like any error status.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var decompressedStream = new GZipStream(stream, CompressionMode.Decompress))
                    using (var sr = new StreamReader(decompressedStream))
                    {
                        return JsonConvert.DeserializeObject<T>(sr.ReadToEnd(), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    }
                }
                else { throw (new Exception(response.ReasonPhrase)); }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }    
} 
