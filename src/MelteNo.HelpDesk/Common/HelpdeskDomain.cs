/*
 * Bundles everything one help-desk call can send or receive: ticket lists and a single ticket,
 * responses and response links, attachments split into regular and inline lists, request and menu
 * parameters, a UAT query, menu categories, and paging and cache settings. Every member is a plain
 * get/set over a field with no logic. Unset references stay null, and the ints and bool start at 0
 * and false.
 */
using System;
using System.Collections.Generic;
using MelteNo.HelpDesk.Models;
using MelteNo.HelpDesk.Models.Helpdesk;

namespace MelteNo.HelpDesk
{
    [Serializable()]
    public class HelpdeskDomain : BaseCompositePoco
    {
        private List<Helpdesk> helpdeskDetails;
        private List<HelpdeskResponse> helpdeskResponseDetails;
        private HelpdeskRequestParam helpdeskRequestParam;
        private List<HelpdeskResponseLink> helpdeskResponseLinkDetails;
        private HelpdeskResponse helpdeskResponseDetail;
        private Helpdesk helpdeskDetail;
        private HelpdeskMenuParam helpdeskMenuParam;
        private List<HelpdeskAttachment>  helpdeskAttachmentDetails;
        private List<HelpdeskAttachment>  helpdeskInlineAttachmentDetails;
        private HelpdeskAttachment helpdeskAttachmentDetail;
        /// <summary>
        /// FileAttachmentDetails holds FileAttachment items, a type separate from the
        /// HelpdeskAttachment lists above.
        /// </summary>
        private List<FileAttachment> fileAttachmentDetails;
        private string agency;
        /// <summary>
        /// PageNo and PageSize are plain ints with no range check, and both start at 0.
        /// </summary>
        private int pageNo;
        private int pageSize;
        /// <summary>
        /// ReadFromCache and CacheKey are independent: setting the flag does not supply a key, so
        /// the caller sets both.
        /// </summary>
        private bool readFromCache;
        private string cacheKey;

        private UATQueryParam _UATQueryParam;

        private List<MenuCategoryInfo> menuCategoryInfo;

        public UATQueryParam UATQueryParam { get => _UATQueryParam; set => _UATQueryParam = value; }

        public List<MenuCategoryInfo> MenuCategoryInfo { get => menuCategoryInfo; set => menuCategoryInfo = value; }

        public string Agency { get => agency; set => agency = value; }

        public int PageSize { get => pageSize; set => pageSize = value; }

        public int PageNo { get => pageNo; set => pageNo = value; }

        public List<FileAttachment> FileAttachmentDetails { get => fileAttachmentDetails; set => fileAttachmentDetails = value; }
        public HelpdeskAttachment HelpdeskAttachmentDetail { get => helpdeskAttachmentDetail; set => helpdeskAttachmentDetail = value; }
        public List<HelpdeskAttachment> HelpdeskAttachmentDetails { get => helpdeskAttachmentDetails; set => helpdeskAttachmentDetails = value; }
        public List<HelpdeskAttachment>  HelpdeskInlineAttachmentDetails { get => helpdeskInlineAttachmentDetails; set => helpdeskInlineAttachmentDetails = value; }

        public HelpdeskMenuParam HelpdeskMenuParam { get => helpdeskMenuParam; set => helpdeskMenuParam = value; }


        public Helpdesk HelpdeskDetail { get => helpdeskDetail; set => helpdeskDetail = value; }
        public HelpdeskResponse HelpdeskResponseDetail { get => helpdeskResponseDetail; set => helpdeskResponseDetail = value; }
        public List<HelpdeskResponse> HelpdeskResponseDetails { get => helpdeskResponseDetails; set => helpdeskResponseDetails = value; }
        public List<Helpdesk> HelpdeskDetails { get => helpdeskDetails; set => helpdeskDetails = value; }
        public HelpdeskRequestParam HelpdeskRequestParam { get => helpdeskRequestParam; set => helpdeskRequestParam = value; }
        public List<HelpdeskResponseLink> HelpdeskResponseLinkDetails { get => helpdeskResponseLinkDetails; set => helpdeskResponseLinkDetails = value; }

        public bool ReadFromCache { get => readFromCache; set => readFromCache = value; }

        public string CacheKey { get => cacheKey; set => cacheKey = value; }

        /// <summary>
        /// The mobile lists are typed with the base classes HelpdeskBase and HelpdeskResponseBase.
        /// They accept derived objects such as Helpdesk, but through the list type they expose only
        /// base members.
        /// </summary>
        public List<HelpdeskBase> MobileHelpdeskDetails { get => mobileHelpdeskDetails; set => mobileHelpdeskDetails = value; }
        public List<HelpdeskResponseBase> MobileHelpdeskResponseDetails { get => mobileHelpdeskResponseDetails; set => mobileHelpdeskResponseDetails = value; }

        /// <summary>
        /// These backing fields sit after the properties that use them, which C# allows because
        /// member order does not matter.
        /// </summary>
        private List<HelpdeskBase> mobileHelpdeskDetails;
        private List<HelpdeskResponseBase> mobileHelpdeskResponseDetails;
    }
}
