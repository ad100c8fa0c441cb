/*
 * Declares the asynchronous calls to the HelpDesk server. Most of them send a filled
 * HelpdeskDomain or CommonDomain and get back a domain of the same type. Sign-in, token and cache
 * calls use plain strings and bools instead. Attachments and notification preferences use their
 * own domain and list types.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelteNo.HelpDesk
{
    public interface IServices
    {
        Task<Account> LoginDetails(string UserName, string Password, string Deviceid);
        Task<string> LogoutPreference(string token);
        Task<bool> ValidateToken(string token);
        Task<HelpdeskDomain> GetHelpdeskCalls(HelpdeskDomain helpdeskDomain, string methodName);
        Task<HelpdeskDomain> CreateHelpdeskDetails(HelpdeskDomain helpdeskDomain);
        Task<HelpdeskDomain> CreateHelpdeskResponseDetails(HelpdeskDomain helpdeskResponses);
        Task<HelpdeskDomain> HelpdeskCategoryUpdate(HelpdeskDomain helpdeskResponses);
        Task<HelpdeskDomain> GetHelpdeskResponse(HelpdeskDomain helpdeskDomain);
        Task<HelpdeskDomain> GetHelpdeskAttachmentDetails(HelpdeskDomain helpdeskDomain);
        Task<HelpdeskDomain> SupportCategoryUpdate(HelpdeskDomain helpdeskDomain);
        Task<HelpdeskDomain> GetHelpdeskSupportExecutiveDetails(HelpdeskDomain helpdeskDomain);
        Task<HelpdeskDomain> PreValidationCreateOrReplyResponse(HelpdeskDomain helpdeskDomain);
        Task<PushNotificationDomain> PushNotificationDetails(PushNotification pushNotification, string action);
        /// <summary>
        /// Answers with a List&lt;FileAttachment&gt;, the same type that DeleteLocalAttachment
        /// takes, which itself answers only with a string.
        /// </summary>
        Task<List<FileAttachment>> SaveLocalAttachment(FileAttachmentDomain fileAttachment);
        Task<string> DeleteLocalAttachment(List<FileAttachment> fileAttachment);
        Task<CommonDomain> GetLovData(CommonDomain commonDomain);
        Task<CommonDomain> GetCGRefData(CommonDomain commonDomain);
        Task<CommonDomain> GetUserTypeDetails(CommonDomain commonDomain);
        Task<bool> RemoveServerCache(string cacheKeys);
        /// <summary>
        /// Reading is keyed by three strings: application, user type and user code. Updating sends
        /// the edited list and gets the domain back.
        /// </summary>
        Task<UserNotificationPreferenceDomain> GetUserNotificationPreferenceDetails(string application, string userType, string userCode);
        Task<UserNotificationPreferenceDomain> UpdateUserNotificationPreferenceDetails(List<UserNotificationPreference> userNotificationPreferenceDetails);
    }
}
