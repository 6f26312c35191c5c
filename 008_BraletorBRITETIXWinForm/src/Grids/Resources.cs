/*
 * Gives typed, read-only access to localized strings: captions and hints for first, last, next and
 * prior actions, plus confirm-dialog and file-name messages. A single ResourceManager is created
 * lazily and shared. Each property looks up its key through that manager using the optional
 * Culture override.
 */
using System.Text;
using System.Windows.Forms;

namespace Braletor.BRITETIX.WinForm.Grids
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        /// <summary>
        /// Cached manager, created on first use of ResourceManager and reused afterwards.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// While null, GetString falls back to the thread's current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// The class is used only through its static members.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Lazy creation without a lock. Two threads racing here may each build a manager,
                // and the last assignment wins; both read the same resources.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // This base name, not the class's namespace, decides which embedded resource
                    // set is read. If no such resource is found, GetString throws
                    // MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Braletor.BRITETIX.WinForm.Grids.Actions.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Each string property returns null when its key is absent from the resource set.
        /// </summary>
        internal static string FirstAction_Caption
        {
            get
            {
                return ResourceManager.GetString("FirstAction_Caption", resourceCulture);
            }
        }

        internal static string FirstAction_Hint
        {
            get
            {
                return ResourceManager.GetString("FirstAction_Hint", resourceCulture);
            }
        }

        internal static string LastAction_Caption
        {
            get
            {
                return ResourceManager.GetString("LastAction_Caption", resourceCulture);
            }
        }

        internal static string LastAction_Hint
        {
            get
            {
                return ResourceManager.GetString("LastAction_Hint", resourceCulture);
            }
        }

        internal static string NextAction_Caption
        {
            get
            {
                return ResourceManager.GetString("NextAction_Caption", resourceCulture);
            }
        }

        internal static string NextAction_Hint
        {
            get
            {
                return ResourceManager.GetString("NextAction_Hint", resourceCulture);
            }
        }

        internal static string PriorAction_Caption
        {
            get
            {
                return ResourceManager.GetString("PriorAction_Caption", resourceCulture);
            }
        }

        internal static string PriorAction_Hint
        {
            get
            {
                return ResourceManager.GetString("PriorAction_Hint", resourceCulture);
            }
        }

        /// <summary>
        /// These keys are messages for the confirm dialog and for validating file names and var
        /// codes.
        /// </summary>
        internal static string SConfirmDlgCaption
        {
            get
            {
                return ResourceManager.GetString("SConfirmDlgCaption", resourceCulture);
            }
        }

        internal static string SFileNameIsEmpty
        {
            get
            {
                return ResourceManager.GetString("SFileNameIsEmpty", resourceCulture);
            }
        }

        internal static string SInvalidFileName
        {
            get
            {
                return ResourceManager.GetString("SInvalidFileName", resourceCulture);
            }
        }

        internal static string SInvalidVarCode
        {
            get
            {
                return ResourceManager.GetString("SInvalidVarCode", resourceCulture);
            }
        }
    }
}
