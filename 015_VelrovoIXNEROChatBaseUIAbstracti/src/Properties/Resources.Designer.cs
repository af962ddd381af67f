namespace Velrovo.IXNERO.ChatBase.UI.Abstractions.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Velrovo.IXNERO.ChatBase.UI.Abstractions.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap Cat {
            get {
                object obj = ResourceManager.GetObject("Cat", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Heart {
            get {
                object obj = ResourceManager.GetObject("Heart", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyAngel {
            get {
                object obj = ResourceManager.GetObject("SmileyAngel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyAnger {
            get {
                object obj = ResourceManager.GetObject("SmileyAnger", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyAngry {
            get {
                object obj = ResourceManager.GetObject("SmileyAngry", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyAshamed {
            get {
                object obj = ResourceManager.GetObject("SmileyAshamed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyBaby {
            get {
                object obj = ResourceManager.GetObject("SmileyBaby", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyBeard {
            get {
                object obj = ResourceManager.GetObject("SmileyBeard", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyBigEyes {
            get {
                object obj = ResourceManager.GetObject("SmileyBigEyes", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyBigGrin {
            get {
                object obj = ResourceManager.GetObject("SmileyBigGrin", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyBored {
            get {
                object obj = ResourceManager.GetObject("SmileyBored", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyCantLook {
            get {
                object obj = ResourceManager.GetObject("SmileyCantLook", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyConcenrated {
            get {
                object obj = ResourceManager.GetObject("SmileyConcenrated", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyCool {
            get {
                object obj = ResourceManager.GetObject("SmileyCool", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyCry {
            get {
                object obj = ResourceManager.GetObject("SmileyCry", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyCry1 {
            get {
                object obj = ResourceManager.GetObject("SmileyCry1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyDevil {
            get {
                object obj = ResourceManager.GetObject("SmileyDevil", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyDontListen {
            get {
                object obj = ResourceManager.GetObject("SmileyDontListen", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyDontTalk {
            get {
                object obj = ResourceManager.GetObject("SmileyDontTalk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyEvil {
            get {
                object obj = ResourceManager.GetObject("SmileyEvil", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyFacePalm {
            get {
                object obj = ResourceManager.GetObject("SmileyFacePalm", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyFistHigh {
            get {
                object obj = ResourceManager.GetObject("SmileyFistHigh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyFriendly {
            get {
                object obj = ResourceManager.GetObject("SmileyFriendly", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyGrin {
            get {
                object obj = ResourceManager.GetObject("SmileyGrin", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyHappy {
            get {
                object obj = ResourceManager.GetObject("SmileyHappy", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyHeadBang {
            get {
                object obj = ResourceManager.GetObject("SmileyHeadBang", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyHeart {
            get {
                object obj = ResourceManager.GetObject("SmileyHeart", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyHi {
            get {
                object obj = ResourceManager.GetObject("SmileyHi", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyHiFive {
            get {
                object obj = ResourceManager.GetObject("SmileyHiFive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyHiHi {
            get {
                object obj = ResourceManager.GetObject("SmileyHiHi", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyHmm {
            get {
                object obj = ResourceManager.GetObject("SmileyHmm", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyHorny {
            get {
                object obj = ResourceManager.GetObject("SmileyHorny", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyHug {
            get {
                object obj = ResourceManager.GetObject("SmileyHug", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyIamBetter {
            get {
                object obj = ResourceManager.GetObject("SmileyIamBetter", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyIdea {
            get {
                object obj = ResourceManager.GetObject("SmileyIdea", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyKiss {
            get {
                object obj = ResourceManager.GetObject("SmileyKiss", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyKisses {
            get {
                object obj = ResourceManager.GetObject("SmileyKisses", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyLittleHeart {
            get {
                object obj = ResourceManager.GetObject("SmileyLittleHeart", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyLook {
            get {
                object obj = ResourceManager.GetObject("SmileyLook", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyLookDown {
            get {
                object obj = ResourceManager.GetObject("SmileyLookDown", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyLough1 {
            get {
                object obj = ResourceManager.GetObject("SmileyLough1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyLough2 {
            get {
                object obj = ResourceManager.GetObject("SmileyLough2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyLoughingTears {
            get {
                object obj = ResourceManager.GetObject("SmileyLoughingTears", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyLove {
            get {
                object obj = ResourceManager.GetObject("SmileyLove", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyNerd {
            get {
                object obj = ResourceManager.GetObject("SmileyNerd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyNeutral {
            get {
                object obj = ResourceManager.GetObject("SmileyNeutral", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyNeutral1 {
            get {
                object obj = ResourceManager.GetObject("SmileyNeutral1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyNeutral2 {
            get {
                object obj = ResourceManager.GetObject("SmileyNeutral2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyNinja {
            get {
                object obj = ResourceManager.GetObject("SmileyNinja", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyNoNo {
            get {
                object obj = ResourceManager.GetObject("SmileyNoNo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyOMG {
            get {
                object obj = ResourceManager.GetObject("SmileyOMG", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyOld {
            get {
                object obj = ResourceManager.GetObject("SmileyOld", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyOneThumb {
            get {
                object obj = ResourceManager.GetObject("SmileyOneThumb", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyOo {
            get {
                object obj = ResourceManager.GetObject("SmileyOo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyOuch {
            get {
                object obj = ResourceManager.GetObject("SmileyOuch", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyPray {
            get {
                object obj = ResourceManager.GetObject("SmileyPray", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyQuestion {
            get {
                object obj = ResourceManager.GetObject("SmileyQuestion", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyRage {
            get {
                object obj = ResourceManager.GetObject("SmileyRage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyRocker {
            get {
                object obj = ResourceManager.GetObject("SmileyRocker", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyRofl {
            get {
                object obj = ResourceManager.GetObject("SmileyRofl", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyRollEye {
            get {
                object obj = ResourceManager.GetObject("SmileyRollEye", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyRose {
            get {
                object obj = ResourceManager.GetObject("SmileyRose", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyShock {
            get {
                object obj = ResourceManager.GetObject("SmileyShock", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyShout {
            get {
                object obj = ResourceManager.GetObject("SmileyShout", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileySick {
            get {
                object obj = ResourceManager.GetObject("SmileySick", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileySilly {
            get {
                object obj = ResourceManager.GetObject("SmileySilly", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileySleep {
            get {
                object obj = ResourceManager.GetObject("SmileySleep", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileySnief {
            get {
                object obj = ResourceManager.GetObject("SmileySnief", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyStar {
            get {
                object obj = ResourceManager.GetObject("SmileyStar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyStench {
            get {
                object obj = ResourceManager.GetObject("SmileyStench", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileySweat {
            get {
                object obj = ResourceManager.GetObject("SmileySweat", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyThink1 {
            get {
                object obj = ResourceManager.GetObject("SmileyThink1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyThink2 {
            get {
                object obj = ResourceManager.GetObject("SmileyThink2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyThumbsUp {
            get {
                object obj = ResourceManager.GetObject("SmileyThumbsUp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyTired {
            get {
                object obj = ResourceManager.GetObject("SmileyTired", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyTongue1 {
            get {
                object obj = ResourceManager.GetObject("SmileyTongue1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyTongue2 {
            get {
                object obj = ResourceManager.GetObject("SmileyTongue2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyUnhappy {
            get {
                object obj = ResourceManager.GetObject("SmileyUnhappy", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyUps {
            get {
                object obj = ResourceManager.GetObject("SmileyUps", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyWink {
            get {
                object obj = ResourceManager.GetObject("SmileyWink", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmileyWipeSweat {
            get {
                object obj = ResourceManager.GetObject("SmileyWipeSweat", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
