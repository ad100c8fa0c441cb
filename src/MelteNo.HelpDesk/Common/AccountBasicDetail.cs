/*
 * Carries the credentials and session context for signing in or changing a password: user name,
 * password, key, project, environment and a new/confirm password pair.
 */
using System;

namespace MelteNo.HelpDesk
{
    public class AccountBasicDetail: BaseCompositePoco
    {
        /// <summary>
        /// Every backing field here starts as string.Empty, so a fresh instance reads empty strings
        /// instead of null; a getter returns null only after an explicit null assignment.
        /// </summary>
        private string _UserName = string.Empty;
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                _UserName = value;
            }
        }

        private string _Password = string.Empty;
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                _Password = value;
            }
        }

        private string _UserKey = string.Empty;
        public string UserKey
        {
            get
            {
                return _UserKey;
            }
            set
            {
                _UserKey = value;
            }
        }


        private string _UserProject = string.Empty;
        public string UserProject
        {
            get
            {
                return _UserProject;
            }
            set
            {
                _UserProject = value;
            }
        }

        private string _Environment = string.Empty;
        public string Environment
        {
            get
            {
                return _Environment;
            }
            set
            {
                _Environment = value;
            }
        }

        /// <summary>
        /// NewPassword and ConfirmPassword are stored independently and nothing here compares them,
        /// so any match check has to happen before the object is used.
        /// </summary>
        private string _NewPassword = string.Empty;
        public string NewPassword
        {
            get
            {
                return _NewPassword;
            }
            set
            {
                _NewPassword = value;
            }
        }

        private string _ConfirmPassword = string.Empty;
        public string ConfirmPassword
        {
            get
            {
                return _ConfirmPassword;
            }
            set
            {
                _ConfirmPassword = value;
            }
        }
    }
}
