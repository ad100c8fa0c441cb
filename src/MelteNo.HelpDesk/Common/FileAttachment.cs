/*
 * Describes one file attached to a helpdesk ticket or response, holding its content in several
 * forms (raw bytes, a Base64 string, a physical path and a local Path) with its name, type and
 * size details. Global reads Path to size, validate and choose an icon for the file, so Path must
 * point to a readable local file before those helpers run. Among the members declared here, only
 * Isuploading raises PropertyChanged, which lets a bound upload indicator refresh.
 */
using System;

namespace MelteNo.HelpDesk
{
    [Serializable()]
    public class FileAttachment: BaseCompositePoco
    {
        private string _FileType;
        public string FileType
        {
            get { return _FileType; }
            set { _FileType = value; }
        }

        private string agency;
        public string Agency
        {
            get { return agency; }
            set { agency = value; }
        }

        /// <summary>
        /// ResponseKey is nullable but HelpdeskKey is not, so an attachment with no response keeps
        /// null there, while an unset HelpdeskKey reads as 0.
        /// </summary>
        private decimal? responseKey;
        public decimal? ResponseKey
        {
            get { return responseKey; }
            set { responseKey = value; }
        }

        private decimal helpdeskKey;
        public decimal HelpdeskKey
        {
            get { return helpdeskKey; }
            set { helpdeskKey = value; }
        }

        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// FileBase64String and FileByte are separate fields; setting one does not fill the other.
        /// </summary>
        private string fileBase64String;
        public string FileBase64String
        {
            get { return fileBase64String; }
            set { fileBase64String = value; }
        }

        private byte[] fileByte;
        /// <summary>
        /// Attachment Document Content Field
        /// </summary>
        public byte[] FileByte
        {
            get { return fileByte; }
            set { fileByte = value; }
        }

        private string fileUniqueID;
        public string FileUniqueID
        {
            get { return fileUniqueID; }
            set { fileUniqueID = value; }
        }

        private string filePhysicalPath;
        public string FilePhysicalPath
        {
            get { return filePhysicalPath; }
            set { filePhysicalPath = value; }
        }

        private string attachmentType;
        public string AttachmentType
        {
            get { return attachmentType; }
            set { attachmentType = value; }
        }

        /// <summary>
        /// ContentLength is an int, so it holds lengths only up to int.MaxValue bytes (about 2
        /// GiB).
        /// </summary>
        private int contentLength;
        public int ContentLength
        {
            get { return contentLength; }
            set { contentLength = value; }
        }

        private string contentType;
        public string ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        private string tempFileName;
        public string TempFileName
        {
            get { return tempFileName; }
            set { tempFileName = value; }
        }

        private bool isLocalAttachment;
        public bool IsLocalAttachment
        {
            get { return isLocalAttachment; }
            set { isLocalAttachment = value; }
        }

        private string path;
        public string Path
        {
            get { return path; }
            set { path = value; }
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


        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged,
        /// so bound views refresh each time.
        /// </summary>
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
    }
}
