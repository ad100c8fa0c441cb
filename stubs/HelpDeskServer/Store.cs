// Stand-in for the HelpDesk web API: the in-memory store seeded from seed.json and every call of Services.cs
// computed from it (the answers are the app's own model classes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelteNo.HelpDesk;
using Newtonsoft.Json;

namespace HelpDeskServer
{
    public class SeedUser
    {
        public string Code, Password, Name, Mode, Agency, AgencyName, Email, Group;
    }

    public class SeedCall
    {
        public string User, SupportType, Application, Module, Program, Category, SubCategory, Nature, Status, Severity, Occurrence, Ticket, Title, Text;
        public double Days;
        public List<string[]> Files = new List<string[]>();          // [file name, base64 content]
        public List<SeedResponse> Responses = new List<SeedResponse>();
    }

    public class SeedResponse
    {
        public double Days;
        public string By, Text, Read = "R", Type;
        public List<string[]> Files = new List<string[]>();
    }

    public class Seed
    {
        public List<SeedUser> Users;
        public Dictionary<string, List<string[]>> Lov;               // list name -> [key, name, CharValue1, CharValue2, CharValue3]
        public Dictionary<string, List<string[]>> RefCodes;          // domain -> [code, name]
        public List<string[]> Preferences;                           // [key, description, module, push E/D, mail E/D]
        public List<SeedCall> Calls;
    }

    public class Store
    {
        const string StatusDomain = "T_LT_HD_HEADER.HDH_STATUS", SeverityDomain = "T_LT_HD_HEADER.HDH_SEVERITY",
            OccurrenceDomain = "T_LT_HD_HEADER.HDH_OCCURRENCE", ResponseTypeDomain = "T_LT_HD_RESPONSE_TEMPLATE.HRT_RESPONSE_TYPE";

        public List<SeedUser> Users = new List<SeedUser>();
        public Dictionary<string, SeedUser> Tokens = new Dictionary<string, SeedUser>();
        public Dictionary<string, List<BaseMaster>> Lov = new Dictionary<string, List<BaseMaster>>();
        public List<ReferenceCodes> RefCodes = new List<ReferenceCodes>();
        public List<Helpdesk> Calls = new List<Helpdesk>();
        public List<HelpdeskResponse> Responses = new List<HelpdeskResponse>();
        public List<HelpdeskAttachment> Attachments = new List<HelpdeskAttachment>();
        public Dictionary<string, (FileAttachment Info, byte[] Bytes)> Uploads = new Dictionary<string, (FileAttachment, byte[])>();
        public Dictionary<string, List<UserNotificationPreference>> Preferences = new Dictionary<string, List<UserNotificationPreference>>();
        public List<PushNotification> Devices = new List<PushNotification>();
        public const string LovCacheTag = "HELPDESK_LOV";                    // the server cache: tag -> cached answer data
        public Dictionary<string, object> Cache = new Dictionary<string, object>();
        List<string[]> preferenceSeed;
        decimal lastCall, lastResponse, lastAttachment, lastUpload;

