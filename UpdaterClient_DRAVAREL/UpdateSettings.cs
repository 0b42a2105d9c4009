/*
 * Declares the data contracts exchanged with an update service under the "urn:Update_Service"
 * namespace, as well as two local helpers. The contracts are subscribe, unsubscribe and install
 * requests, plus payloads reporting registration, detected, downloaded and installed updates.
 * UpdateSettings wraps an AppUpdaterSettings object, keeping typed copies (Guid, Version, Uri) of
 * its string-based fields. Every setter writes both the local field and the wrapped object, so the
 * two stay in step. WorkerState describes a progress display, switching to marquee mode when no
 * range is set.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace UpdaterClient_DRAVAREL
{
    /// <summary>
    /// Request sent to subscribe an application; the serialized name and namespace come from this
    /// attribute, not the class name, so changing them breaks matching with the other side.
    /// </summary>
    [DataContract(Name = "SubscribeRequest", Namespace =
"urn:Update_Service")]
    public class SubscribeRequest
    {
        [DataMemberAttribute]
        public bool BoolValue
        {
            get { return this.boolValue; }
            set { this.boolValue = value; }
        }

        [DataMemberAttribute]
        public Guid ApplicationId
        {
            get { return this.applicationId; }
            set { this.applicationId = value; }
        }


        [DataMemberAttribute]
        public string Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        [DataMemberAttribute]
        public string RootFolder
        {
            get { return this.rootFolder; }
            set { this.rootFolder = value; }
        }

        [DataMemberAttribute]
        public string ApplicationName
        {
            get { return this.applicationName; }
            set { this.applicationName = value; }
        }

        [DataMemberAttribute]
        public string User_Name
        {
            get { return user_name; }
            set { user_name = value; }
        }

        [DataMemberAttribute]
        public string Cancel_version
        {
            get { return cancel_version; }
            set { cancel_version = value; }
        }
        [DataMemberAttribute]
        public bool Is_cancel_check
        {
            get { return is_cancel_check; }
            set { is_cancel_check = value; }
        }
        /// <summary>
        /// DataContractSerializer does not run constructors or field initializers when
        /// deserializing, so these defaults (true, Guid.Empty, empty strings) apply only to
        /// instances built in code; absent members arrive as false, Guid.Empty or null.
        /// </summary>
        private bool boolValue = true;
        private Guid applicationId = Guid.Empty;
        private string version = "";
        private string rootFolder = "";
        private string applicationName = "";
        /// <summary>
        /// These three have no initializer, so a new request starts with null user name, null
        /// cancel version and Is_cancel_check false.
        /// </summary>
        private string user_name;
        private string cancel_version;
        private bool is_cancel_check;
    }

    /// <summary>
    /// Request that identifies an application by Guid to unsubscribe it.
    /// </summary>
    [DataContractAttribute(Name = "UnsubscribeRequest", Namespace =
"urn:Update_Service")]
    public class UnsubscribeRequest
    {
        [DataMemberAttribute()]
        public bool BoolValue
        {
            get { return this.boolValue; }
            set { this.boolValue = value; }
        }

        [DataMemberAttribute()]
        public System.Guid ApplicationId
        {
            get { return this.applicationId; }
            set { this.applicationId = value; }
        }

        private bool boolValue = true;
        private System.Guid applicationId = System.Guid.Empty;
    }

    /// <summary>
    /// The contract name "InstallUpdatesRequst" differs from the class name; only the attribute's
    /// spelling travels on the wire.
    /// </summary>
    [DataContractAttribute(Name = "InstallUpdatesRequst", Namespace =
"urn:Update_Service")]
    public class InstallAvalibleUpdatesRequst
    {
        [DataMemberAttribute()]
        public bool BoolValue
        {
            get { return this.boolValue; }
            set { this.boolValue = value; }
        }

        private bool boolValue = true;
    }

    /// <summary>
    /// Payload reporting registration of an application, carrying its current version and an error
    /// message that defaults to empty.
    /// </summary>
    [DataContractAttribute(Name = "ApplicationRegisteredEventArgs", Namespace
= "urn:Update_Service")]
    public class ApplicationRegisteredEventArgs
    {
        [DataMemberAttribute()]
        public bool BoolValue
        {
            get { return this.boolValue; }
            set { this.boolValue = value; }
        }

        [DataMemberAttribute()]
        public System.Guid ApplicationId
        {
            get { return this.applicationId; }
            set { this.applicationId = value; }
        }

        [DataMemberAttribute()]
        public string CurrentVersion
        {
            get { return this.current_version; }
            set { this.current_version = value; }
        }

        [DataMemberAttribute()]
        public string ApplicationName
        {
            get { return this.applicationName; }
            set { this.applicationName = value; }
        }

        [DataMemberAttribute()]
        public string ErrorMessage
        {
            get { return this.error_mess; }
            set { this.error_mess = value; }
        }

        private bool boolValue = true;
        private System.Guid applicationId = System.Guid.Empty;
        private string current_version = "";
        private string applicationName = "";
        private string error_mess = "";
    }

    /// <summary>
    /// Payload reporting an available update, with download location, mail text, new version, its
    /// date and a timer flag.
    /// </summary>
    [DataContractAttribute(Name = "UpdateDetectedEventArgs", Namespace =
"urn:Update_Service")]
    public class UpdateDetectedEventArgs
    {
        [DataMemberAttribute()]
        public bool BoolValue
        {
            get { return this.boolValue; }
            set { this.boolValue = value; }
        }

        [DataMemberAttribute()]
        public System.Guid ApplicationId
        {
            get { return this.applicationId; }
            set { this.applicationId = value; }
        }

        [DataMemberAttribute()]
        public string DownloadUrl
        {
            get { return this.download_url; }
            set { this.download_url = value; }
        }

        [DataMemberAttribute()]
        public string MailText
        {
            get { return this.mail_text; }
            set { this.mail_text = value; }
        }

        [DataMemberAttribute()]
        public string NewVersion
        {
            get { return this.new_version; }
            set { this.new_version = value; }
        }

        [DataMemberAttribute()]
        public System.DateTime DateVersion
        {
            get { return this.date_version; }
            set { this.date_version = value; }
        }

        [DataMemberAttribute()]
        public string ErrorMessage
        {
            get { return this.error_mess; }
            set { this.error_mess = value; }
        }

        [DataMemberAttribute()]
        public bool Is_Timer
        {
            get { return this.is_timer; }
            set { this.is_timer = value; }
        }

        private bool boolValue = true;
        private System.Guid applicationId = System.Guid.Empty;
        /// <summary>
        /// New version, download URL and mail text start as null, unlike the error message, which
        /// starts empty.
        /// </summary>
        private string new_version;
        private string download_url;
        private string mail_text;
        private string error_mess = "";
        /// <summary>
        /// DateTime.Today is evaluated when each instance is created in code, giving that day's
        /// date at midnight.
        /// </summary>
        private System.DateTime date_version = System.DateTime.Today;
        private bool is_timer = true;
    }

    /// <summary>
    /// Payload reporting a finished download, carrying the local file path and an error message.
    /// </summary>
    [DataContractAttribute(Name = "UpdateDownloadedEventArgs", Namespace =
"urn:Update_Service")]
    public class UpdateDownloadedEventArgs
    {
        [DataMemberAttribute()]
        public bool BoolValue
        {
            get { return this.boolValue; }
            set { this.boolValue = value; }
        }

        [DataMemberAttribute()]
        public System.Guid ApplicationId
        {
            get { return this.applicationId; }
            set { this.applicationId = value; }
        }

        [DataMemberAttribute()]
        public string DownloadFilePath
        {
            get { return this.download_file_path; }
            set { this.download_file_path = value; }
        }

        [DataMemberAttribute()]
        public string ErrorMessage
        {
            get { return this.error_mess; }
            set { this.error_mess = value; }
        }

        private bool boolValue = true;
        private System.Guid applicationId = System.Guid.Empty;
        private string download_file_path;
        private string error_mess = "";
    }

    /// <summary>
    /// Payload that signals an installed update with only the BoolValue flag.
    /// </summary>
    [DataContractAttribute(Name = "UpdateInstalledEventArgs", Namespace =
"urn:Update_Service")]
    public class UpdateInstalledEventArgs
    {
        [DataMemberAttribute()]
        public bool BoolValue
        {
            get { return this.boolValue; }
            set { this.boolValue = value; }
        }

        private bool boolValue = true;
    }



    /// <summary>
    /// Typed view over an AppUpdaterSettings instance; reads come from private fields, writes go to
    /// both the field and the wrapped settings.
    /// </summary>
    public class UpdateSettings:IUpdateble
    {
        /// <summary>
        /// Callback shapes for closing the owning form, mailing about a new version and changing
        /// the cancel-check state or cancelled version; each takes the application's Guid first.
        /// </summary>
        public delegate void CloseOwnerForm(Guid applicationId);
        public delegate void SendMailNewVersion(Guid applicationId, string
mail_address, string mail_text_header, string mail_text);
        public delegate void ChangeCancelCheckUpdate(Guid applicationId, bool
is_cancel_check);
        public delegate void ChangeCancelCheckVersionUpdate(Guid
applicationId, Version cancel_version);
        /// <summary>
        /// Wrapped settings object; every setter dereferences it, so it must be non-null, and the
        /// constructor already fails on null when reading ApplicationId.
        /// </summary>
        private AppUpdaterSettings _appSettings;
        private Guid _applicationId;
        private string _applicationName;
        private string _rootFolder;
        private Version _version;
        private string _userName;
        private Version _cancelVersion;
        private bool _is_Cancel_Check;
        private Uri _internet_Page_Address;
        private string _email_Account;
        private bool _is_Download_Enabled;
        private bool _is_UnSubscribed;

        /// <summary>
        /// Read-only, fixed at construction from the settings' string id, and never written back.
        /// </summary>
        public Guid ApplicationId
        {
            get { return _applicationId; }
        }


        public string ApplicationName
        {
            get
            { return _applicationName; }
            set
            {
                _applicationName = value;
                _appSettings.ApplicationName = value;
            }
        }

        public string RootFolder
        {
            get { return _rootFolder; }
            set 
            { 
                _rootFolder = value;
                _appSettings.RootFolder = value;

            }
        }

        public Version Version
        {
            get { return _version; }
            set
            {
                _version = value;
                // A Version is stored as its ToString form, e.g. new Version(1, 2, 3) becomes
                // "1.2.3"; null clears the stored string instead of throwing.
                if (value != null)
                    _appSettings.Version = value.ToString();
                else
                    _appSettings.Version = null;

            }
        }

        public string UserName
        {
            get { return _userName; }
            set 
            { 
                _userName = value;
                _appSettings.UserName = value;

            }
        }

        public Version CancelVersion
        {
            get { return _cancelVersion; }
            set
            {
                _cancelVersion = value;
                // Same conversion as Version: null clears the stored text, otherwise ToString of
                // the Version is saved.
                if (value != null)
                    _appSettings.CancelVersion = value.ToString();
                else
                    _appSettings.CancelVersion = null;
            }
        }

        public bool Is_Cancel_Check
        {
            get { return _is_Cancel_Check; }
            set
            {
                _is_Cancel_Check = value;
                _appSettings.Is_Cancel_Check = value;
            }
        }

        public Uri Internet_Page_Address
        {
            get { return _internet_Page_Address; }
            set
            {
                _internet_Page_Address = value;
                // AbsoluteUri stores the normalized form of the address, which can differ from the
                // text originally parsed, e.g. a host-only address gains a trailing slash.
                if (value != null)
                    _appSettings.Internet_Page_Address = value.AbsoluteUri;
                else
                    _appSettings.Internet_Page_Address = null;
            }
        }

        public string Email_Account
        {
            get { return _email_Account; }
            set
            {
                _email_Account = value;
                _appSettings.Email_Account = value;

            }
        }

        public bool Is_Download_Enabled
        {
            get { return _is_Download_Enabled; }
            set 
            { 
                _is_Download_Enabled = value;
                _appSettings.Is_Download_Enabled = value;

            }
        }

        public bool Is_UnSubscribed
        {
            get { return _is_UnSubscribed; }
            set 
            { 
                _is_UnSubscribed=value;
                _appSettings.Is_UnSubscribed = value;

            }
        }

        /// <summary>
        /// The four callback properties are plain storage for other code to set and invoke; they
        /// start as null.
        /// </summary>
        public CloseOwnerForm OnCloseOwnerForm
        { get; set; }

        public SendMailNewVersion OnSendMailNewVersion
        { get; set; }

        public ChangeCancelCheckUpdate OnChangeCancelCheckUpdate
        { get; set; }

        public ChangeCancelCheckVersionUpdate OnChangeCancelCheckVersionUpdate
        { get; set; }

        public AppUpdaterSettings AppSettings
        {
            get { return _appSettings; }
        }

        /// <summary>
        /// Fields are assigned directly rather than through the setters, so building the object
        /// does not write anything back into appSettings.
        /// </summary>
        public UpdateSettings(AppUpdaterSettings appSettings)
        {
            _appSettings=appSettings;
            // new Guid throws on a null or malformed ApplicationId string, so the settings must
            // hold a valid Guid text before construction.
            this._applicationId=new
Guid(appSettings.ApplicationId);
            this._applicationName=appSettings.ApplicationName;
            // Null or empty cancel version leaves _cancelVersion null; a non-empty but malformed
            // string makes new Version throw.
            if (!string.IsNullOrEmpty(appSettings.CancelVersion))
                _cancelVersion=new
Version(appSettings.CancelVersion);
            _email_Account = appSettings.Email_Account;
            // Empty address leaves the Uri null; a non-empty relative or malformed string makes
            // new Uri throw UriFormatException.
            if (!string.IsNullOrEmpty(appSettings.Internet_Page_Address))
                _internet_Page_Address = new
Uri(appSettings.Internet_Page_Address);
            _is_Cancel_Check=appSettings.Is_Cancel_Check;
            _is_Download_Enabled=appSettings.Is_Download_Enabled;
            _is_UnSubscribed=appSettings.Is_UnSubscribed;
            _rootFolder=appSettings.RootFolder;
            _userName=appSettings.UserName;
            // Parsed last, so a malformed version string throws after the other fields were
            // already copied, and the object is never returned.
            if (!string.IsNullOrEmpty(appSettings.Version))
                _version=new Version(appSettings.Version);

        }

    }

    /// <summary>
    /// Progress description with a title, a range and a current position.
    /// </summary>
    public class WorkerState
    {
        public string Title { get; set; }
        /// <summary>
        /// Marquee mode only when both bounds are zero, e.g. a fresh WorkerState (0, 0) is marquee,
        /// while 0 to 100 or 5 to 5 is not.
        /// </summary>
        public bool IsMarqueeProgress { get { return Minimum==Maximum &&
Maximum==0; } }
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        /// <summary>
        /// Current is not clamped to Minimum..Maximum here; consumers must keep it in range.
        /// </summary>
        public int Current { get; set; }
    }
}
