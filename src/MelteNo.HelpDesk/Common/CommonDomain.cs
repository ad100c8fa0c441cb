/*
 * Carries the lookup lists that a help-desk screen fills its pickers from: one List of BaseMaster
 * per master kind, one List of ReferenceCodes, a nullable Has flag for each list, and a UserType
 * string. Every member is a plain get/set pair over a private field, so nothing here validates,
 * copies or fills anything, and each list stays null until a caller assigns it. A list and its Has
 * flag are independent: assigning a list never changes its flag, so whoever builds the object must
 * set both. The class derives from BaseCompositePoco and is marked Serializable so it can be
 * carried whole.
 */
using System;
using System.Collections.Generic;

namespace MelteNo.HelpDesk
{
    [Serializable()]
    public class CommonDomain : BaseCompositePoco
    {
        private List<BaseMaster> applicationMasterLovDetails;
        private List<BaseMaster> categoryMasterLovDetails;
        private List<BaseMaster> moduleMasterLovDetails;
        private List<BaseMaster> programMasterLovDetails;
        private List<ReferenceCodes> referenceCodeDetails;
        private List<BaseMaster> subCategoryMasterLovDetails;
        private List<BaseMaster> supportGroupMasterLovDetails;
        private List<BaseMaster> supportNatureMasterLovDetails;
        private List<BaseMaster> supportTypeMasterLovDetails;
        private List<BaseMaster> userMasterLovDetails;
        private string userType;
        private List<BaseMaster> responseTemplateLovDetails;
        private List<BaseMaster> supportGroupExecutiveLovDetails;
        /// <summary>
        /// LocationAgentLovDetails reads a field declared further down. C# resolves class members
        /// regardless of their order, so it behaves like the other list properties.
        /// </summary>
        public List<BaseMaster> LocationAgentLovDetails { get => locationAgentLovDetails; set => locationAgentLovDetails = value; }
        public List <BaseMaster> SupportGroupExecutiveLovDetails { get => supportGroupExecutiveLovDetails; set => supportGroupExecutiveLovDetails = value; }
        public List<BaseMaster> ResponseTemplateLovDetails { get => responseTemplateLovDetails; set => responseTemplateLovDetails = value; }

        /// <summary>
        /// UserType is a free string, and nothing checks its value here.
        /// </summary>
        public string UserType { get => userType; set => userType = value; }
        public List<BaseMaster>  UserMasterLovDetails { get => userMasterLovDetails; set => userMasterLovDetails = value; }
        public List<BaseMaster>  SupportTypeMasterLovDetails { get => supportTypeMasterLovDetails; set => supportTypeMasterLovDetails = value; }
        public List<BaseMaster>  SupportNatureMasterLovDetails { get => supportNatureMasterLovDetails; set => supportNatureMasterLovDetails = value; }
        public List<BaseMaster>  SupportGroupMasterLovDetails { get => supportGroupMasterLovDetails; set => supportGroupMasterLovDetails = value; }
        public List<BaseMaster>  SubCategoryMasterLovDetails { get => subCategoryMasterLovDetails; set => subCategoryMasterLovDetails = value; }
        /// <summary>
        /// ReferenceCodeDetails is the only list typed as ReferenceCodes rather than BaseMaster, so
        /// its items expose ReferenceCodes members such as Code instead of BaseMaster ones.
        /// </summary>
        public List<ReferenceCodes>  ReferenceCodeDetails { get => referenceCodeDetails; set => referenceCodeDetails = value; }
        public List<BaseMaster>  ProgramMasterLovDetails { get => programMasterLovDetails; set => programMasterLovDetails = value; }
        public List<BaseMaster>  ModuleMasterLovDetails { get => moduleMasterLovDetails; set => moduleMasterLovDetails = value; }
        public List<BaseMaster>  CategoryMasterLovDetails { get => categoryMasterLovDetails; set => categoryMasterLovDetails = value; }
        public List<BaseMaster>  ApplicationMasterLovDetails { get => applicationMasterLovDetails; set => applicationMasterLovDetails = value; }


        /// <summary>
        /// Each Has flag is a bool? with three states: null when never assigned, true and false.
        /// Code that reads a flag must handle null rather than assume it means false.
        /// </summary>
        private bool? hasApplicationMasterLov;
        private bool? hasCategoryMasterLov;
        private bool? hasModuleMasterLov;
        private bool? hasProgramMasterLov;
        private bool? hasReferenceCodeLov;
        private bool? hasSubCategoryMasterLov;
        private bool? hasSupportGroupMasterLov;
        private bool? hasSupportNatureMasterLov;
        private bool? hasSupportTypeMasterLov;
        private bool? hasUserMasterLov;
        private bool? hasResponseTemplateLov;
        private bool? hasSupportGroupExecutiveLov;
        private List<BaseMaster> locationAgentLovDetails;
        private bool? hasLocationAgentLov;

        public bool? HasLocationAgentLov { get => hasLocationAgentLov; set => hasLocationAgentLov = value; }
        public bool? HasSupportGroupExecutiveLov { get => hasSupportGroupExecutiveLov; set => hasSupportGroupExecutiveLov = value; }
        public bool? HasResponseTemplateLov { get => hasResponseTemplateLov; set => hasResponseTemplateLov = value; }
        public bool? HasUserMasterLov { get => hasUserMasterLov; set => hasUserMasterLov = value; }
        public bool? HasSupportTypeMasterLov { get => hasSupportTypeMasterLov; set => hasSupportTypeMasterLov = value; }
        public bool? HasSupportNatureMasterLov { get => hasSupportNatureMasterLov; set => hasSupportNatureMasterLov = value; }
        public bool? HasSupportGroupMasterLov { get => hasSupportGroupMasterLov; set => hasSupportGroupMasterLov = value; }
        public bool? HasSubCategoryMasterLov { get => hasSubCategoryMasterLov; set => hasSubCategoryMasterLov = value; }
        public bool? HasReferenceCodeLov { get => hasReferenceCodeLov; set => hasReferenceCodeLov = value; }
        public bool? HasProgramMasterLov { get => hasProgramMasterLov; set => hasProgramMasterLov = value; }
        public bool? HasModuleMasterLov { get => hasModuleMasterLov; set => hasModuleMasterLov = value; }
        public bool? HasCategoryMasterLov { get => hasCategoryMasterLov; set => hasCategoryMasterLov = value; }
        public bool? HasApplicationMasterLov { get => hasApplicationMasterLov; set => hasApplicationMasterLov = value; }
    }
}
