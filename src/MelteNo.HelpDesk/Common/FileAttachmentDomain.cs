/*
 * Bundles attachment data for a request or response: a list of attachments, a single attachment,
 * result and message text, and flags for how content is carried and whether it comes from a mobile
 * device.
 */
using System;
using System.Collections.Generic;

namespace MelteNo.HelpDesk
{
    [Serializable()]
    public class FileAttachmentDomain: BaseCompositePoco
    {
        /// <summary>
        /// The list and the single attachment start null, unlike the inherited Messages list, so
        /// check for null before iterating.
        /// </summary>
        private List<FileAttachment> fileAttachmentDetails;
        public List<FileAttachment> FileAttachmentDetails
        {
            get { return fileAttachmentDetails; }
            set { fileAttachmentDetails = value; }
        }

        private FileAttachment fileAttachment;
        public FileAttachment FileAttachment
        {
            get { return fileAttachment; }
            set { fileAttachment = value; }
        }

        private string result;
        public string Result
        {
            get { return result; }
            set { result = value; }
        }

        /// <summary>
        /// Message is a single string, separate from the inherited Messages list that
        /// Global.ValidateErrorString reads.
        /// </summary>
        private string message;
        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        private bool hasByteAttachment;
        public bool HasByteAttachment
        {
            get { return hasByteAttachment; }
            set { hasByteAttachment = value; }
        }

        private bool hasBase64String;
        public bool HasBase64String
        {
            get { return hasBase64String; }
            set { hasBase64String = value; }
        }

        private bool isFromMobile;
        public bool IsFromMobile
        {
            get { return isFromMobile; }
            set { isFromMobile = value; }
        }
    }
}
