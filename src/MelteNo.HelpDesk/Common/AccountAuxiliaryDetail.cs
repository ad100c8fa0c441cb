/*
 * Extends the basic login details with a user profile: contact data, office placement, defaults,
 * output settings and login timestamps, all as unchecked auto-properties.
 */
using System;

namespace MelteNo.HelpDesk
{
    /// <summary>
    /// Because it derives from AccountBasicDetail, an instance also carries the credential strings,
    /// which start as empty strings rather than null.
    /// </summary>
    public class AccountAuxiliaryDetail : AccountBasicDetail
    {
        public ReferenceCodes UserStatus { get; set; }

        public string UserAdminAllow { get; set; }

        public string UserContactNumber { get; set; }

        public string UserEMail { get; set; }

        public string UserFaxNumber { get; set; }

        public string UserPrintPrefix { get; set; }

        public string UserLocation { get; set; }

        public string UserOffice { get; set; }

        public string UserDesignation { get; set; }

        public string UserDepartment { get; set; }

        public ReferenceCodes UserType { get; set; }

        /// <summary>
        /// LastLogin and TokenGenerationTime are non-nullable, so an unset value reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime LastLogin { get; set; }

        public DateTime TokenGenerationTime { get; set; }

        public string DefaultPrinter { get; set; }

        public string UserReportsEmail { get; set; }

        public string UserNotifyEmail { get; set; }

        public string UserOutputFilePath { get; set; }

        public string UserSuccess { get; set; }

        public string UserFailure { get; set; }

        /// <summary>
        /// Yes/no style values such as IsAdmin and UserAdminAllow are strings, not bools, so
        /// callers must compare the text themselves.
        /// </summary>
        public string IsAdmin { get; set; }

        public string DBUsage { get; set; }

        public string UserAgent { get; set; }

        public string UserMode { get; set; }

        public string UserPrimaryGroup { get; set; }

        public string UserDefaultCompany { get; set; }

        public string UserDefaultBank { get; set; }

        public string UserDefaultBankCode { get; set; }

        public string UserLcc { get; set; }
    }
}
