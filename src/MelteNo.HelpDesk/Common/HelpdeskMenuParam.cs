/*
 * Carries the parameters for one menu action on a ticket as plain get/set properties on a
 * Serializable BaseCompositePoco. These cover ids, the responding user and date, feedback, a flag,
 * status and category changes, assignment and auto-response text.
 */
using System;

namespace MelteNo.HelpDesk
{
    [Serializable()]
    public class HelpdeskMenuParam : BaseCompositePoco
    {
        
        /// <summary>
        /// Backed by a bool field declared below, so it reads false until set.
        /// </summary>
        public bool CanUpdateHelpdeskStatus { get => canUpdateHelpdeskStatus; set => canUpdateHelpdeskStatus = value; }

        /// <summary>
        /// ParentHelpdeskKey is a non-nullable decimal, so an unset key reads as 0 rather than
        /// null. It sits alongside the separate string ParentHelpdeskID.
        /// </summary>
        private decimal parentHelpdeskKey;
        private string parentHelpdeskID;
        private string helpdeskID;
        private string responseUser;
        /// <summary>
        /// ResponseDate is a non-nullable DateTime, so when never set it holds DateTime.MinValue,
        /// not null.
        /// </summary>
        private DateTime responseDate;
        private string feedbackRating;
        private string flag;
        private BaseMaster user;
        private string shortDescription;
        private MenuStatusInfo statusInfo;
        private MenuCategoryInfo categorizeFrom;
        private MenuCategoryInfo categorizeTo;
        private string assignType;
        private string autoResponse;
        /// <summary>
        /// ResponseKeys is a single string, and nothing here parses any list held inside it.
        /// </summary>
        private string responseKeys;

        private bool canUpdateHelpdeskStatus;

        public string ResponseKeys { get => responseKeys; set => responseKeys = value; }
        public string AutoResponse { get => autoResponse; set => autoResponse = value; }
        public string AssignType { get => assignType; set => assignType = value; }
        public MenuCategoryInfo CategorizeTo { get => categorizeTo; set => categorizeTo = value; }
        public MenuCategoryInfo CategorizeFrom { get => categorizeFrom; set => categorizeFrom = value; }
        public MenuStatusInfo StatusInfo { get => statusInfo; set => statusInfo = value; }
        public string ShortDescription { get => shortDescription; set => shortDescription = value; }
        public BaseMaster User { get => user; set => user = value; }
        public string Flag { get => flag; set => flag = value; }
        public string FeedbackRating { get => feedbackRating; set => feedbackRating = value; }
        public DateTime ResponseDate { get => responseDate; set => responseDate = value; }
        public string ResponseUser { get => responseUser; set => responseUser = value; }
        public string HelpdeskID { get => helpdeskID; set => helpdeskID = value; }
        public string ParentHelpdeskID { get => parentHelpdeskID; set => parentHelpdeskID = value; }
        public decimal ParentHelpdeskKey { get => parentHelpdeskKey; set => parentHelpdeskKey = value; }
    }
}
