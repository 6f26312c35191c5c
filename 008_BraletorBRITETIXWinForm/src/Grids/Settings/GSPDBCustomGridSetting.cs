/*
 * Holds the options, layout, colours and descriptive text shared by grid settings, and leaves
 * format-specific work to subclasses through empty virtual hooks. Activation, which rebuild
 * repeats, chooses file or XML loading by PersistentStyle and then calls LoadGridSetting.
 * Deactivation moves the setting into the design state, which calls ClearCompileInfo; leaving that
 * state calls Compile. The binary stream form writes and reads the base fields in one fixed order
 * with no markers, and subclasses add their own fields after them.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Braletor.BRITETIX.Core;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// Base of the grid settings: the grid options, fixed parts, margins, line colours and the
    /// description, kept as a file (psFromFile, the path in PersistentValue) or as XML text
    /// (psFromDFM). Activation loads them; leaving the design state compiles them against the
    /// bound data and entering it again clears the compiled information.
    /// </summary>
    [ToolboxItem(false), DesignTimeVisible(false)]
    public class GSPDBCustomGridSetting : BRITETIXComponent, IPersistentable
    {
        /// <summary>
        /// The newest layout the readers know; written as the Version attribute.
        /// </summary>
        public const string CurrentVersion = "2.2.3";

        /// <summary>
        /// Starts false. Because the setter ignores unchanged values, setting false first does not
        /// compile; only a change does.
        /// </summary>
        private bool _designState;

        public GSPDBCustomGridSetting()
        {
            // A new setting carries the newest layout number until a load replaces it.
            Version = CurrentVersion;
            InvalidValueLabel = string.Empty;
            ExtPropDefs = new BRITETIXExtPropDefs();
        }

        #region Options
        /// <summary>
        /// These 24 flags are streamed in this order, and SaveToStream and LoadFromStream must keep
        /// the same sequence.
        /// </summary>
        public bool ShowAsTree { get; set; }
        public bool Editing { get; set; }
        public bool VertLine { get; set; }
        public bool HorzLine { get; set; }
        public bool RowSizing { get; set; }
        public bool ColSizing { get; set; }
        public bool ColMoving { get; set; }
        public bool AlwaysShowEditor { get; set; }
        public bool RangeSelect { get; set; }
        public bool AllowSelectRow { get; set; }
        public bool AllowSelectCol { get; set; }
        public bool AllowSelectAll { get; set; }
        public bool MultiSelection { get; set; }
        public bool AutoThemeAdapt { get; set; }
        public bool ReturnKeyAsTab { get; set; }
        public bool ShowFixedRow { get; set; }
        public bool CellFilling { get; set; }
        public bool CellFillEditField { get; set; }
        public bool FixedCellEvent { get; set; }
        public bool HideEditOnExit { get; set; }
        public bool Allow3DStyle { get; set; }
        public bool BorderStyle { get; set; }
        public bool UseBlendColor { get; set; }
        public bool AllowCopyPaste { get; set; }
        #endregion

        #region Layout
        /// <summary>
        /// Nine integers streamed in this order after the flags, followed by the three colours.
        /// </summary>
        public int FixedCols { get; set; }
        public int FixedRows { get; set; }
        public int FixedEditCols { get; set; }
        public int FixedEditRows { get; set; }
        public int LeftMargin { get; set; }
        public int RightMargin { get; set; }
        public int TopMargin { get; set; }
        public int BottomMargin { get; set; }
        public int GridLineWidth { get; set; }
        public Color GridLineColor { get; set; }
        public Color GridColor { get; set; }
        public Color BoundLineColor { get; set; }
        #endregion

        #region Description
        public string InvalidValueLabel { get; set; }
        public string Description { get; set; }
        public string Identity { get; set; }
        public string Remark { get; set; }
        public string Version { get; set; }
        public BRITETIXExtPropDefs ExtPropDefs { get; set; }
        #endregion

        /// <summary>
        /// Decides how OnActive reads PersistentValue. Any value other than psFromFile is treated
        /// as XML text.
        /// </summary>
        public PersistentStyle PersistentStyle { get; set; }

        public string PersistentValue { get; set; }

        /// <summary>
        /// True while the settings are edited rather than bound to data. Leaving the design state
        /// compiles the settings; entering it clears what was compiled.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DesignState
        {
            get { return _designState; }
            set
            {
                // Repeating the same value returns early, so settings are not compiled twice and
                // compiled information is not cleared without a real state change.
                if (_designState == value)
                    return;
                _designState = value;
                // Entering the design state discards compiled information; leaving it rebuilds
                // that information from the current settings.
                if (value)
                    ClearCompileInfo();
                else
                    Compile();
            }
        }

        /// <summary>
        /// A rule's expressions changed value: the owner grid repaints.
        /// </summary>
        public void RefreshRule(GSPDBGridRule rule)
        {
            // Does nothing when the owner is not a WinForms control, including when it is null.
            // Refresh repaints at once instead of only queueing a paint.
            System.Windows.Forms.Control grid = Owner as System.Windows.Forms.Control;
            if (grid != null)
                grid.Refresh();
        }

        /// <summary>
        /// Loads the settings from the file or XML text that PersistentValue holds; an empty value
        /// keeps the settings as they are.
        /// </summary>
        protected override void OnActive()
        {
            // With an empty value nothing is read, but LoadGridSetting still runs below.
            if (!string.IsNullOrEmpty(PersistentValue))
            {
                if (PersistentStyle == PersistentStyle.psFromFile)
                    DoLoadFromFile(PersistentValue);
                else
                {
                    // The XML text is parsed into a document first, so subclasses share one
                    // loading hook for both styles.
                    IXMLDocument doc = XMLUtils.Create(false);
                    doc.XML = PersistentValue;
                    DoLoadFromXML(doc);
                }
            }
            // Runs after any load, so a subclass sees the loaded layout, or the current one when
            // nothing was loaded.
            LoadGridSetting();
        }

        protected override void OnDeactive()
        {
            // Clears compiled information unless the setting is already in the design state, in
            // which case nothing happens.
            DesignState = true;
        }

        protected override void OnRebuild()
        {
            // A rebuild reloads from PersistentValue exactly as activation does.
            OnActive();
        }

        #region Overridables
        /// <summary>
        /// The base class reads nothing; a subclass supplies the file format.
        /// </summary>
        protected virtual void DoLoadFromFile(string fileName)
        {
        }

        protected virtual void DoLoadFromXML(IXMLDocument xmlDoc)
        {
        }

        protected virtual void DoSaveToXML(IXMLDocument xmlDoc)
        {
        }

        /// <summary>
        /// The base class offers no default extension or filter; subclasses that support saving
        /// return their own.
        /// </summary>
        protected virtual string GetSaveDialogDefaultExt()
        {
            return string.Empty;
        }

        protected virtual string GetSaveDialogFilter()
        {
            return string.Empty;
        }

        /// <summary>
        /// Called after loading; a subclass takes the loaded layout as its original one.
        /// </summary>
        protected virtual void LoadGridSetting()
        {
        }

        /// <summary>
        /// Called only from the DesignState setter when leaving the design state. The base class
        /// compiles nothing.
        /// </summary>
        protected virtual void Compile()
        {
        }

        /// <summary>
        /// Called from the DesignState setter when entering the design state, so it must also cope
        /// with settings that were never compiled.
        /// </summary>
        protected virtual void ClearCompileInfo()
        {
        }

        public virtual void ClearData()
        {
        }

        /// <summary>
        /// The file holds only what DoSaveToXML writes, so with the base hook it is a document with
        /// no settings.
        /// </summary>
        public virtual void SaveToFile(string fileName)
        {
            IXMLDocument doc = XMLUtils.Create(true, true);
            DoSaveToXML(doc);
            doc.SaveToFile(fileName);
        }

        /// <summary>
        /// Writes the base settings; subclasses write their own after these, in the order
        /// LoadFromStream reads them.
        /// </summary>
        public virtual void SaveToStream(Stream stream)
        {
            // Writes 24 flags, 9 integers, 3 colours and 5 strings, with no count or marker
            // between them. Version comes last, so it cannot steer how the fields before it are
            // read.
            foreach (bool option in new bool[] { ShowAsTree, Editing, VertLine, HorzLine, RowSizing, ColSizing,
                ColMoving, AlwaysShowEditor, RangeSelect, AllowSelectRow, AllowSelectCol, AllowSelectAll,
                MultiSelection, AutoThemeAdapt, ReturnKeyAsTab, ShowFixedRow, CellFilling, CellFillEditField,
                FixedCellEvent, HideEditOnExit, Allow3DStyle, BorderStyle, UseBlendColor, AllowCopyPaste })
                StreamHelper.WriteBoolToStream(stream, option);
            foreach (int value in new int[] { FixedCols, FixedRows, FixedEditCols, FixedEditRows, LeftMargin,
                RightMargin, TopMargin, BottomMargin, GridLineWidth })
                StreamHelper.WriteIntToStream(stream, value);
            StreamHelper.WriteOleColorToStream(stream, GridLineColor);
            StreamHelper.WriteOleColorToStream(stream, GridColor);
            StreamHelper.WriteOleColorToStream(stream, BoundLineColor);
            foreach (string text in new string[] { InvalidValueLabel, Description, Identity, Remark, Version })
                StreamHelper.WriteStrToStream(stream, text);
        }

        /// <summary>
        /// Reads the same 41 values in the same order as SaveToStream. PersistentStyle,
        /// PersistentValue and ExtPropDefs are not part of the stream and keep their current
        /// values.
        /// </summary>
        public virtual void LoadFromStream(Stream stream)
        {
            ShowAsTree = StreamHelper.ReadBoolFromStream(stream);
            Editing = StreamHelper.ReadBoolFromStream(stream);
            VertLine = StreamHelper.ReadBoolFromStream(stream);
            HorzLine = StreamHelper.ReadBoolFromStream(stream);
            RowSizing = StreamHelper.ReadBoolFromStream(stream);
            ColSizing = StreamHelper.ReadBoolFromStream(stream);
            ColMoving = StreamHelper.ReadBoolFromStream(stream);
            AlwaysShowEditor = StreamHelper.ReadBoolFromStream(stream);
            RangeSelect = StreamHelper.ReadBoolFromStream(stream);
            AllowSelectRow = StreamHelper.ReadBoolFromStream(stream);
            AllowSelectCol = StreamHelper.ReadBoolFromStream(stream);
            AllowSelectAll = StreamHelper.ReadBoolFromStream(stream);
            MultiSelection = StreamHelper.ReadBoolFromStream(stream);
            AutoThemeAdapt = StreamHelper.ReadBoolFromStream(stream);
            ReturnKeyAsTab = StreamHelper.ReadBoolFromStream(stream);
            ShowFixedRow = StreamHelper.ReadBoolFromStream(stream);
            CellFilling = StreamHelper.ReadBoolFromStream(stream);
            CellFillEditField = StreamHelper.ReadBoolFromStream(stream);
            FixedCellEvent = StreamHelper.ReadBoolFromStream(stream);
            HideEditOnExit = StreamHelper.ReadBoolFromStream(stream);
            Allow3DStyle = StreamHelper.ReadBoolFromStream(stream);
            BorderStyle = StreamHelper.ReadBoolFromStream(stream);
            UseBlendColor = StreamHelper.ReadBoolFromStream(stream);
            AllowCopyPaste = StreamHelper.ReadBoolFromStream(stream);
            FixedCols = StreamHelper.ReadIntFromStream(stream);
            FixedRows = StreamHelper.ReadIntFromStream(stream);
            FixedEditCols = StreamHelper.ReadIntFromStream(stream);
            FixedEditRows = StreamHelper.ReadIntFromStream(stream);
            LeftMargin = StreamHelper.ReadIntFromStream(stream);
            RightMargin = StreamHelper.ReadIntFromStream(stream);
            TopMargin = StreamHelper.ReadIntFromStream(stream);
            BottomMargin = StreamHelper.ReadIntFromStream(stream);
            GridLineWidth = StreamHelper.ReadIntFromStream(stream);
            // The three colours follow the nine integers: line colour, grid colour, then bound
            // line colour, as SaveToStream writes them.
            GridLineColor = StreamHelper.ReadOleColorFromStream(stream);
            GridColor = StreamHelper.ReadOleColorFromStream(stream);
            BoundLineColor = StreamHelper.ReadOleColorFromStream(stream);
            InvalidValueLabel = StreamHelper.ReadStrFromStream(stream);
            Description = StreamHelper.ReadStrFromStream(stream);
            Identity = StreamHelper.ReadStrFromStream(stream);
            Remark = StreamHelper.ReadStrFromStream(stream);
            // Version is overwritten by whatever was saved, so a loaded setting reports the layout
            // it was stored with rather than CurrentVersion.
            Version = StreamHelper.ReadStrFromStream(stream);
        }
        #endregion
    }
}
