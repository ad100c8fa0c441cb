// Stand-in for the HelpDesk web API that Services.cs calls: the HTTP side (listener on Config.xml's
// UserBaseAddress, routing, token check, gzip/plain JSON answers). The answers come from Store.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using MelteNo.HelpDesk;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace HelpDeskServer
{
    public class ServerHost
    {
        public const string DefaultAddress = "http://127.0.0.1:58431/";
        static readonly object gate = new object();
        static ServerHost current;

        readonly HttpListener listener = new HttpListener();
        readonly string basePath;

        public static ServerHost Current => current;
        public string BaseAddress { get; }
        public Store Store { get; }

        ServerHost(string baseAddress, Store store)
        {
            BaseAddress = baseAddress.EndsWith("/") ? baseAddress : baseAddress + "/";
            basePath = new Uri(BaseAddress).AbsolutePath;
            Store = store;
            listener.Prefixes.Add(BaseAddress);
        }

        /// <summary>Starts listening (on Config.xml's UserBaseAddress unless given) with a fresh store from seed.json; returns the running host if there is one.</summary>
        public static ServerHost Start(string baseAddress = null)
        {
            lock (gate)
            {
                if (current != null) return current;
                var host = new ServerHost(baseAddress ?? ConfiguredAddress(), Store.Load(SeedPath()));
                host.listener.Start();
                Task.Run(host.Loop);
                return current = host;
            }
        }

        public static void Stop()
        {
            lock (gate)
            {
                current?.listener.Close();
                current = null;
            }
        }

        public static string ConfiguredAddress()
        {
            using var stream = typeof(Config).Assembly.GetManifestResourceStream("MelteNo.HelpDesk.Config.xml");
            if (stream == null) return DefaultAddress;
            var config = (Config)new XmlSerializer(typeof(Config)).Deserialize(stream);
            return string.IsNullOrEmpty(config.UserBaseAddress) ? DefaultAddress : config.UserBaseAddress;
        }

        static string SeedPath()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "seed.json");
            return File.Exists(path) ? path : Path.Combine(Path.GetDirectoryName(typeof(ServerHost).Assembly.Location), "seed.json");
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        class Answer
        {
            public object Value;
            public bool Plain;
        }

        void Handle(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                var req = ctx.Request;
                var path = req.Url.AbsolutePath;
                path = (path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) ? path.Substring(basePath.Length) : path.TrimStart('/')).ToLowerInvariant();
                string body;
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                var query = req.Url.Query;
                var param = query.StartsWith("?param=") ? Uri.UnescapeDataString(query.Substring(7)) : null;
                string json;
                Answer answer;
                lock (Store)
                {
                    answer = Route(path, req.HttpMethod, req.Headers["token"], body, param);
                    json = answer == null ? null : JsonConvert.SerializeObject(answer.Value, Json.Settings);
                }
                if (answer == null) { Send(res, 404, "Not Found", null, false); return; }
                Send(res, 200, "OK", json, !answer.Plain);
            }
            catch (UnauthorizedAccessException) { Send(res, 401, "Unauthorized", null, false); }
            catch (Exception ex) { Send(res, 500, "Internal Server Error", JsonConvert.SerializeObject(ex.Message), false); }
        }

        Answer Route(string path, string method, string token, string body, string param)
        {
            string[] args = param != null ? JsonConvert.DeserializeObject<string[]>(param)
                : path.StartsWith("templateduser/") || body.Length == 0 ? new string[0] : JsonConvert.DeserializeObject<string[]>(body);
            string name = args.Length > 0 ? args[0] : null, arg = args.Length > 1 ? args[1] : null;
            switch (path)
            {
                case "api/loginservice":
                    if (name == "Login") return Gzip(Store.Login(token));
                    if (name == "ValidateToken") return Gzip(Store.ValidateToken(arg));
                    if (name == "MobileLogout") return Gzip(Store.Logout(token));
                    return null;
                case "api/helpdeskservice":
                    var domain = Store.HelpdeskService(Store.UserOf(token), name, arg);
                    return domain == null ? null : Gzip(domain);
                case "api/landingservice":
                    return Gzip(Store.PushNotification(Store.UserOf(token), name, Json.Read<PushNotification>(arg)));
                case "api/cacheservice":
                    Store.UserOf(token);
                    return name == "RemoveServerCache" ? Gzip(Store.RemoveCache(Json.Read<string>(arg))) : null;
                case "api/usernotificationpreferenceservice":
                    var user = Store.UserOf(token);
                    if (name == "GetUserNotificationPreferenceDetails") return Gzip(Store.GetPreferences(args.Length > 3 && !string.IsNullOrEmpty(args[3]) ? args[3] : user.Code, arg));
                    if (name == "UpdateUserNotificationPreferenceDetails") return Gzip(Store.UpdatePreferences(user, Json.Read<List<UserNotificationPreference>>(arg)));
                    return null;
                case "templateduser/savefileattachment":
                case "templateduser/removefileattachment":
                    var form = JsonConvert.DeserializeObject<Dictionary<string, string>>(body);
                    var formToken = form.TryGetValue("token", out var t) && !string.IsNullOrEmpty(t) ? JsonConvert.DeserializeObject<string>(t) : token;
                    var owner = Store.UserOf(string.IsNullOrEmpty(token) ? formToken : token);
                    form.TryGetValue("model", out var model);
                    object value = path.EndsWith("savefileattachment")
                        ? Store.SaveUploads(owner, Json.Read<FileAttachmentDomain>(model))
                        : Store.RemoveUploads(Json.Read<List<FileAttachment>>(model));
                    return new Answer { Value = value, Plain = true };
            }
            return null;
        }

        static Answer Gzip(object value) => new Answer { Value = value };

        static void Send(HttpListenerResponse res, int status, string reason, string json, bool gzip)
        {
            try
            {
                res.StatusCode = status;
                res.StatusDescription = reason;
                var data = Encoding.UTF8.GetBytes(json ?? string.Empty);
                if (gzip)
                {
                    var packed = new MemoryStream();
                    using (var zip = new GZipStream(packed, CompressionLevel.Fastest, true)) zip.Write(data, 0, data.Length);
                    data = packed.ToArray();
                    res.AddHeader("Content-Encoding", "gzip");
                }
                res.ContentType = "application/json; charset=utf-8";
                res.ContentLength64 = data.Length;
                res.OutputStream.Write(data, 0, data.Length);
                res.Close();
            }
            catch (Exception) { res.Abort(); }
        }
    }

    /// <summary>Newtonsoft settings of the answers: the models' settable properties (and their collections such as Messages), nulls left out.</summary>
    public static class Json
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = new ModelResolver()
        };

        public static T Read<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json, Settings);

        class ModelResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                var collection = p.PropertyType != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(p.PropertyType);
                if (!p.Writable && !collection) p.Ignored = true;
                // the getter of MobileDescription adds " ..." for the phone: send the stored text
                if (member.DeclaringType == typeof(HelpdeskBase) && member.Name == nameof(HelpdeskBase.MobileDescription))
                    p.ValueProvider = new ReflectionValueProvider(typeof(HelpdeskBase).GetField("mobileDescription", BindingFlags.Instance | BindingFlags.NonPublic));
                return p;
            }
        }
    }
}
