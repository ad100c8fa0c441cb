namespace MelteNo.HelpDesk
{
    // Names and codes that the pages share.
    public static class AppConstants
    {
        // Preferences keys
        public const string UserCode = "UserCode", UserAgency = "UserAgency", LoginUserType = "LoginUserType", Username = "Username",
            AuxilaryUsername = "AuxilaryUsername", CacheKey = "CacheKey", RefreshContent = "RefreshContent";

        // user modes, answer flags and the attachment type
        public const string UUserMode = "U", EUserMode = "E", N = "N", YMessage = "Y", A = "A";
        public const string MobileApplicationType = "M", GetFlag = "G";

        // status, read status and response codes
        public const string OpenKey = "O", CloseKey = "C", ResolvedKey = "R", ReadCode = "R", Read = "Read", UnReadCode = "U";
        /// <summary>
        /// Several codes share a letter: ReadCode, ResolvedKey and OccuranceRepeatKey are all "R".
        /// A code only has meaning with the field it came from.
        /// </summary>
        public const string ResponseToExecutive = "E", ResponseToUser = "U", XResponseTypeCode = "X";
        public const string ResponseReadStatusUpdValidation = "RESPONSE_READ_STATUS_UPDATE", ResponseResolvedCloseCode = "RESPONSE_RESOLVED_CLOSE";

        // severity and occurrence codes with their images
        public const string SeverityHighKey = "H", SeverityLowKey = "L", SeverityMediumKey = "M", SeverityVeryHighKey = "V";
        /// <summary>
        /// These match the names HelpdeskBase.SeverityImage returns for H, L, M and V, so change
        /// both together.
        /// </summary>
        public const string SeverityHigh = "ic_severity_high.png", SeverityLow = "ic_severity_low.png", SeverityNormal = "ic_severity_normal.png", SeverityVeryHigh = "ic_severity_veryhigh.png";
        public const string OccuranceFirstKey = "F", OccuranceRepeatKey = "R", OccuranceSimilarKey = "S";
        /// <summary>
        /// These match the names HelpdeskBase.OccuranceImage returns for F, R and S.
        /// </summary>
        public const string OccuranceFirst = "ic_occurance_first.png", OccuranceRepeat = "ic_occurance_repeat.png", OccuranceSimilar = "ic_occurance_similar.png";
        public const string UserImage = "ic_user.png", ExecutiveImage = "ic_executive.png";

        // detail page: response modes, tabs (command parameters) and tab colours
        public const string Response = "Response", Reply = "Reply", ViewAttachment = "ViewAttachment";
        public const string SRResponses = "SRResponses", SRDetails = "SRDetails", SRAttachments = "SRAttachments";
        /// <summary>
        /// "#RRGGBB" strings for the normal and selected tab.
        /// </summary>
        public const string TabColor = "#E4F2FF", EditTabColor = "#68B4FF";

        // attachment sources (action sheet choices; "Document"/"Audio" are also IUtils.MimeTypes actions)
        public const string MediaCamera = "Take a Photo", MediaVideo = "Take a Video", MediaPickPhoto = "Pick a Photo",
            MediaPickVideo = "Pick a Video", MediaDocument = "Document", MediaAudio = "Audio";
    }
}
