#pragma warning disable 1591

namespace CALMELIOExporterUtil.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CALMELIOExporterUtil.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string export_applyset {
            get {
                return ResourceManager.GetString("export_applyset", resourceCulture);
            }
        }
        public static string export_collecting {
            get {
                return ResourceManager.GetString("export_collecting", resourceCulture);
            }
        }
        public static string export_configurationrules {
            get {
                return ResourceManager.GetString("export_configurationrules", resourceCulture);
            }
        }
        public static string export_cutloss {
            get {
                return ResourceManager.GetString("export_cutloss", resourceCulture);
            }
        }
        public static string export_e5dPath {
            get {
                return ResourceManager.GetString("export_e5dPath", resourceCulture);
            }
        }
        public static string export_elementcount {
            get {
                return ResourceManager.GetString("export_elementcount", resourceCulture);
            }
        }
        public static string export_export5d {
            get {
                return ResourceManager.GetString("export_export5d", resourceCulture);
            }
        }
        public static string export_generating {
            get {
                return ResourceManager.GetString("export_generating", resourceCulture);
            }
        }
        public static string export_glodonbim {
            get {
                return ResourceManager.GetString("export_glodonbim", resourceCulture);
            }
        }
        public static string export_initrule {
            get {
                return ResourceManager.GetString("export_initrule", resourceCulture);
            }
        }
        public static string export_knowelement {
            get {
                return ResourceManager.GetString("export_knowelement", resourceCulture);
            }
        }
        public static string export_knowelementmill {
            get {
                return ResourceManager.GetString("export_knowelementmill", resourceCulture);
            }
        }
        public static string export_matching {
            get {
                return ResourceManager.GetString("export_matching", resourceCulture);
            }
        }
        public static string export_matchingusetime {
            get {
                return ResourceManager.GetString("export_matchingusetime", resourceCulture);
            }
        }
        public static string export_processknowelement {
            get {
                return ResourceManager.GetString("export_processknowelement", resourceCulture);
            }
        }
        public static string export_processunknowelement {
            get {
                return ResourceManager.GetString("export_processunknowelement", resourceCulture);
            }
        }
        public static string export_progress {
            get {
                return ResourceManager.GetString("export_progress", resourceCulture);
            }
        }
        public static string export_region1 {
            get {
                return ResourceManager.GetString("export_region1", resourceCulture);
            }
        }
        public static string export_save {
            get {
                return ResourceManager.GetString("export_save", resourceCulture);
            }
        }
        public static string export_savefailed {
            get {
                return ResourceManager.GetString("export_savefailed", resourceCulture);
            }
        }
        public static string export_selectfloor {
            get {
                return ResourceManager.GetString("export_selectfloor", resourceCulture);
            }
        }
        public static string export_seltype {
            get {
                return ResourceManager.GetString("export_seltype", resourceCulture);
            }
        }
        public static string export_unknowelement {
            get {
                return ResourceManager.GetString("export_unknowelement", resourceCulture);
            }
        }
        public static string export_unknowelementmill {
            get {
                return ResourceManager.GetString("export_unknowelementmill", resourceCulture);
            }
        }
        internal static string expressForm_attribute {
            get {
                return ResourceManager.GetString("expressForm_attribute", resourceCulture);
            }
        }
        internal static string expressForm_correct {
            get {
                return ResourceManager.GetString("expressForm_correct", resourceCulture);
            }
        }
        internal static string expressForm_elevation {
            get {
                return ResourceManager.GetString("expressForm_elevation", resourceCulture);
            }
        }
        internal static string expressForm_familyname {
            get {
                return ResourceManager.GetString("expressForm_familyname", resourceCulture);
            }
        }
        internal static string expressForm_fcorresponding {
            get {
                return ResourceManager.GetString("expressForm_fcorresponding", resourceCulture);
            }
        }
        internal static string expressForm_iscorrect {
            get {
                return ResourceManager.GetString("expressForm_iscorrect", resourceCulture);
            }
        }
        internal static string expressForm_keyword {
            get {
                return ResourceManager.GetString("expressForm_keyword", resourceCulture);
            }
        }
        internal static string expressForm_matanddecoration {
            get {
                return ResourceManager.GetString("expressForm_matanddecoration", resourceCulture);
            }
        }
        internal static string expressForm_saveexpress {
            get {
                return ResourceManager.GetString("expressForm_saveexpress", resourceCulture);
            }
        }
        internal static string expressForm_tcorresponding {
            get {
                return ResourceManager.GetString("expressForm_tcorresponding", resourceCulture);
            }
        }
        internal static string expressForm_typeattribute {
            get {
                return ResourceManager.GetString("expressForm_typeattribute", resourceCulture);
            }
        }
        internal static string expressForm_typename {
            get {
                return ResourceManager.GetString("expressForm_typename", resourceCulture);
            }
        }
        internal static string mainForm_step1 {
            get {
                return ResourceManager.GetString("mainForm_step1", resourceCulture);
            }
        }
        internal static string mainForm_step2 {
            get {
                return ResourceManager.GetString("mainForm_step2", resourceCulture);
            }
        }
        internal static string mainForm_step3 {
            get {
                return ResourceManager.GetString("mainForm_step3", resourceCulture);
            }
        }
        internal static string mainForm_step4 {
            get {
                return ResourceManager.GetString("mainForm_step4", resourceCulture);
            }
        }
        public static string mainForm_unknow {
            get {
                return ResourceManager.GetString("mainForm_unknow", resourceCulture);
            }
        }
        internal static string mainForm_unknow_unknow {
            get {
                return ResourceManager.GetString("mainForm_unknow_unknow", resourceCulture);
            }
        }
        internal static string mepForm_confirmation {
            get {
                return ResourceManager.GetString("mepForm_confirmation", resourceCulture);
            }
        }
        public static string mepForm_prompt {
            get {
                return ResourceManager.GetString("mepForm_prompt", resourceCulture);
            }
        }
        internal static string metaForm_add {
            get {
                return ResourceManager.GetString("metaForm_add", resourceCulture);
            }
        }
        internal static string metaForm_allfloor {
            get {
                return ResourceManager.GetString("metaForm_allfloor", resourceCulture);
            }
        }
        internal static string metaForm_copy {
            get {
                return ResourceManager.GetString("metaForm_copy", resourceCulture);
            }
        }
        internal static string metaForm_copyvalue {
            get {
                return ResourceManager.GetString("metaForm_copyvalue", resourceCulture);
            }
        }
        internal static string metaForm_curdocfamily {
            get {
                return ResourceManager.GetString("metaForm_curdocfamily", resourceCulture);
            }
        }
        internal static string metaForm_del {
            get {
                return ResourceManager.GetString("metaForm_del", resourceCulture);
            }
        }
        internal static string metaForm_error {
            get {
                return ResourceManager.GetString("metaForm_error", resourceCulture);
            }
        }
        internal static string metaForm_export {
            get {
                return ResourceManager.GetString("metaForm_export", resourceCulture);
            }
        }
        internal static string metaForm_exportlose {
            get {
                return ResourceManager.GetString("metaForm_exportlose", resourceCulture);
            }
        }
        internal static string metaForm_exportsuccessfully {
            get {
                return ResourceManager.GetString("metaForm_exportsuccessfully", resourceCulture);
            }
        }
        internal static string metaForm_familyfilenotexist {
            get {
                return ResourceManager.GetString("metaForm_familyfilenotexist", resourceCulture);
            }
        }
        internal static string metaForm_fileType {
            get {
                return ResourceManager.GetString("metaForm_fileType", resourceCulture);
            }
        }
        internal static string metaForm_gspfile {
            get {
                return ResourceManager.GetString("metaForm_gspfile", resourceCulture);
            }
        }
        internal static string metaForm_import {
            get {
                return ResourceManager.GetString("metaForm_import", resourceCulture);
            }
        }
        internal static string metaForm_importsuccessfully {
            get {
                return ResourceManager.GetString("metaForm_importsuccessfully", resourceCulture);
            }
        }
        internal static string metaForm_issave {
            get {
                return ResourceManager.GetString("metaForm_issave", resourceCulture);
            }
        }
        internal static string metaForm_kelong {
            get {
                return ResourceManager.GetString("metaForm_kelong", resourceCulture);
            }
        }
        internal static string metaForm_loadfamilylose {
            get {
                return ResourceManager.GetString("metaForm_loadfamilylose", resourceCulture);
            }
        }
        internal static string metaForm_nodetypeerror {
            get {
                return ResourceManager.GetString("metaForm_nodetypeerror", resourceCulture);
            }
        }
        internal static string metaForm_paste {
            get {
                return ResourceManager.GetString("metaForm_paste", resourceCulture);
            }
        }
        internal static string metaForm_pastevalue {
            get {
                return ResourceManager.GetString("metaForm_pastevalue", resourceCulture);
            }
        }
        internal static string metaForm_prompt {
            get {
                return ResourceManager.GetString("metaForm_prompt", resourceCulture);
            }
        }
        internal static string metaForm_promptsave {
            get {
                return ResourceManager.GetString("metaForm_promptsave", resourceCulture);
            }
        }
        internal static string metaForm_referencefamily {
            get {
                return ResourceManager.GetString("metaForm_referencefamily", resourceCulture);
            }
        }
        internal static string metaForm_revitfamily {
            get {
                return ResourceManager.GetString("metaForm_revitfamily", resourceCulture);
            }
        }
        internal static string metaForm_save {
            get {
                return ResourceManager.GetString("metaForm_save", resourceCulture);
            }
        }
        internal static string metaForm_savedsuccessfully {
            get {
                return ResourceManager.GetString("metaForm_savedsuccessfully", resourceCulture);
            }
        }
        internal static string metaForm_selectfamilyfile {
            get {
                return ResourceManager.GetString("metaForm_selectfamilyfile", resourceCulture);
            }
        }
        public static string metaForm_systemfamily {
            get {
                return ResourceManager.GetString("metaForm_systemfamily", resourceCulture);
            }
        }
        internal static string metaForm_title_custom {
            get {
                return ResourceManager.GetString("metaForm_title_custom", resourceCulture);
            }
        }
        internal static string metaForm_title_inner {
            get {
                return ResourceManager.GetString("metaForm_title_inner", resourceCulture);
            }
        }
        internal static string metaForm_updatecurdocfamily {
            get {
                return ResourceManager.GetString("metaForm_updatecurdocfamily", resourceCulture);
            }
        }
        internal static string metaForm_versionnotcompatible {
            get {
                return ResourceManager.GetString("metaForm_versionnotcompatible", resourceCulture);
            }
        }
        internal static string metaForm_yesornoreplace {
            get {
                return ResourceManager.GetString("metaForm_yesornoreplace", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
