/*
 * Holds the state of one account as independent slots: a GlobalParam, basic and auxiliary details,
 * a filter, a redirect URL and a list of auxiliary details. A second basic/auxiliary/filter trio
 * holds the same data for a global agent. Every property is a plain wrapper over its field, with
 * no validation or change notification, so each slot starts null. Nothing keeps the two trios in
 * step, nor the single AuxiliaryDetail with the AccountAuxiliaryDetail list, so whoever fills one
 * must fill the other if both are read.
 */
using System.Collections.Generic;

namespace MelteNo.HelpDesk
{
    /// <summary>
    /// Inherits the shared keys, audit fields and Messages list from BaseCompositePoco, so an
    /// Account carries its own UserCode and CompanyCode apart from those inside its detail objects.
    /// </summary>
    public class Account: BaseCompositePoco
    {
        private GlobalParam accountGlobalParam;
        public GlobalParam AccountGlobalParam
        {
            get
            {
                return accountGlobalParam;
            }
            set
            {
                accountGlobalParam = value;
            }
        }


        private AccountAuxiliaryDetail auxiliaryDetail;
        public AccountAuxiliaryDetail AuxiliaryDetail
        {
            get
            {
                return auxiliaryDetail;
            }
            set
            {
                auxiliaryDetail = value;
            }
        }

        private AccountBasicDetail basicDetail;
        public AccountBasicDetail BasicDetail
        {
            get
            {
                return basicDetail;
            }
            set
            {
                basicDetail = value;
            }
        }

        private AccountFilter accountFilter;
        public AccountFilter AccountFilter
        {
            get
            {
                return accountFilter;
            }
            set
            {
                accountFilter = value;
            }
        }

        private string redirectURL;
        public string RedirectURL
        {
            get
            {
                return redirectURL;
            }
            set
            {
                redirectURL = value;
            }
        }

        /// <summary>
        /// This list is distinct from the single AuxiliaryDetail slot above despite sharing its
        /// type's name, and it is null until assigned, not an empty list.
        /// </summary>
        private List<AccountAuxiliaryDetail> accountAuxiliaryDetail;
        public List<AccountAuxiliaryDetail> AccountAuxiliaryDetail
        {
            get
            {
                return accountAuxiliaryDetail;
            }
            set
            {
                accountAuxiliaryDetail = value;
            }
        }


        /// <summary>
        /// The GlobalAgent properties mirror AccountFilter, AuxiliaryDetail and BasicDetail but use
        /// separate fields, so writing one set never changes the other.
        /// </summary>
        private AccountFilter globalAgentAccountFilter;
        public AccountFilter GlobalAgentAccountFilter
        {
            get
            {
                return globalAgentAccountFilter;
            }
            set
            {
                globalAgentAccountFilter = value;
            }
        }

        private AccountAuxiliaryDetail globalAgentAccountAuxiliaryDetail;
        public AccountAuxiliaryDetail GlobalAgentAccountAuxiliaryDetail
        {
            get
            {
                return globalAgentAccountAuxiliaryDetail;
            }
            set
            {
                globalAgentAccountAuxiliaryDetail = value;
            }
        }


        private AccountBasicDetail globalAgentAccountBasicDetail;
        public AccountBasicDetail GlobalAgentAccountBasicDetail
        {
            get
            {
                return globalAgentAccountBasicDetail;
            }
            set
            {
                globalAgentAccountBasicDetail = value;
            }
        }
    }
}
