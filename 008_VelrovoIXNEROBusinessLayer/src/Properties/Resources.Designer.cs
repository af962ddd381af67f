namespace Velrovo.IXNERO.BusinessLayer.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Velrovo.IXNERO.BusinessLayer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account list.
        /// </summary>
        internal static string AccountList {
            get {
                return ResourceManager.GetString("AccountList", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Author.
        /// </summary>
        internal static string Author {
            get {
                return ResourceManager.GetString("Author", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Call information.
        /// </summary>
        internal static string CallInfoHeader {
            get {
                return ResourceManager.GetString("CallInfoHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Call information: call {0}, started {1}, ended {2}, {3}.
        /// </summary>
        internal static string CallInformation {
            get {
                return ResourceManager.GetString("CallInformation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Call notes.
        /// </summary>
        internal static string CallNotesSubject {
            get {
                return ResourceManager.GetString("CallNotesSubject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Caller.
        /// </summary>
        internal static string CallbackCaller {
            get {
                return ResourceManager.GetString("CallbackCaller", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Company.
        /// </summary>
        internal static string CallbackCompany {
            get {
                return ResourceManager.GetString("CallbackCompany", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Callback.
        /// </summary>
        internal static string CallbackHeader {
            get {
                return ResourceManager.GetString("CallbackHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Note.
        /// </summary>
        internal static string CallbackNote {
            get {
                return ResourceManager.GetString("CallbackNote", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Number.
        /// </summary>
        internal static string CallbackNumber {
            get {
                return ResourceManager.GetString("CallbackNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to When.
        /// </summary>
        internal static string CallbackWhen {
            get {
                return ResourceManager.GetString("CallbackWhen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Crash report.
        /// </summary>
        internal static string CrashReport {
            get {
                return ResourceManager.GetString("CrashReport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error report.
        /// </summary>
        internal static string ErrorReport {
            get {
                return ResourceManager.GetString("ErrorReport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error report description.
        /// </summary>
        internal static string ErrorReportDescription {
            get {
                return ResourceManager.GetString("ErrorReportDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error sending mail.
        /// </summary>
        internal static string ErrorSendingMail {
            get {
                return ResourceManager.GetString("ErrorSendingMail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Event log.
        /// </summary>
        internal static string EventLog {
            get {
                return ResourceManager.GetString("EventLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Incoming.
        /// </summary>
        internal static string Incoming {
            get {
                return ResourceManager.GetString("Incoming", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last provisioning.
        /// </summary>
        internal static string LastProvisioning {
            get {
                return ResourceManager.GetString("LastProvisioning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missed.
        /// </summary>
        internal static string Missed {
            get {
                return ResourceManager.GetString("Missed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Outgoing.
        /// </summary>
        internal static string Outgoing {
            get {
                return ResourceManager.GetString("Outgoing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phone number.
        /// </summary>
        internal static string PhoneNumber {
            get {
                return ResourceManager.GetString("PhoneNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Provisioning XML.
        /// </summary>
        internal static string ProvisioningXML {
            get {
                return ResourceManager.GetString("ProvisioningXML", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reached.
        /// </summary>
        internal static string Reached {
            get {
                return ResourceManager.GetString("Reached", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to XMPP resource name.
        /// </summary>
        internal static string XMPPResourceName {
            get {
                return ResourceManager.GetString("XMPPResourceName", resourceCulture);
            }
        }
    }
}
