/*
 * Holds one mail account's settings as plain fields behind get/set properties with no validation,
 * so any value, including null, is kept as given. AccountManager fills an instance from the
 * account's setting.resources file and writes each property back to it under a key equal to the
 * property name.
 */
using System;

namespace com.ZensaRo.MailCheckIt
{
    /// <summary>
    /// Marked serializable so the runtime serializer can copy every field, including the password,
    /// which is held here as plain text; it is encrypted only when AccountManager writes the
    /// settings file.
    /// </summary>
    [Serializable]
    internal class Account
    {
        private bool        isUse                   = false;
        private string      displayName             = "";
        private string      serverName              = "";
        /// <summary>
        /// Kept as text rather than a number; AccountManager stores and reads it unchanged, so
        /// nothing here checks that it is a valid port. New accounts start at 110.
        /// </summary>
        private string      port                    = "110";
        private bool        isAPOP                  = false;
        private string      user                    = "";
        private string      password                = "";
        private bool        isDeleteLog             = false;
        /// <summary>
        /// Only a flag; this class does not tie it to IsDeleteLog, so both may be set together.
        /// </summary>
        private bool        isDeleteLogHeaderOnly   = false;
        private bool        isSoundPlay             = false;
        /// <summary>
        /// Stored with its directory separators doubled and halved again on reading, so the value
        /// held here is the ordinary path.
        /// </summary>
        private string      soundFilePath           = "";

        #region プロパティ
        internal bool IsUse
        {
            set
            {
                this.isUse = value;
            }
            get
            {
                return this.isUse;
            }
        }

        internal string DisplayName
        {
            set
            {
                this.displayName = value;
            }
            get
            {
                return this.displayName;
            }
        }

        internal string ServerName
        {
            set
            {
                this.serverName = value;
            }
            get
            {
                return this.serverName;
            }
        }

        internal string Port
        {
            set
            {
                this.port = value;
            }
            get
            {
                return this.port;
            }
        }

        internal bool IsAPOP
        {
            set
            {
                this.isAPOP = value;
            }
            get
            {
                return this.isAPOP;
            }
        }

        internal string User
        {
            set
            {
                this.user = value;
            }
            get
            {
                return this.user;
            }
        }

        internal string Password
        {
            set
            {
                this.password = value;
            }
            get
            {
                return this.password;
            }
        }

        internal bool IsDeleteLog
        {
            set
            {
                this.isDeleteLog = value;
            }
            get
            {
                return this.isDeleteLog;
            }
        }


        internal bool IsDeleteLogHeaderOnly
        {
            set
            {
                this.isDeleteLogHeaderOnly = value;
            }
            get
            {
                return this.isDeleteLogHeaderOnly;
            }
        }

        internal bool IsSoundPlay
        {
            set
            {
                this.isSoundPlay = value;
            }
            get
            {
                return this.isSoundPlay;
            }
        }

        internal string SoundFilePath
        {
            set
            {
                this.soundFilePath = value;
            }
            get
            {
                return this.soundFilePath;
            }
        }
        #endregion
    }
}
