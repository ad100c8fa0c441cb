/*
 * Holds configuration values as plain auto-properties: two base-address strings, a cache tag, an
 * attachment size limit, the allowed file types and a date-filter threshold. Nothing here loads,
 * parses or range-checks them, so the strings start as null and the ints as 0.
 */
namespace MelteNo.HelpDesk
{
    public class Config
    {
        public string UserBaseAddress
        {
            get;
            set;
        }
        public string ExecutiveBaseAddress
        {
            get;
            set;
        }

        public string ClearCacheTag
        {
            get;
            set;
        }

        public int AttachmentUploadSize
        {
            get;
            set;
        }

        public string AllowedFileTypes
        {
            get;
            set;
        }

        public int DateFilterThresholdValue
        {
            get;
            set;
        }
    }
}