        public static Store Load(string seedPath)
        {
            var seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedPath));
            var s = new Store { Users = seed.Users, preferenceSeed = seed.Preferences };
            foreach (var list in seed.Lov)
                s.Lov[list.Key] = list.Value.Select((v, i) => new BaseMaster
                {
                    Key = i + 1, KeyString = v[0], Code = v[0], DisplayName = v[1], Description = v[1],
                    CharValue1 = v.ElementAtOrDefault(2), CharValue2 = v.ElementAtOrDefault(3), CharValue3 = v.ElementAtOrDefault(4)
                }).ToList();
            s.Lov["User"] = s.Users.Select((u, i) => new BaseMaster { Key = i + 1, KeyString = u.Code, Code = u.Code, DisplayName = u.Code, Description = u.Name, CharValue1 = u.Mode, CharValue2 = u.Agency }).ToList();
            s.Lov["SupportGroupExecutive"] = s.Users.Where(u => u.Mode == "E").Select((u, i) => new BaseMaster { Key = i + 1, KeyString = u.Code, Code = u.Code, DisplayName = u.Code, Description = u.Name, CharValue1 = u.Group }).ToList();
            s.Lov["LocationAgent"] = s.Users.Where(u => !string.IsNullOrEmpty(u.Agency)).GroupBy(u => u.Agency).Select((g, i) => new BaseMaster { Key = i + 1, KeyString = g.Key, Code = g.Key, DisplayName = g.Key, Description = g.First().AgencyName }).ToList();
            foreach (var domain in seed.RefCodes)
                s.RefCodes.AddRange(domain.Value.Select((v, i) => new ReferenceCodes { Key = s.RefCodes.Count + i + 1, Domain = domain.Key, Description = domain.Key, Code = v[0], LowValue = v[0], DisplayName = v[1], Meaning = v[1] }));
            var now = DateTime.Now;
            foreach (var c in seed.Calls.OrderByDescending(c => c.Days))
            {
                var user = s.Users.First(u => u.Code == c.User);
                var call = new Helpdesk
                {
                    SupportType = s.Pick("SupportType", c.SupportType), Application = s.Pick("Application", c.Application), Module = s.Pick("Module", c.Module),
                    Program = s.Pick("Program", c.Program), Category = s.Pick("Category", c.Category), SubCategory = s.Pick("SubCategory", c.SubCategory),
                    SupportNature = s.Pick("SupportNature", c.Nature), Status = s.Ref(StatusDomain, c.Status), Severity = s.Ref(SeverityDomain, c.Severity),
                    Occurrence = s.Ref(OccurrenceDomain, c.Occurrence ?? "F"), TicketNumber = c.Ticket, ShortDescription = c.Title, Description = c.Text
                };
                s.AddCall(call, user, now.AddDays(-c.Days));
                s.AddFiles(c.Files, call, null, user, call.CreatedDate.Value);
                foreach (var r in c.Responses)
                {
                    var by = r.By == "U" ? user : s.Users.First(u => u.Code == call.SupportExecutive.Code);
                    var response = new HelpdeskResponse { Description = r.Text, ResponseDate = now.AddDays(-r.Days), ReadStatus = ReadStatus(r.Read), ResponseMode = new ReferenceCodes { Code = "M" } };
                    if (r.Type != null) response.ResponseType = s.Ref(ResponseTypeDomain, r.Type);
                    s.AddResponse(call, response, by);
                    s.AddFiles(r.Files, call, response, by, response.ResponseDate);
                }
            }
            return s;
        }

        // ---- helpers over the store ----
        static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        static bool Given(BaseMaster b) => b != null && !(string.IsNullOrEmpty(b.KeyString) && string.IsNullOrEmpty(b.Code));
        static bool Same(BaseMaster a, BaseMaster b) => a != null && (!string.IsNullOrEmpty(b.KeyString) ? Eq(a.KeyString, b.KeyString) : Eq(a.Code, b.Code));

        BaseMaster Pick(string list, string key) => Lov.TryGetValue(list, out var l) ? l.FirstOrDefault(b => Eq(b.KeyString, key)) : null;
        BaseMaster Pick(string list, BaseMaster b) => Given(b) && Lov.TryGetValue(list, out var l) ? l.FirstOrDefault(x => Same(x, b)) ?? b : b;

        ReferenceCodes Ref(string domain, string code) => RefCodes.FirstOrDefault(r => r.Domain == domain && r.Code == code);

        static ReferenceCodes ReadStatus(string code) => new ReferenceCodes { Code = code, DisplayName = code == "U" ? "Unread" : "Read" };

        static T Ok<T>(T d) where T : BaseCompositePoco
        {
            d.Messages.Add(new Message { Code = "Y", Information = "Y" });
            return d;
        }

        static T Fail<T>(T d, string text) where T : BaseCompositePoco
        {
            d.Messages.Add(new Message { Code = "N", Information = "N" });
            d.Messages.Add(new Message { Code = "E", Information = text, Display = true });
            return d;
        }

        public SeedUser UserOf(string token)
        {
            if (token != null && Tokens.TryGetValue(token, out var user)) return user;
            throw new UnauthorizedAccessException();
        }

        IEnumerable<Helpdesk> Visible(SeedUser u) =>
            u.Mode == "E" ? Calls : u.Mode == "U" ? Calls.Where(c => Eq(c.RequestUser.Code, u.Code)) : Calls.Where(c => Eq(c.Agency, u.Agency));

        Helpdesk Find(SeedUser u, decimal key, string id) =>
            Visible(u).FirstOrDefault(c => (key > 0 && c.Key == key) || (!string.IsNullOrEmpty(id) && Eq(c.HelpdeskID, id)));

        static BaseMaster UserMaster(SeedUser u) => new BaseMaster { Code = u.Code, KeyString = u.Code, DisplayName = u.Code, Description = u.Name };

        void AddCall(Helpdesk c, SeedUser u, DateTime when)
        {
            c.Key = ++lastCall;
            c.KeyString = c.Key.ToString();
            c.HelpdeskID = "HD" + (1000 + c.Key);
            c.Agency = u.Agency;
            c.RequestUser = UserMaster(u);
            c.UserCode = c.CreatedBy = u.Code;
            c.CreatedDate = c.LastActivityOn = when;
            c.Status ??= Ref(StatusDomain, "N");
            c.Severity ??= Ref(SeverityDomain, "M");
            c.Occurrence ??= Ref(OccurrenceDomain, "F");
            c.Categorized ??= new ReferenceCodes { Code = "N" };
            c.ReopenStatus ??= new ReferenceCodes { Code = "N" };
            c.AttachmentExist = new ReferenceCodes { Code = "N" };
            c.Program ??= new BaseMaster();
            c.MobileDescription = string.IsNullOrEmpty(c.Description) ? null : c.Description.Length > 60 ? c.Description.Substring(0, 60) : c.Description;
            var group = Pick("SupportGroup", c.Category?.CharValue2);
            c.SupportGroup = group ?? new BaseMaster();
            var exec = Users.FirstOrDefault(x => x.Mode == "E" && x.Group == group?.KeyString) ?? Users.FirstOrDefault(x => x.Mode == "E");
            c.SupportExecutive = exec != null ? UserMaster(exec) : new BaseMaster();
            Calls.Add(c);
        }

        void AddResponse(Helpdesk call, HelpdeskResponse r, SeedUser by)
        {
            r.Key = ++lastResponse;
            r.HelpdeskKey = call.Key;
            r.HelpdeskID = call.HelpdeskID;
            r.TicketNumber = call.TicketNumber;
            r.ShortDescription ??= call.ShortDescription;
            r.UserType = new ReferenceCodes { Code = by.Mode, DisplayName = by.Mode == "E" ? "Executive" : "User" };
            r.ResponseType ??= Ref(ResponseTypeDomain, by.Mode);
            r.ResponseMode ??= new ReferenceCodes { Code = "M" };
            r.ResponseUser = new ReferenceCodes { Code = by.Code, Description = by.Name };
            r.UserCode = r.CreatedBy = by.Code;
            if (r.ResponseDate == default) r.ResponseDate = DateTime.Now;
            r.CreatedDate = r.ResponseDate;
            r.AttachmentExist = new ReferenceCodes { Code = "N" };
            r.ResponseTo = by.Mode == "E" ? call.RequestUser.Code : call.SupportExecutive.Code;
            Responses.Add(r);
            call.LastResponseOn = r.ResponseDate;
            call.LastResponseBy = UserMaster(by);
            call.LastResponseUserType = new ReferenceCodes { Code = by.Mode };
            call.LastActivityOn = call.LastActivityOn > r.ResponseDate ? call.LastActivityOn : r.ResponseDate;
        }

        void AddFiles(IEnumerable<string[]> files, Helpdesk call, HelpdeskResponse response, SeedUser by, DateTime when)
        {
            foreach (var f in files) AddAttachment(call, response, by, f[0], Convert.FromBase64String(f[1]), null, when);
        }

        void AddAttachment(Helpdesk call, HelpdeskResponse response, SeedUser by, string name, byte[] bytes, string uniqueId, DateTime when)
        {
            Attachments.Add(new HelpdeskAttachment
            {
                Key = ++lastAttachment, HelpdeskKey = call.Key, ResponseKey = response?.Key, FileName = name, FileType = Path.GetExtension(name),
                FileUniqueID = uniqueId ?? ("F" + lastAttachment), FileLength = bytes.Length, FileSize = bytes.Length < 1024 ? bytes.Length + " B" : (bytes.Length / 1024.0).ToString("0.0") + " KB",
                AttachmentContent = bytes, AttachmentType = new ReferenceCodes { Code = "A" }, CreatedBy = by.Code, UserCode = by.Code, CreatedDate = when
            });
            if (response != null) response.AttachmentExist = new ReferenceCodes { Code = "Y" };
            else call.AttachmentExist = new ReferenceCodes { Code = "Y" };
        }

        // attachments named in a create/reply: the files uploaded before through SaveFileAttachment (or sent inline as base64)
        void AttachUploads(List<FileAttachment> files, Helpdesk call, HelpdeskResponse response, SeedUser by)
        {
            foreach (var f in files ?? new List<FileAttachment>())
            {
                var up = f.FileUniqueID != null && Uploads.Remove(f.FileUniqueID, out var u) ? u : default;
                var bytes = up.Bytes ?? f.FileByte ?? (string.IsNullOrEmpty(f.FileBase64String) ? null : Convert.FromBase64String(f.FileBase64String));
                if (bytes != null) AddAttachment(call, response, by, f.FileName ?? up.Info?.FileName, bytes, f.FileUniqueID, DateTime.Now);
            }
        }

        // closed, cancelled, converted or deleted calls take no more responses
        static HelpdeskDomain Shut(Helpdesk c) =>
            "CXDV".Contains(c.Status.Code) ? Fail(new HelpdeskDomain(), $"Service request {c.HelpdeskID} is {c.Status.DisplayName}: no response can be added.") : null;

        void SetStatus(Helpdesk call, string code, SeedUser by)
        {
            var target = code;
            if (code == "O" && (call.Status?.Code == "R" || call.Status?.Code == "C")) target = "E";
            var status = Ref(StatusDomain, target);
            if (status == null) return;
            if (target == "E") call.ReopenStatus = new ReferenceCodes { Code = "Y" };
            call.Status = status;
            call.ModifiedBy = by.Code;
            call.ModifiedDate = call.LastActivityOn = DateTime.Now;
        }

        // ---- API/lOGINSERVICE ----
        public Account Login(string header)
        {
            string[] parts;
            try { parts = EncryptDecrypt.DecryptString(header, "Test").Split(';'); }
            catch (Exception) { return Fail(new Account(), "The sign-in data could not be read."); }
            var user = Users.FirstOrDefault(u => Eq(u.Code, parts[0]));
            if (user == null || parts.Length < 2 || user.Password != parts[1])
                return Fail(new Account(), "Invalid user ID or password.");
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = user;
            var now = DateTime.Now;
            return Ok(new Account
            {
                Token = token, UserCode = user.Code,
                AccountFilter = new AccountFilter { UserCode = user.Code, User_Code = user.Code, Control_Agent = user.Agency, Control_Agent_Name = user.AgencyName, User_Filter_3 = user.AgencyName, Timezone = parts.ElementAtOrDefault(5) },
                BasicDetail = new AccountBasicDetail { UserCode = user.Code, UserName = user.Name },
                AuxiliaryDetail = new AccountAuxiliaryDetail
                {
                    UserCode = user.Code, UserName = user.Name, UserMode = user.Mode, UserEMail = user.Email, UserType = new ReferenceCodes { Code = user.Mode },
                    LastLogin = now, TokenGenerationTime = now
                }
            });
        }

        public bool ValidateToken(string token) => token != null && Tokens.ContainsKey(token);

        public string Logout(string token)
        {
            UserOf(token);
            Tokens.Remove(token);
            return "Y";
        }

        // ---- api/HelpdeskService ----
        public BaseCompositePoco HelpdeskService(SeedUser u, string method, string json)
        {
            if (method == "GetLovData" || method == "GetCGRefData" || method == "GetUserMasterLovDetails")
                return CommonService(method, json);
            var q = Json.Read<HelpdeskDomain>(json) ?? new HelpdeskDomain();
            switch (method)
            {
                case "GetHelpdeskDetails": return List(u, q);
                case "GetHelpdeskDetailsFromDB":
                    var p = q.HelpdeskRequestParam ?? new HelpdeskRequestParam();
                    var call = Find(u, p.Key > 0 ? p.Key : p.HelpdeskKey, p.HelpdeskID);
                    return call == null ? Fail(new HelpdeskDomain(), "Service request not found.") : Ok(new HelpdeskDomain { MobileHelpdeskDetails = new List<HelpdeskBase> { call } });
                case "CreateHelpdeskDetails": return Create(u, q);
                case "CreateHelpdeskResponseDetails": return Reply(u, q);
                case "GetHelpdeskResponseDetails": return GetResponses(u, q);
                case "GetHelpdeskAttachmentDetails": return GetAttachments(u, q);
                case "HelpdeskCategoryUpdate": return CategoryUpdate(u, q);
                case "SupportCategoryUpdate": return SupportCategoryUpdate(u, q);
                case "GetHelpdeskSupportExecutiveDetails": return SupportExecutive(q);
                case "PreValidationCreateOrReplyResponse":
                    var m = q.HelpdeskMenuParam ?? new HelpdeskMenuParam();
                    var target = Find(u, m.ParentHelpdeskKey, m.HelpdeskID ?? m.ParentHelpdeskID);
                    if (target == null) return Fail(new HelpdeskDomain(), "Service request not found.");
                    return Shut(target) ?? Ok(new HelpdeskDomain());
            }
            return null;
        }

        CommonDomain CommonService(string method, string json)
        {
            var q = Json.Read<CommonDomain>(json) ?? new CommonDomain();
            // the lists of values are served from the cache under LovCacheTag, filled from the store when missing
            var lov = (Dictionary<string, List<BaseMaster>>)(Cache.TryGetValue(LovCacheTag, out var cached) ? cached : Cache[LovCacheTag] = Lov.ToDictionary(l => l.Key, l => l.Value.ToList()));
            if (method == "GetUserMasterLovDetails")
                return Ok(new CommonDomain { UserType = q.UserType, UserMasterLovDetails = lov["User"].Where(b => string.IsNullOrEmpty(q.UserType) || b.CharValue1 == q.UserType).ToList() });
            // a list is sent when the caller says it does not have it yet (Has...Lov == false)
            List<BaseMaster> L(bool? has, string name) => has == false ? lov[name] : null;
            return Ok(new CommonDomain
            {
                UserType = q.UserType,
                SupportTypeMasterLovDetails = L(q.HasSupportTypeMasterLov, "SupportType"), ApplicationMasterLovDetails = L(q.HasApplicationMasterLov, "Application"),
                ModuleMasterLovDetails = L(q.HasModuleMasterLov, "Module"), ProgramMasterLovDetails = L(q.HasProgramMasterLov, "Program"),
                CategoryMasterLovDetails = L(q.HasCategoryMasterLov, "Category"), SubCategoryMasterLovDetails = L(q.HasSubCategoryMasterLov, "SubCategory"),
                SupportNatureMasterLovDetails = L(q.HasSupportNatureMasterLov, "SupportNature"), SupportGroupMasterLovDetails = L(q.HasSupportGroupMasterLov, "SupportGroup"),
                UserMasterLovDetails = L(q.HasUserMasterLov, "User"), ResponseTemplateLovDetails = L(q.HasResponseTemplateLov, "ResponseTemplate"),
                SupportGroupExecutiveLovDetails = L(q.HasSupportGroupExecutiveLov, "SupportGroupExecutive"), LocationAgentLovDetails = L(q.HasLocationAgentLov, "LocationAgent"),
                ReferenceCodeDetails = q.HasReferenceCodeLov == false ? RefCodes : null
            });
        }

        HelpdeskDomain List(SeedUser u, HelpdeskDomain q)
        {
            var p = q.HelpdeskRequestParam ?? new HelpdeskRequestParam();
            var r = Visible(u);
            if (!string.IsNullOrEmpty(p.HelpdeskID)) r = r.Where(c => Eq(c.HelpdeskID, p.HelpdeskID));
            if (!string.IsNullOrEmpty(p.TicketNumber)) r = r.Where(c => Eq(c.TicketNumber, p.TicketNumber));
            if (!string.IsNullOrEmpty(p.Agency)) r = r.Where(c => Eq(c.Agency, p.Agency));
            if (!string.IsNullOrEmpty(p.ShortDescription)) r = r.Where(c => c.ShortDescription?.IndexOf(p.ShortDescription, StringComparison.OrdinalIgnoreCase) >= 0);
            r = AnyOf(r, p.RequestUser, c => c.RequestUser);
            r = AnyOf(r, p.Category, c => c.Category);
            r = AnyOf(r, p.SubCategory, c => c.SubCategory);
            r = AnyOf(r, p.SupportNature, c => c.SupportNature);
            r = AnyOf(r, p.SupportGroup, c => c.SupportGroup);
            r = AnyOf(r, p.SupportExecutive, c => c.SupportExecutive);
            r = AnyOf(r, p.Status, c => c.Status);
            r = AnyOf(r, p.Severity, c => c.Severity);
            r = AnyOf(r, p.Occurrence, c => c.Occurrence);
            r = AnyOf(r, new List<BaseMaster> { p.SupportType }, c => c.SupportType);
            r = AnyOf(r, new List<BaseMaster> { p.Application }, c => c.Application);
            r = AnyOf(r, new List<BaseMaster> { p.Module }, c => c.Module);
            r = AnyOf(r, new List<BaseMaster> { p.Program }, c => c.Program);
            if (p.Categorized?.Code == "Y" || p.Categorized?.Code == "N") r = r.Where(c => c.Categorized?.Code == p.Categorized.Code);
            // dates: "R" requested = created; otherwise last activity (no estimated date is kept)
            Func<Helpdesk, DateTime> on = p.SearchBasedOn?.Code?.ToUpper() == "R" ? c => c.CreatedDate.Value : c => (c.LastActivityOn ?? c.CreatedDate).Value;
            if (p.FromDate.HasValue) r = r.Where(c => on(c).Date >= p.FromDate.Value.Date);
            if (p.ToDate.HasValue) r = r.Where(c => on(c).Date <= p.ToDate.Value.Date);
            var all = r.OrderByDescending(c => c.CreatedDate).ToList();
            if (all.Count == 0) return Ok(new HelpdeskDomain());
            int size = q.PageSize > 0 ? q.PageSize : all.Count, page = q.PageNo > 0 ? q.PageNo : 1;
            return Ok(new HelpdeskDomain { PageNo = page, PageSize = size, MobileHelpdeskDetails = all.Skip((page - 1) * size).Take(size).Cast<HelpdeskBase>().ToList() });
        }

        static IEnumerable<Helpdesk> AnyOf<T>(IEnumerable<Helpdesk> r, List<T> wanted, Func<Helpdesk, BaseMaster> field) where T : BaseMaster
        {
            var w = wanted?.Where(Given).ToList();
            return w == null || w.Count == 0 ? r : r.Where(c => w.Any(b => Same(field(c), b)));
        }

        HelpdeskDomain Create(SeedUser u, HelpdeskDomain q)
        {
            var src = q.HelpdeskDetails?.FirstOrDefault() ?? q.HelpdeskDetail;
            if (src == null) return Fail(new HelpdeskDomain(), "No service request to create.");
            var missing = new[] { ("Support Type", src.SupportType), ("Application", src.Application), ("Module", src.Module), ("Category", src.Category), ("Sub Category", src.SubCategory), ("Nature", src.SupportNature) }
                .Where(f => !Given(f.Item2)).Select(f => f.Item1 + " - Required").ToList();
            if (string.IsNullOrWhiteSpace(src.ShortDescription)) missing.Add("Short Description - Required");
            if (missing.Count > 0) return Fail(new HelpdeskDomain(), string.Join("\n", missing));
            var call = new Helpdesk
            {
                SupportType = Pick("SupportType", src.SupportType), Application = Pick("Application", src.Application), Module = Pick("Module", src.Module),
                Program = Given(src.Program) ? Pick("Program", src.Program) : null, Category = Pick("Category", src.Category), SubCategory = Pick("SubCategory", src.SubCategory),
                SupportNature = Pick("SupportNature", src.SupportNature), Status = Ref(StatusDomain, src.Status?.Code), Severity = Ref(SeverityDomain, src.Severity?.Code),
                Occurrence = Ref(OccurrenceDomain, src.Occurrence?.Code), Categorized = src.Categorized, ReopenStatus = src.ReopenStatus, InternalStatus = src.InternalStatus,
                ShortDescription = src.ShortDescription, Description = src.Description
            };
            AddCall(call, u, DateTime.Now);
            AttachUploads(q.FileAttachmentDetails, call, null, u);
            return Ok(new HelpdeskDomain { MobileHelpdeskDetails = new List<HelpdeskBase> { call } });
        }

        HelpdeskDomain Reply(SeedUser u, HelpdeskDomain q)
        {
            var list = q.HelpdeskResponseDetails?.Count > 0 ? q.HelpdeskResponseDetails : q.HelpdeskResponseDetail != null ? new List<HelpdeskResponse> { q.HelpdeskResponseDetail } : null;
            if (list == null) return Fail(new HelpdeskDomain(), "No response to save.");
            var calls = new List<HelpdeskBase>();
            foreach (var r in list)
            {
                var call = Find(u, r.HelpdeskKey, r.HelpdeskID);
                if (call == null) return Fail(new HelpdeskDomain(), "Service request not found.");
                if (Shut(call) is HelpdeskDomain shut) return shut;
                if (r.ResponseType?.Code != null) r.ResponseType = Ref(ResponseTypeDomain, r.ResponseType.Code) ?? r.ResponseType;
                r.ReadStatus = ReadStatus("U");
                AddResponse(call, r, u);
                AttachUploads(q.FileAttachmentDetails, call, r, u);
                if (u.Mode == "U" && call.Status.Code == "A") SetStatus(call, "O", u);
                var statusTo = q.HelpdeskMenuParam?.StatusInfo?.StatusTo?.Code;
                if (statusTo != null) SetStatus(call, statusTo, u);
                calls.Add(call);
            }
            return Ok(new HelpdeskDomain { HelpdeskResponseDetails = list, MobileHelpdeskDetails = calls });
        }

        HelpdeskDomain GetResponses(SeedUser u, HelpdeskDomain q)
        {
            var p = q.HelpdeskRequestParam ?? new HelpdeskRequestParam();
            var call = Find(u, p.HelpdeskKey > 0 ? p.HelpdeskKey : p.Key, p.HelpdeskID);
            if (call == null) return Fail(new HelpdeskDomain(), "Service request not found.");
            return Ok(new HelpdeskDomain { MobileHelpdeskResponseDetails = Responses.Where(r => r.HelpdeskKey == call.Key).OrderByDescending(r => r.ResponseDate).Cast<HelpdeskResponseBase>().ToList() });
        }

        HelpdeskDomain GetAttachments(SeedUser u, HelpdeskDomain q)
        {
            var p = q.HelpdeskRequestParam ?? new HelpdeskRequestParam();
            var call = Find(u, p.HelpdeskKey > 0 ? p.HelpdeskKey : p.Key, p.HelpdeskID);
            if (call == null) return Fail(new HelpdeskDomain(), "Service request not found.");
            var found = Attachments.Where(a => a.HelpdeskKey == call.Key && (p.AttachmentKey > 0 ? a.Key == p.AttachmentKey : p.ResponseKey > 0 ? a.ResponseKey == p.ResponseKey : a.ResponseKey == null)).ToList();
            return Ok(new HelpdeskDomain { HelpdeskAttachmentDetails = found.Count > 0 ? found : null });
        }

        HelpdeskDomain CategoryUpdate(SeedUser u, HelpdeskDomain q)
        {
            var rd = q.HelpdeskResponseDetail;
            if (rd != null && rd.Key > 0)
            {
                var response = Responses.FirstOrDefault(r => r.Key == rd.Key && (rd.HelpdeskKey == 0 || r.HelpdeskKey == rd.HelpdeskKey));
                if (response == null || Find(u, response.HelpdeskKey, null) == null) return Fail(new HelpdeskDomain(), "Response not found.");
                // read status is the receiver's: a response written by the reader's own side stays as it is
                if (response.UserType?.Code != u.Mode) response.ReadStatus = ReadStatus(rd.ReadStatus?.Code ?? "R");
            }
            var m = q.HelpdeskMenuParam;
            if (m?.StatusInfo?.StatusTo?.Code != null)
            {
                var call = Find(u, m.ParentHelpdeskKey, m.ParentHelpdeskID ?? m.HelpdeskID);
                if (call == null) return Fail(new HelpdeskDomain(), "Service request not found.");
                SetStatus(call, m.StatusInfo.StatusTo.Code, u);
            }
            return Ok(new HelpdeskDomain());
        }

        HelpdeskDomain SupportCategoryUpdate(SeedUser u, HelpdeskDomain q)
        {
            var m = q.HelpdeskMenuParam;
            var call = m == null ? null : Find(u, m.ParentHelpdeskKey, m.ParentHelpdeskID ?? m.HelpdeskID);
            if (call == null) return Fail(new HelpdeskDomain(), "Service request not found.");
            var to = m.CategorizeTo ?? new MenuCategoryInfo();
            if (Given(to.SupportType)) call.SupportType = Pick("SupportType", to.SupportType);
            if (Given(to.Application)) call.Application = Pick("Application", to.Application);
            if (Given(to.Module)) call.Module = Pick("Module", to.Module);
            if (Given(to.Program)) call.Program = Pick("Program", to.Program);
            if (Given(to.Category)) call.Category = Pick("Category", to.Category);
            if (Given(to.SubCategory)) call.SubCategory = Pick("SubCategory", to.SubCategory);
            if (Given(to.SupportNature)) call.SupportNature = Pick("SupportNature", to.SupportNature);
            if (Given(to.SupportGroup)) call.SupportGroup = Pick("SupportGroup", to.SupportGroup);
            if (Given(to.SupportExecutive)) call.SupportExecutive = Pick("SupportGroupExecutive", to.SupportExecutive);
            if (Given(to.RequestUser)) call.RequestUser = Pick("User", to.RequestUser);
            if (!string.IsNullOrEmpty(to.Agency?.Code)) call.Agency = to.Agency.Code;
            if (to.Severity?.Code != null) call.Severity = Ref(SeverityDomain, to.Severity.Code) ?? call.Severity;
            if (to.Occurrence?.Code != null) call.Occurrence = Ref(OccurrenceDomain, to.Occurrence.Code) ?? call.Occurrence;
            call.Categorized = new ReferenceCodes { Code = "Y" };
            call.Remarks = m.CategorizeFrom?.Remarks ?? call.Remarks;
            call.ModifiedBy = u.Code;
            call.ModifiedDate = call.LastActivityOn = DateTime.Now;
            return Ok(new HelpdeskDomain { MobileHelpdeskDetails = new List<HelpdeskBase> { call } });
        }

        HelpdeskDomain SupportExecutive(HelpdeskDomain q)
        {
            var category = Pick("Category", q.HelpdeskMenuParam?.CategorizeTo?.Category);
            var group = Pick("SupportGroup", category?.CharValue2);
            var exec = Lov["SupportGroupExecutive"].FirstOrDefault(e => e.CharValue1 == group?.KeyString);
            if (group == null || exec == null) return Fail(new HelpdeskDomain(), "No support group or executive is set up for this category.");
            return Ok(new HelpdeskDomain { MenuCategoryInfo = new List<MenuCategoryInfo> { new MenuCategoryInfo { SupportGroup = group, SupportExecutive = exec } } });
        }

        // ---- api/CacheService ----
        public bool RemoveCache(string tags)
        {
            foreach (var tag in (tags ?? string.Empty).Split(',', ';')) Cache.Remove(tag.Trim());
            return true;
        }

        // ---- api/LandingService ----
        public PushNotificationDomain PushNotification(SeedUser u, string method, PushNotification device)
        {
            if (device == null) return Fail(new PushNotificationDomain(), "No device details.");
            device.UserCode = u.Code;
            device.Token = null;
            if (method == "CreatePushNotificationDetails")
            {
                Devices.RemoveAll(d => d.UserCode == u.Code && d.ClientID == device.ClientID);
                device.Key = Devices.Count + 1;
                device.CreatedDate = DateTime.Now;
                Devices.Add(device);
                return Ok(new PushNotificationDomain { PushNotificationDetails = device });
            }
            if (method != "UpdatePushNotificationDetails") return null;
            var known = Devices.Where(d => d.UserCode == u.Code && (string.IsNullOrEmpty(device.ClientID) || d.ClientID == device.ClientID)).ToList();
            known.ForEach(d => { d.ActiveStatus = device.ActiveStatus; d.ModifiedDate = DateTime.Now; });
            return Ok(new PushNotificationDomain { PushNotificationDetails = known.LastOrDefault() ?? device });
        }

        // ---- api/UserNotificationPreferenceService ----
        List<UserNotificationPreference> PreferencesOf(string userCode)
        {
            if (!Preferences.TryGetValue(userCode, out var list))
                Preferences[userCode] = list = preferenceSeed.Select((p, i) => new UserNotificationPreference
                {
                    Key = i + 1, UserCode = userCode, Application = "HELPDESK", NotificationKey = p[0], NotificationDescription = p[1], ActivityDescription = p[1],
                    Module = p[2], PushNotificationMobile = p[3], PushNotificationWeb = p[3], EmailAlertStatus = p[4], ActiveStatus = "Y", IsModifyAllowed = true,
                    IsNotificationEnabled = p[3] == "E"
                }).ToList();
            return list;
        }

        public UserNotificationPreferenceDomain GetPreferences(string userCode, string application)
        {
            var list = PreferencesOf(userCode).Where(p => string.IsNullOrEmpty(application) || Eq(p.Application, application)).ToList();
            return Ok(new UserNotificationPreferenceDomain { Application = application, UserNotificationPreferenceDetails = list });
        }

        public UserNotificationPreferenceDomain UpdatePreferences(SeedUser u, List<UserNotificationPreference> changes)
        {
            var updated = new List<UserNotificationPreference>();
            foreach (var c in changes ?? new List<UserNotificationPreference>())
            {
                var p = PreferencesOf(string.IsNullOrEmpty(c.UserCode) ? u.Code : c.UserCode)
                    .FirstOrDefault(x => x.NotificationKey == c.NotificationKey && Eq(x.Application, c.Application) && Eq(x.Module, c.Module));
                if (p == null) continue;
                // the app toggles PushNotificationMobile (E/D); IsNotificationEnabled is only its display of it
                p.PushNotificationMobile = c.PushNotificationMobile == "E" ? "E" : "D";
                p.IsNotificationEnabled = p.PushNotificationMobile == "E";
                if (!string.IsNullOrEmpty(c.EmailAlertStatus)) p.EmailAlertStatus = c.EmailAlertStatus;
                p.ModifiedBy = u.Code;
                p.ModifiedDate = DateTime.Now;
                updated.Add(p);
            }
            return Ok(new UserNotificationPreferenceDomain { UserNotificationPreferenceDetails = updated });
        }

        // ---- TemplatedUser/SaveFileAttachment, RemoveFileAttachment ----
        public List<FileAttachment> SaveUploads(SeedUser u, FileAttachmentDomain model)
        {
            var saved = new List<FileAttachment>();
            var files = model?.FileAttachmentDetails ?? (model?.FileAttachment != null ? new List<FileAttachment> { model.FileAttachment } : new List<FileAttachment>());
            foreach (var f in files)
            {
                var bytes = f.FileByte ?? (string.IsNullOrEmpty(f.FileBase64String) ? new byte[0] : Convert.FromBase64String(f.FileBase64String));
                var id = string.IsNullOrEmpty(f.FileUniqueID) ? Guid.NewGuid().ToString("N") : f.FileUniqueID;
                var info = new FileAttachment
                {
                    Key = ++lastUpload, FileUniqueID = id, FileName = f.FileName, FileType = f.FileType ?? Path.GetExtension(f.FileName ?? ""), ContentType = f.ContentType,
                    ContentLength = bytes.Length, AttachmentType = f.AttachmentType, HelpdeskKey = f.HelpdeskKey, ResponseKey = f.ResponseKey, Agency = f.Agency ?? u.Agency,
                    UserCode = u.Code, CreatedBy = u.Code, CreatedDate = DateTime.Now, TempFileName = id + Path.GetExtension(f.FileName ?? ""), RecordStatus = f.RecordStatus
                };
                Uploads[id] = (info, bytes);
                saved.Add(info);
            }
            return saved;
        }

        public string RemoveUploads(List<FileAttachment> files)
        {
            var removed = (files ?? new List<FileAttachment>()).Count(f => f.FileUniqueID != null && Uploads.Remove(f.FileUniqueID));
            return removed + " file(s) removed";
        }
    }
}
