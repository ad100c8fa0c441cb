/*
 * Supplies the fields that entities in this model share on top of BaseMaster: user and company
 * codes, audit stamps, a session token, an API message list, lock and record keys, and
 * list-selection flags. None of the properties declared here raise PropertyChanged, so bindings
 * are not told when they change. Being abstract, the class is only used through derived types such
 * as Account or FileAttachment.
 */
using System;
using System.Collections.Generic;

namespace MelteNo.HelpDesk
{
    public abstract class BaseCompositePoco : BaseMaster
    {
        /// <summary>
        /// User Code
        /// </summary>
        private string userCode;
        public string UserCode
        {
            get { return userCode; }
            set { userCode = value; }
        }

        private string companyCode;
        /// <summary>
        /// Company Code
        /// </summary>
        public string CompanyCode
        {
            get { return companyCode; }
            set { companyCode = value; }
        }

        private string companyName;
        /// <summary>
        /// Company Name
        /// </summary>
        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }

        /// <summary>
        /// CreatedBy never returns null, because an unset or null value reads as an empty string;
        /// ModifiedBy below returns null as stored.
        /// </summary>
        protected string _CreatedBy = null;
        public string CreatedBy
        {
            get { return _CreatedBy ?? string.Empty; }
            set { _CreatedBy = value; }
        }

        /// <summary>
        /// Both audit dates are nullable, so null means "not stamped" rather than
        /// DateTime.MinValue.
        /// </summary>
        protected DateTime? _CreatedDate = null;
        public DateTime? CreatedDate
        {
            get { return _CreatedDate; }
            set { _CreatedDate = value; }
        }

        protected string _ModifiedBy = null;
        public string ModifiedBy
        {
            get { return _ModifiedBy; }
            set { _ModifiedBy = value; }
        }

        protected DateTime? _ModifiedDate = null;
        public DateTime? ModifiedDate
        {
            get { return _ModifiedDate; }
            set { _ModifiedDate = value; }
        }

        protected string _Token;
        public string Token
        {
            get { return _Token; }
            set { _Token = value; }
        }

        /// <summary>
        /// Messages has no setter and starts as an empty List, so it is non-null unless a subclass
        /// replaces the protected field, and callers add to it rather than assign it.
        /// Global.LoadLovDetails checks whether its first entry's Information is "N" to decide
        /// whether a request failed.
        /// </summary>
        protected IList<Message> _Messages = new List<Message>();
        public IList<Message> Messages
        {
            get { return _Messages; }
        }

        /// <summary>
        /// LockKey is a non-nullable decimal, so an unset value reads as 0.
        /// </summary>
        private decimal lockKey;
        public decimal LockKey
        {
            get { return lockKey; }
            set { lockKey = value; }
        }

        private string notes;
        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        private string remarks;
        public string Remarks
        {
            get { return remarks; }
            set { remarks = value; }
        }

        private const string ValidSetter = "ELRERIA.SRM.Data.Access";

        private RecordStatus recordStatus;
        public RecordStatus RecordStatus
        {
            get { return recordStatus; }
            set { recordStatus = value; }
        }

        private string recordKey;
        public string RecordKey
        {
            get { return recordKey; }
            set { recordKey = value; }
        }

        private string referenceCode;
        public string ReferenceCode
        {
            get { return referenceCode; }
            set { referenceCode = value; }
        }

        /// <summary>
        /// IsSelectAll is backed by isSelectedAll; despite the differing names they are one value.
        /// </summary>
        private bool isSelectedAll;
        public bool IsSelectAll
        {
            get { return isSelectedAll; }
            set { isSelectedAll = value; }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; }
        }

        private decimal? orderBy;
        public decimal? OrderBy
        {
            get { return orderBy; }
            set { orderBy = value; }
        }

        private bool isFavourite;
        public bool IsFavourite
        {
            get { return isFavourite; }
            set { isFavourite = value; }
        }
    }
}
