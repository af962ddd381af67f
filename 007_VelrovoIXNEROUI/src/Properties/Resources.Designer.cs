namespace Velrovo.IXNERO.UI.Properties {
    /// <summary>
    ///   The client's texts (Properties/Resources.resx).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Velrovo.IXNERO.UI.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AddToFavorites {
            get { return ResourceManager.GetString("AddToFavorites", resourceCulture); }
        }

        public static string AddToOutlook {
            get { return ResourceManager.GetString("AddToOutlook", resourceCulture); }
        }

        public static string Answer {
            get { return ResourceManager.GetString("Answer", resourceCulture); }
        }

        public static string AppCrashed {
            get { return ResourceManager.GetString("AppCrashed", resourceCulture); }
        }

        public static string AppDataDeleteError {
            get { return ResourceManager.GetString("AppDataDeleteError", resourceCulture); }
        }

        public static string AppError {
            get { return ResourceManager.GetString("AppError", resourceCulture); }
        }

        public static string AskForShutdown {
            get { return ResourceManager.GetString("AskForShutdown", resourceCulture); }
        }

        public static string BookOutAll {
            get { return ResourceManager.GetString("BookOutAll", resourceCulture); }
        }

        public static string Call {
            get { return ResourceManager.GetString("Call", resourceCulture); }
        }

        public static string CallbackByMail {
            get { return ResourceManager.GetString("CallbackByMail", resourceCulture); }
        }

        public static string CallbackClipboard {
            get { return ResourceManager.GetString("CallbackClipboard", resourceCulture); }
        }

        public static string CallbackMessage {
            get { return ResourceManager.GetString("CallbackMessage", resourceCulture); }
        }

        public static string CallNotes {
            get { return ResourceManager.GetString("CallNotes", resourceCulture); }
        }

        public static string CallReminder {
            get { return ResourceManager.GetString("CallReminder", resourceCulture); }
        }

        public static string Cancel {
            get { return ResourceManager.GetString("Cancel", resourceCulture); }
        }

        public static string Cockpit {
            get { return ResourceManager.GetString("Cockpit", resourceCulture); }
        }

        public static string CopyAddress {
            get { return ResourceManager.GetString("CopyAddress", resourceCulture); }
        }

        public static string CopyNumber {
            get { return ResourceManager.GetString("CopyNumber", resourceCulture); }
        }

        public static string Crm {
            get { return ResourceManager.GetString("Crm", resourceCulture); }
        }

        public static string Delete {
            get { return ResourceManager.GetString("Delete", resourceCulture); }
        }

        public static string DeleteSettings {
            get { return ResourceManager.GetString("DeleteSettings", resourceCulture); }
        }

        public static string DesktopSharing {
            get { return ResourceManager.GetString("DesktopSharing", resourceCulture); }
        }

        public static string Dnd {
            get { return ResourceManager.GetString("Dnd", resourceCulture); }
        }

        public static string Edit {
            get { return ResourceManager.GetString("Edit", resourceCulture); }
        }

        public static string EditFavourite {
            get { return ResourceManager.GetString("EditFavourite", resourceCulture); }
        }

        public static string ErrorOccured {
            get { return ResourceManager.GetString("ErrorOccured", resourceCulture); }
        }

        public static string ErrorOpeningDetails {
            get { return ResourceManager.GetString("ErrorOpeningDetails", resourceCulture); }
        }

        public static string Exit {
            get { return ResourceManager.GetString("Exit", resourceCulture); }
        }

        public static string Forward {
            get { return ResourceManager.GetString("Forward", resourceCulture); }
        }

        public static string Hangup {
            get { return ResourceManager.GetString("Hangup", resourceCulture); }
        }

        public static string Hold {
            get { return ResourceManager.GetString("Hold", resourceCulture); }
        }

        public static string InvalidLink {
            get { return ResourceManager.GetString("InvalidLink", resourceCulture); }
        }

        public static string Licence {
            get { return ResourceManager.GetString("Licence", resourceCulture); }
        }

        public static string Mobimed {
            get { return ResourceManager.GetString("Mobimed", resourceCulture); }
        }

        public static string NotReady {
            get { return ResourceManager.GetString("NotReady", resourceCulture); }
        }

        public static string OpenChat {
            get { return ResourceManager.GetString("OpenChat", resourceCulture); }
        }

        public static string OpenDetails {
            get { return ResourceManager.GetString("OpenDetails", resourceCulture); }
        }

        public static string PickUp {
            get { return ResourceManager.GetString("PickUp", resourceCulture); }
        }

        public static string PipeError {
            get { return ResourceManager.GetString("PipeError", resourceCulture); }
        }

        public static string Play {
            get { return ResourceManager.GetString("Play", resourceCulture); }
        }

        public static string RemoveCallReminder {
            get { return ResourceManager.GetString("RemoveCallReminder", resourceCulture); }
        }

        public static string RemoveFromFavorites {
            get { return ResourceManager.GetString("RemoveFromFavorites", resourceCulture); }
        }

        public static string RestartRequired {
            get { return ResourceManager.GetString("RestartRequired", resourceCulture); }
        }

        public static string Save {
            get { return ResourceManager.GetString("Save", resourceCulture); }
        }

        public static string Search {
            get { return ResourceManager.GetString("Search", resourceCulture); }
        }

        public static string SecondShort {
            get { return ResourceManager.GetString("SecondShort", resourceCulture); }
        }

        public static string SendAsMail {
            get { return ResourceManager.GetString("SendAsMail", resourceCulture); }
        }

        public static string SendCallErrorReport {
            get { return ResourceManager.GetString("SendCallErrorReport", resourceCulture); }
        }

        public static string SetForward {
            get { return ResourceManager.GetString("SetForward", resourceCulture); }
        }

        public static string Settings {
            get { return ResourceManager.GetString("Settings", resourceCulture); }
        }

        public static string StatusText {
            get { return ResourceManager.GetString("StatusText", resourceCulture); }
        }

        public static string VoiceBox {
            get { return ResourceManager.GetString("VoiceBox", resourceCulture); }
        }

        public static string WrongDeviceType {
            get { return ResourceManager.GetString("WrongDeviceType", resourceCulture); }
        }

        public static string Zoho {
            get { return ResourceManager.GetString("Zoho", resourceCulture); }
        }

        public static string ZoomSession {
            get { return ResourceManager.GetString("ZoomSession", resourceCulture); }
        }
    
        public static string Favourites {
            get { return ResourceManager.GetString("Favourites", resourceCulture); }
        }
    
        public static string ResetForward {
            get { return ResourceManager.GetString("ResetForward", resourceCulture); }
        }
    
        public static string BringToView {
            get { return ResourceManager.GetString("BringToView", resourceCulture); }
        }
    
        public static string CallHistory {
            get { return ResourceManager.GetString("CallHistory", resourceCulture); }
        }
    
        public static string AfterCallTime {
            get { return ResourceManager.GetString("AfterCallTime", resourceCulture); }
        }
    
        public static string SetAfterCallTime {
            get { return ResourceManager.GetString("SetAfterCallTime", resourceCulture); }
        }
    
        public static string Stop {
            get { return ResourceManager.GetString("Stop", resourceCulture); }
        }
    
        public static string TeamSelection {
            get { return ResourceManager.GetString("TeamSelection", resourceCulture); }
        }
    
        public static string VideoCall {
            get { return ResourceManager.GetString("VideoCall", resourceCulture); }
        }
    }
}
