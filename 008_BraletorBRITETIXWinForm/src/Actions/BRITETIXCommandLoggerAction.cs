using System.ComponentModel;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// Command logger action
    /// </summary>
    public class BRITETIXCommandLoggerAction : BRITETIXAction
    {
        /// <summary>
        /// Gets or sets the command logger
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public GSPDBCommandLog CommandLogger { get; set; }
    }
}
