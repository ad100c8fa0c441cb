/*
 * Represents an attachment stored against a helpdesk ticket or response. Its content is a byte
 * array or a string, its size is held both as text and as a nullable number, and its attachment
 * type is a reference code. It has no Path property, so the Global helpers that take
 * FileAttachment cannot be applied to it directly; FilePath holds its location instead. Among the
 * members declared here, only Isuploading notifies bindings.
 */
using System;

namespace MelteNo.HelpDesk
{
    [Serializable()]
    public class HelpdeskAttachment: BaseCompositePoco
    {
        private string fileUniqueID;
        public string FileUniqueID
        {
            get { return fileUniqueID; }
            set { fileUniqueID = value; }
        }

        private string contentID;
        public string ContentID
        {
            get { return contentID; }
            set { contentID = value; }
        }

        /// <summary>
        /// FileSize (text) and FileLength (number) are set independently; nothing here derives one
        /// from the other.
        /// </summary>
        private string fileSize;
        public string FileSize
        {
            get { return fileSize; }
            set { fileSize = value; }
        }

        private decimal? fileLength;
        public decimal? FileLength
        {
            get { return fileLength; }
            set { fileLength = value; }
        }

        private string attachmentString;
        public string AttachmentString
        {
            get { return attachmentString; }
            set { attachmentString = value; }
        }

        /// <summary>
        /// AttachmentContent and AttachmentString are separate fields, so code reading the content
        /// must check which one was filled.
        /// </summary>
        private byte[] attachmentContent;
        public byte[] AttachmentContent
        {
            get { return attachmentContent; }
            set { attachmentContent = value; }
        }

        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        private string fileType;
        public string FileType
        {
            get { return fileType; }
            set { fileType = value; }
        }

        /// <summary>
        /// This AttachmentType is a ReferenceCodes value, whereas FileAttachment stores
        /// AttachmentType as a string, so moving data between the two needs a conversion.
        /// </summary>
        private ReferenceCodes attachmentType;
        public ReferenceCodes AttachmentType
        {
            get { return attachmentType; }
            set { attachmentType = value; }
        }

        private decimal? responseKey;
        public decimal? ResponseKey
        {
            get { return responseKey; }
            set { responseKey = value; }
        }

        /// <summary>
        /// HelpdeskKey is non-nullable and reads 0 when unset, while ResponseKey stays null for an
        /// attachment with no response.
        /// </summary>
        private decimal helpdeskKey;
        public decimal HelpdeskKey
        {
            get { return helpdeskKey; }
            set { helpdeskKey = value; }
        }

        private string filePath;
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        private bool isLocalAttachment;
        public bool IsLocalAttachment
        {
            get { return isLocalAttachment; }
            set { isLocalAttachment = value; }
        }

        private bool isuploading;
        /// <summary>
        /// Gets or sets whether the file is uploading
        /// </summary>
        public bool Isuploading
        {
            get { return isuploading; }
            set
            {
                isuploading = value;
                OnPropertyChanged("Isuploading");
            }
        }

        private string fileImage;
        public string FileImage
        {
            get { return fileImage; }
            set
            {
                fileImage = value;
            }
        }
    }
}
