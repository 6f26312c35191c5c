/*
 * Edits, inside Revit, a configuration kept in BRITETIX tables that ties model families and their
 * parameter expressions to element types, which are grouped by Specialty. Selection flows from
 * left to right. Choosing a specialty fills the element-type grid; ElementTypeChanged then sets
 * CurrentElementTyp and rebuilds the family grid through BindData; each change of family row
 * rebuilds the property grid through BindDataProp, whose rows map to records through
 * propRecordDic. Cell edits, menu commands and keys write straight into ModelElementType,
 * ModelProp and ModelQty records and set isModifed, and only m_storage.Save, run from the save
 * button or FormClosing, puts them on disk. A second family storage, opened lazily by
 * initFamilyBRITETIX, supplies the family drop-down and the parameter lists for the expression
 * editors. Hidden ComboBox and Button controls are laid over a cell while it is edited and hidden
 * again on scroll, resize or selection change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CALMELIOExporterUtil
{
	public partial class MetaConfigForm : Form
	{
        /// <summary>
        /// Main configuration storage passed in by the caller. Database 0 of it supplies every
        /// table below, and its Save writes all the edits this form makes to those tables.
        /// </summary>
        BRITETIXStorage m_storage;
        /// <summary>
        /// Family storage. It is null until initFamilyBRITETIX opens
        /// britetixFile_RevitFamilyAndProp, and import_Click sets it back to null so that the
        /// replaced file is opened again.
        /// </summary>
        BRITETIXStorage m_familyStorage;
        Braletor.BRITETIX.Core.IGSPDatabase iBritetixDatabase;
        Braletor.BRITETIX.Core.IGSPDatabase iBritetixDatabase_Family;
        /// <summary>
        /// Table handles looked up by name in the constructor. ElementType, ElementTypeProp and
        /// ElementTypeQty are only read here. ModelElementType holds one record per family row and
        /// is edited, along with ModelProp and ModelQty.
        /// </summary>
        Braletor.BRITETIX.Core.IGSPTable iBritetixTableElementType, iBritetixModelElementType, iBritetixElementTypeProp, iBritetixElementTypeQty;
        /// <summary>
        /// Tables from the family storage. They stay null until initFamilyBRITETIX runs, so callers
        /// such as btn_Temp_Click and btn_Expression_Click call it first.
        /// </summary>
        Braletor.BRITETIX.Core.IGSPTable iBritetixTool_RevitFamily, iBritetixTool_RevitFamilyProp;
        /// <summary>
        /// ModelProp and ModelQty hold one expression and one remark for a pair made of a property
        /// or quantity record and a ModelElementType record. Rows are found by filtering on both
        /// IDs.
        /// </summary>
        Braletor.BRITETIX.Core.IGSPTable iBritetixModelProp, iBritetixModelQty;

        /// <summary>
        /// Item type for cmb_Temp. The ComboBox shows ToString, so Text is both what the user sees
        /// and what cmb_Temp_Leave and LoadFamily_change compare when they look for an existing
        /// entry.
        /// </summary>
        public class ComboBoxItem
        {
            // ComboBox显示值  
            private string _text;

            public string Text
            {
                get
                {
                    return _text;
                }
                set
                {
                    _text = value;
                }
            }
            // 项的唯一标识  
            private object _value;

            public object Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    _value = value;
                }
            }

            // 重写基类的方法，ListControl获取该值显示  
            public override string ToString()
            {
                return _text;
            }
        }

        /// <summary>
        /// Specialty values are written into the SpecialtyID filter as integers. The member names
        /// fill specialtyComboBox1 and are read back by Enum.Parse, so renaming a member changes
        /// the shown text and the parse together. The values are not contiguous: 20 and 100 follow
        /// 11.
        /// </summary>
        private enum Specialty : int
        {
            土建 = 1,
            钢筋 = 2,
            粗装修 = 3,
            幕墙 = 4,
            钢结构 = 5,
            给排水 = 6,
            采暖燃气 = 7,
            电气 = 8,
            消防 = 9,
            通风空调 = 10,
            智控弱电 = 11,
            场地 = 20,
            未分类 = 100,
        }

        // 当前所选专业
        private Specialty? CurrentSpecialty;
        private int currentRowIndex = -1;   //ElementFamilyList的当前RowIndex
        
        // 当前构件类型id
        private int? CurrentElementTyp;
        /// <summary>
        /// Drop-down editor laid over column 1 of the family grid while that cell is edited.
        /// BindCombox replaces this instance with a new one each time it rebuilds the list, so
        /// handlers reach it through the field and do not keep a reference of their own.
        /// </summary>
        ComboBox cmb_Temp = new ComboBox();
        /// <summary>
        /// The "..." button placed to the right of cmb_Temp. It loads a family from a file through
        /// btn_Temp_Click and is hidden on tab 2.
        /// </summary>
        Button btn_Temp = new Button();
        /// <summary>
        /// The "..." button shown at the right end of a _PropValue cell in the property grid. It
        /// opens ExpressionEdit for that cell.
        /// </summary>
        Button btn_Expression = new Button();
        /// <summary>
        /// The "..." button shown at the right end of a Condition cell (column 2) in the family
        /// grid. It opens the condition editor.
        /// </summary>
        Button btn_Expression_Family = new Button();
        /// <summary>
        /// Element type that was current when family rows were copied, or -1 if none was. Paste
        /// compares it with CurrentElementTyp to decide what is carried over.
        /// </summary>
        int iElementTypeId = -1;
        /// <summary>
        /// ModelElementType IDs of the rows last copied from the family grid. While the list is
        /// empty, the fourth context-menu item is disabled and paste does nothing.
        /// </summary>
        List<int> elementFamilyID = new List<int>();
        /// <summary>
        /// Family name of each copied row, keyed by its ID. It is used when pasting into a
        /// different element type.
        /// </summary>
        Dictionary<int, string> elementFamilyID_Caption = new Dictionary<int, string>();
        List<Braletor.BRITETIX.Core.IGSPRecord> recordList = new List<Braletor.BRITETIX.Core.IGSPRecord>();
        /// <summary>
        /// Links each row of the property grid to its ElementTypeProp or ElementTypeQty record.
        /// BindDataProp clears and refills it together with the rows, so a row object from before
        /// the last rebuild finds nothing.
        /// </summary>
        Dictionary<DataGridViewRow, Braletor.BRITETIX.Core.IGSPRecord> propRecordDic = new Dictionary<DataGridViewRow, Braletor.BRITETIX.Core.IGSPRecord>();
        Autodesk.Revit.DB.Document m_doc;
        /// <summary>
        /// Expression editor, created on first use and then reused. Each use calls Init with the
        /// lists for the current cell before ShowDialog.
        /// </summary>
        ExpressionEdit mcf;
        /// <summary>
        /// When true, tab 0 of the family grid is read-only and several editing commands return
        /// early. The constructor sets it to false.
        /// </summary>
        bool isCustom = false;
        /// <summary>
        /// Set by the edits and commands that change records, and cleared after a save. It drives
        /// the save prompt in FormClosing and blocks export while it is set.
        /// </summary>
        bool isModifed = false;
        /// <summary>
        /// Static, so it outlives the form, and public, so code outside the form can read it. It is
        /// set after a save, an import, or a close with changes.
        /// </summary>
        public static bool isNeedReLoad = false;
        /// <summary>
        /// True while the second property tab is selected; tabControlProp_SelectedIndexChanged sets
        /// it.
        /// </summary>
        bool m_isGCL = false;
        /// <summary>
        /// Mirror the two toolbar checkboxes. BindCombox includes the family file's families only
        /// when bSysFamilyChecked is set, and the current-document families only when
        /// bCustomFamilyChecked is set.
        /// </summary>
        bool bSysFamilyChecked = true;
        bool bCustomFamilyChecked = true;
        /// <summary>
        /// Family names gathered from the active view by toolStripButton2_Click, with the
        /// system-family prefix where it applies. BindCombox merges them into the drop-down.
        /// </summary>
        List<string> curDoc_familyList = new List<string>();
        /// <summary>
        /// Cached drop-down names built by BindCombox. Null or empty means the list is rebuilt,
        /// which is why checkbox clicks, family-file reloads and view scans clear it.
        /// </summary>
        List<string> familyList = null;
        /// <summary>
        /// When false, BindCombox returns at once and the current drop-down is kept.
        /// </summary>
        bool m_UpdateFamilyCombox = true;
        /// <summary>
        /// View of the ModelElementType records shown in the family grid; row i is record i. Move
        /// and Insert act on this view, so the grid and the records keep the same order.
        /// </summary>
        Braletor.BRITETIX.Core.IGSPView elementFamilyList;
        private ToolStripControlHost hostSysFamilyCheckbox, hostCustomCheckbox;

        /// <summary>
        /// Names of the two BRITETIX files, chosen by language in the constructor. Export merges
        /// both files, and import replaces the family file.
        /// </summary>
        private string britetixFile_BIM5DCfg = "";
        private string britetixFile_RevitFamilyAndProp = "";
        private bool bIsChinese = true;

        /// <summary>
        /// Reads the tables from the given storage, builds the controls and wires up the floating
        /// editors. commandData supplies the Revit document that family loading and view scans use.
        /// message is set to an empty string.
        /// </summary>
        public MetaConfigForm(BRITETIXStorage storage, Autodesk.Revit.UI.ExternalCommandData commandData, out string message, Autodesk.Revit.DB.ElementSet data, bool bChinese)
        {
            bIsChinese = bChinese;
            // The language picks which BRITETIX files are used, the plain ones or the _EN ones. Export
            // and the family storage both follow this choice.
            if(bChinese)
            {
                britetixFile_BIM5DCfg = "Revit2BIM5DCfg.BRITETIX"; 
                britetixFile_RevitFamilyAndProp = "RevitFamilyAndProp.BRITETIX";
            }
            else
            {
                britetixFile_BIM5DCfg = "Revit2BIM5DCfg_EN.BRITETIX";
                britetixFile_RevitFamilyAndProp = "RevitFamilyAndProp_EN.BRITETIX";
            }
            isCustom = false;

            m_storage = storage;

            try
            {
                // Any exception in these lookups is shown by the catch below. The form still
                // opens, and any table not yet assigned stays null.
                iBritetixDatabase = m_storage.BRITETIXModel.GetDatabases(0);
                iBritetixTableElementType = iBritetixDatabase.TableByName("ElementType");
                iBritetixModelElementType = iBritetixDatabase.TableByName("ModelElementType");
                iBritetixElementTypeProp = iBritetixDatabase.TableByName("ElementTypeProp");
                iBritetixElementTypeQty = iBritetixDatabase.TableByName("ElementTypeQty");
                iBritetixModelProp = iBritetixDatabase.TableByName("ModelProp");
                iBritetixModelQty = iBritetixDatabase.TableByName("ModelQty");

                // The Function table is handed to ExpressionEdit through a static field, so all
                // ExpressionEdit instances share it.
                ExpressionEdit.iBritetixHSB = iBritetixDatabase.TableByName("Function");

                // CurrentSpecialty has no value yet, so this call returns null before it touches
                // dataGridViewElementType, which InitializeComponent has not created yet. The grid
                // is actually filled when MetaConfigForm_Load selects the first specialty.
                LoadElementItemGroupListFromBRITETIX();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString(), Properties.Resources.metaForm_error);
            }
            message = "";
            // This is the document that LoadFamily, LoadFamily_CurDoc and toolStripButton2_Click
            // read; LoadFamily also changes it inside a transaction that is rolled back.
            m_doc = commandData.Application.ActiveUIDocument.Document;

            InitializeComponent();
            // isCustom was set to false above, so the title is metaForm_title_inner.
            if (isCustom)
            {
                this.Text = Properties.Resources.metaForm_title_custom;
            }
            else
            {
                this.Text = Properties.Resources.metaForm_title_inner;
            }

            // The collapsible grid calls this handler back for each bound item so the row's cells
            // can be filled.
            dataGridViewElementType.OnBindDataDetail += cdgvElementItemInfo_OnBindDataDetail;

            cmb_Temp.Visible = false;
            cmb_Temp.SelectedIndexChanged += new EventHandler(cmb_Temp_SelectedIndexChanged);
            cmb_Temp.Leave += new EventHandler(cmb_Temp_Leave);
            // The floating editors are children of the grids they cover, so cell rectangles from
            // GetCellDisplayRectangle can be used as their positions without conversion.
            dataGridViewFamily.Controls.Add(cmb_Temp);
            btn_Temp.Visible = false;
            btn_Temp.Click += new EventHandler(btn_Temp_Click);
            dataGridViewFamily.Controls.Add(btn_Temp);
            btn_Expression.Visible = false;
            btn_Expression.Click += new EventHandler(btn_Expression_Click);
            dataElementProp.Controls.Add(btn_Expression);
            btn_Expression_Family.Visible = false;
            btn_Expression_Family.Click += new EventHandler(btn_Expression_Click_Family);
            dataGridViewFamily.Controls.Add(btn_Expression_Family);

            WindowState = FormWindowState.Maximized;
            m_UpdateFamilyCombox = true;
            // Row 0 of tableLayoutPanel_Prop holds the MoveUP/MoveDown toolstrip. An absolute
            // height of 1 pixel leaves it in the layout but almost out of sight.
            tableLayoutPanel_Prop.RowStyles[0].SizeType = SizeType.Absolute;
            tableLayoutPanel_Prop.RowStyles[0].Height = 1;

            // Adds the two checkboxes and the current-document button to toolStrip_Family.
            initCheckbox();
        }

        /// <summary>
        /// Sets the UI culture of the calling thread only. Resources loaded after the call use that
        /// language; controls built earlier keep their text.
        /// </summary>
        public void SetLang(string lang)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
        }

        /// <summary>
        /// Doubles each single quote so that a value can sit inside a quoted filter literal such as
        /// Caption = '...'. For example, a'b becomes a''b. Null is returned unchanged.
        /// </summary>
        static string EscapeFilterText(string value)
        {
            if (null == value)
                return value;
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Stores the new checkbox state and empties the drop-down cache, so BindCombox rebuilds it
        /// from the new choice of sources. Ending both edits and hiding cmb_Temp and btn_Temp
        /// closes any open drop-down, so the next edit shows the rebuilt list.
        /// </summary>
        void btn_SysFamilyCheckbox_Click(object sender, EventArgs e)
        {
            bSysFamilyChecked = ((CheckBox)hostSysFamilyCheckbox.Control).Checked;
            if (null != familyList)
                familyList.Clear();
            m_UpdateFamilyCombox = true;
            dataGridViewFamily.EndEdit();
            dataElementProp.EndEdit();
            cmb_Temp.Visible = false;
            btn_Temp.Visible = false;
        }

        /// <summary>
        /// Same steps as the system-family checkbox, applied to the current-document families.
        /// </summary>
        void btn_CustomFamilyCheckbox_Click(object sender, EventArgs e)
        {
            bCustomFamilyChecked = ((CheckBox)hostCustomCheckbox.Control).Checked;
            if (null != familyList)
                familyList.Clear();
            m_UpdateFamilyCombox = true;
            dataGridViewFamily.EndEdit();
            dataElementProp.EndEdit();
            cmb_Temp.Visible = false;
            btn_Temp.Visible = false;
        }

        /// <summary>
        /// Each control is created once, guarded by a null check. Items go onto toolStrip_Family in
        /// this order: system-family checkbox, current-document button, current-document checkbox.
        /// Both checkboxes start checked, which matches the initial values of the two flags.
        /// </summary>
        void initCheckbox()
        {
            if (null == hostSysFamilyCheckbox)
            {
                hostSysFamilyCheckbox = new ToolStripControlHost(new CheckBox());
                ((CheckBox)hostSysFamilyCheckbox.Control).Checked = true;
                ((CheckBox)hostSysFamilyCheckbox.Control).Click += btn_SysFamilyCheckbox_Click;
                toolStrip_Family.Items.Add(hostSysFamilyCheckbox);
            }
            if (null == hostCustomCheckbox)
            {
                // The button sits before the second checkbox and runs toolStripButton2_Click,
                // which rescans the active view for family names.
                ToolStripControlHost btn = new ToolStripControlHost(new Button());
                btn.Font = new System.Drawing.Font("宋体", 9);
                btn.Text = Properties.Resources.metaForm_curdocfamily;
                btn.ToolTipText = Properties.Resources.metaForm_updatecurdocfamily;
                toolStrip_Family.Items.Add(btn);
                ((Button)btn.Control).Click += toolStripButton2_Click;
                hostCustomCheckbox = new ToolStripControlHost(new CheckBox());
                ((CheckBox)hostCustomCheckbox.Control).Checked = true;
                ((CheckBox)hostCustomCheckbox.Control).Click += btn_CustomFamilyCheckbox_Click;
                toolStrip_Family.Items.Add(hostCustomCheckbox);
            }
        }

        /// <summary>
        /// Opens the family storage once. Later calls return at the null check until import_Click
        /// clears m_familyStorage. Errors are shown in a message box, not thrown.
        /// </summary>
        void initFamilyBRITETIX()
        {
            if (null != m_familyStorage)
                return;

            try
            {
                // The cached names came from the old family file, so they are dropped and
                // BindCombox reads the new file.
                if (null != familyList)
                    familyList.Clear();
                m_familyStorage = new BRITETIXStorage(britetixFile_RevitFamilyAndProp);
                m_familyStorage.Open();
                iBritetixDatabase_Family = m_familyStorage.BRITETIXModel.GetDatabases(0);
                iBritetixTool_RevitFamily = iBritetixDatabase_Family.TableByName("Tool_RevitFamily");
                iBritetixTool_RevitFamilyProp = iBritetixDatabase_Family.TableByName("Tool_RevitFamilyProp");
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString(), Properties.Resources.metaForm_error);
            }

        }

		/// <summary>
		/// Fills grid row rowIndex from the ElementItem bound to it. Only a row flagged isMainItem
		/// gets the group name; the other rows get an empty group cell. Cells are addressed by
		/// column Index, so reordering columns in the designer does not break this.
		/// </summary>
		private void cdgvElementItemInfo_OnBindDataDetail(object item, int rowIndex, bool isMainItem)
		{
			DataGridViewRow newRow = dataGridViewElementType.Rows[rowIndex];

			ElementItem elementItem = item as ElementItem;
			if (isMainItem)
			{
				newRow.Cells[分组.Index].Value = elementItem.Group.Name;
			}
			else
			{
				newRow.Cells[分组.Index].Value = "";
			}

			newRow.Cells[名称.Index].Value = elementItem.Name;

			newRow.Cells[名称.Index].Value = elementItem.Name;
			newRow.Cells[编码.Index].Value = elementItem.Code;

			// The element type ID goes into its own column, which searchElement also matches
			// against.
			newRow.Cells[ElementTypeID.Index].Value = elementItem.TypeId;
		}

        /// <summary>
        /// Finds the first element in the active view whose family name equals familyName and lists
        /// its parameters. Instance parameters go into familyProperty, type parameters into
        /// elementProperty, and each name's type code into dicPropType. Returns false when no
        /// element matches. Only built-in parameters are kept, and spaces in names become
        /// underscores.
        /// </summary>
        bool LoadFamily_CurDoc(string familyName, ref List<string> familyProperty, ref List<string> elementProperty, ref Dictionary <string, int> dicPropType)
        {
            // Only elements in the active view are searched; toolStripButton2_Click uses the same
            // collector to build the names in the list.
            Autodesk.Revit.DB.FilteredElementCollector collector = new Autodesk.Revit.DB.FilteredElementCollector(m_doc, m_doc.ActiveView.Id);
            IList<Autodesk.Revit.DB.Element> elements = collector.ToElements();
            Autodesk.Revit.DB.Element element = null;
            Autodesk.Revit.DB.ElementType elementType = null;
            string sysFamilyHead = Properties.Resources.metaForm_systemfamily;
            string rvtFamilyName;
            foreach (Autodesk.Revit.DB.Element elm in elements)
            {
                elementType = elm.Document.GetElement(elm.GetTypeId()) as Autodesk.Revit.DB.ElementType;
                if (null != elementType)
                {
                    rvtFamilyName = elementType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME).AsString();
                    // These are exact-type checks. The listed system categories get the
                    // metaForm_systemfamily prefix so their names match the ones
                    // toolStripButton2_Click puts in the list, and the two type lists must stay
                    // the same for a match. A subclass that is not listed, such as ExtrusionRoof,
                    // does not equal RoofBase and gets no prefix.
                    if (elm.GetType() == typeof(Autodesk.Revit.DB.Plumbing.Pipe) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Plumbing.FlexPipe) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Floor) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.FootPrintRoof) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.SlabEdge) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Wall) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Architecture.BuildingPad) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.AssemblyInstance) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Mechanical.Duct) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.RoofBase) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.ContFooting) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Mechanical.FlexDuct) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Electrical.CableTray) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Electrical.Wire) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Electrical.Conduit) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Architecture.Railing) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Architecture.Stairs) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.WallSweep) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Group))
                    {
                        rvtFamilyName = sysFamilyHead + rvtFamilyName;
                    }

                    if (rvtFamilyName == familyName)
                    {
                        element = elm;
                        // The loop stops on the first match, so elementType still holds that
                        // element's type for the second loop below.
                        break;
                    }
                }
            }
            if (null == element)
            {
                return false;
            }
            Autodesk.Revit.DB.ParameterSet parameters = element.Parameters;
            foreach (Autodesk.Revit.DB.Parameter parameter in parameters)
            {
                Autodesk.Revit.DB.InternalDefinition defin = parameter.Definition as Autodesk.Revit.DB.InternalDefinition;
                Autodesk.Revit.DB.BuiltInParameter builtInParameter = defin.BuiltInParameter;
                string strBuildtinPara = builtInParameter.ToString();
                string strPara = Autodesk.Revit.DB.LabelUtils.GetLabelFor(builtInParameter);
                // Parameters that are not built in report INVALID and are skipped, so shared and
                // project parameters are not listed.
                if (strBuildtinPara == "INVALID")
                {
                    continue;
                }
                // Type codes are String 0, Integer and ElementId 1, Double 2, Bool 3, Enum 4, and
                // anything else 5. These are the ValueType values that LoadFamily_change stores
                // and btn_Expression_Click maps for the editor.
                int itype = 5;
                string strPropName = parameter.Definition.Name;
                // Spaces become underscores; for example, "Base Offset" is listed as Base_Offset.
                // LoadFamily_Ex does not do this.
                strPropName = strPropName.Replace(' ', '_');
                familyProperty.Add(strPropName);
                string valueType = parameter.StorageType.ToString();
                if (valueType == "String")
                {
                    itype = 0;
                }
                else if (valueType == "Integer" || valueType == "ElementId")
                {
                    itype = 1;
                }
                else if (valueType == "Double")
                {
                    itype = 2;
                }
                else if (valueType == "Enum")
                {
                    itype = 4;
                }
                else if (valueType == "Bool")
                {
                    itype = 3;
                }
                else if (valueType == "None")
                {
                    itype = 5;
                }
                // The map is keyed by name, so when an instance parameter and a type parameter
                // share a name, the later one, from the type loop, sets the code.
                dicPropType[strPropName] = itype;
            }
            // Only elementProperty is cleared here; familyProperty keeps whatever the caller
            // passed in, and LoadFamily_change passes it empty.
            elementProperty.Clear();
            if (null != elementType)
            {
                foreach (Autodesk.Revit.DB.Parameter parameter in elementType.Parameters)
                {
                    Autodesk.Revit.DB.InternalDefinition defin = parameter.Definition as Autodesk.Revit.DB.InternalDefinition;
                    Autodesk.Revit.DB.BuiltInParameter builtInParameter = defin.BuiltInParameter;
                    string strBuildtinPara = builtInParameter.ToString();
                    if (strBuildtinPara == "INVALID")
                    {
                        continue;
                    }
                    int itype = 5;
                    string strPropName = parameter.Definition.Name;
                    strPropName = strPropName.Replace(' ', '_');
                    elementProperty.Add(strPropName);
                    string valueType = parameter.StorageType.ToString();
                    if (valueType == "String")
                    {
                        itype = 0;
                    }
                    else if (valueType == "Integer" || valueType == "ElementId")
                    {
                        itype = 1;
                    }
                    else if (valueType == "Double")
                    {
                        itype = 2;
                    }
                    else if (valueType == "Enum")
                    {
                        itype = 4;
                    }
                    else if (valueType == "Bool")
                    {
                        itype = 3;
                    }
                    else if (valueType == "None")
                    {
                        itype = 5;
                    }
                    dicPropType[strPropName] = itype;
                }
            }        
            return true;
        }

        /// <summary>
        /// Reads a loaded family's parameter names. Those of its first symbol go into
        /// familyProperty, those of an instance of that symbol go into elementProperty, and the
        /// type codes go into dicPropType. Returns false only for a null family. Names keep their
        /// spaces.
        /// </summary>
        bool LoadFamily_Ex(ref string familyName, ref List<string> familyProperty, ref List<string> elementProperty, ref Dictionary<string, int> dicPropType, Autodesk.Revit.DB.Family family, bool isHardDiskLoading)
        {
            if (null == family)
            {
                return false;
            }
            familyName = family.Name;
            familyProperty.Clear();

            // Only the first symbol is read. The enumerator must yield one, because famSymbol is
            // used without a check.
            System.Collections.IEnumerator famSymbols = family.Symbols.GetEnumerator();
            famSymbols.MoveNext();
            Autodesk.Revit.DB.FamilySymbol famSymbol = famSymbols.Current as Autodesk.Revit.DB.FamilySymbol;

            Autodesk.Revit.DB.ParameterSet paraSet = famSymbol.Parameters;
            int para_size = paraSet.Size;
            foreach (Autodesk.Revit.DB.Parameter para in paraSet)
            {
                int itype = 5;
                string strPropName = para.Definition.Name;
                familyProperty.Add(strPropName);

                string valueType = para.StorageType.ToString();
                if (valueType == "String")
                {
                    itype = 0;
                }
                else if (valueType == "Integer" || valueType == "ElementId")
                {
                    itype = 1;
                }
                else if (valueType == "Double")
                {
                    itype = 2;
                }
                else if (valueType == "Enum")
                {
                    itype = 4;
                }
                else if (valueType == "Bool")
                {
                    itype = 3;
                }
                else if (valueType == "None")
                {
                    itype = 5;
                }
                dicPropType[strPropName] = itype;
            }

            elementProperty.Clear();
            //创建新实例编辑数据
            Autodesk.Revit.DB.XYZ originPoint = new Autodesk.Revit.DB.XYZ(0, 0, 0);
            // Instance parameters exist only on a placed instance, so one is created at the
            // origin. This needs an open transaction; LoadFamily supplies it and rolls it back, so
            // the instance does not stay in the document.
            foreach (Autodesk.Revit.DB.FamilySymbol symbol in family.Symbols)
            {
                Autodesk.Revit.DB.FamilyInstance instance = m_doc.Create.NewFamilyInstance(
                    originPoint, symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                foreach (Autodesk.Revit.DB.Parameter parameter in instance.Parameters)
                {
                    int itype = 5;
                    string strPropName = parameter.Definition.Name;
                    elementProperty.Add(strPropName);

                    string valueType = parameter.StorageType.ToString();
                    if (valueType == "String")
                    {
                        itype = 0;
                    }
                    else if (valueType == "Integer" || valueType == "ElementId")
                    {
                        itype = 1;
                    }
                    else if (valueType == "Double")
                    {
                        itype = 2;
                    }
                    else if (valueType == "Enum")
                    {
                        itype = 4;
                    }
                    else if (valueType == "Bool")
                    {
                        itype = 3;
                    }
                    else if (valueType == "None")
                    {
                        itype = 5;
                    }
                    dicPropType[strPropName] = itype;
                }
                // One instance, of the first symbol, is enough, so the loop ends after it.
                break; 
            }
            return true;
        }

        /// <summary>
        /// Lets the user pick a family file and reads its parameter names through LoadFamily_Ex.
        /// Returns false on cancel, on an exception, or when the file can be neither loaded nor
        /// found among placed instances. The transaction is rolled back whatever the outcome, so
        /// the document is left unchanged.
        /// </summary>
        bool LoadFamily(ref string familyName, ref List<string> familyProperty, ref List<string> elementProperty, ref Dictionary<string, int> dicPropType)
        {
            // Loading the family and placing an instance both change the document, so they run
            // inside this transaction. Nothing commits it, and the finally block rolls it back.
            Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(m_doc, "loadfamily");
            trans.Start();
            try
            {
                // Open file dialog
                string filepath = "";

                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Title = Properties.Resources.metaForm_selectfamilyfile;
                dialog.Filter = Properties.Resources.metaForm_fileType;
                dialog.FilterIndex = 0;
                dialog.RestoreDirectory = true;
                dialog.InitialDirectory = @"C:\ProgramData\Autodesk\RVT 2014\Libraries\China";      //设定默认路径。与是否是第一次显示对话框无关。

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    filepath = dialog.FileName.ToString();
                    Autodesk.Revit.DB.Family theFamily = null;
                    
                    if(!m_doc.LoadFamily(filepath, out theFamily))
                    {
                        // 已经载入的情况下，即族与族类型重复的情况下，载入失败。
                        Autodesk.Revit.DB.FilteredElementCollector elementCollector = new Autodesk.Revit.DB.FilteredElementCollector(m_doc).OfClass(typeof(Autodesk.Revit.DB.FamilyInstance));
                        // Fallback for a family that is already in the document: look for a placed
                        // instance whose family name equals the file name. A family with no placed
                        // instance cannot be found this way.
                        IList<Autodesk.Revit.DB.Element> familyInstanceList = elementCollector.ToElements();
                        string safeFamilyFileName = dialog.SafeFileName;
                        // Cuts off the extension; for example, Door_A.rfa gives Door_A. The check
                        // iLastDot > 0 leaves a name whose only dot is its first character
                        // unchanged.
                        int iLastDot = safeFamilyFileName.LastIndexOf('.');
                        if (iLastDot > 0)
                        {
                            safeFamilyFileName = safeFamilyFileName.Substring(0, iLastDot);
                        }
                        foreach (Autodesk.Revit.DB.FamilyInstance familyInstance in familyInstanceList)
                        {
                            if (familyInstance != null && familyInstance.Symbol != null &&
                                familyInstance.Symbol.Family != null &&
                                familyInstance.Symbol.Family.Name == safeFamilyFileName)
                            {
                                theFamily = familyInstance.Symbol.Family;
                                break;
                            }
                        }
                    }
   
                    if (null == theFamily)
                    {
                        Autodesk.Revit.UI.TaskDialog taskDialog = new Autodesk.Revit.UI.TaskDialog("导入族");
                        taskDialog.MainContent = "Unable to load " + filepath;
                        taskDialog.Show();
                        // Rolled back before returning, so the finally block finds the transaction
                        // already ended.
                        trans.RollBack();
                        return false;
                    }

                    bool bsuccess = LoadFamily_Ex(ref familyName, ref familyProperty, ref elementProperty, ref dicPropType, theFamily, true);

                    return bsuccess;
                }

                // The file dialog was cancelled.
                return false;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString(), Properties.Resources.metaForm_loadfamilylose);
                return false;
            }
            finally
            {
                // Runs on every exit, including a successful one, so the loaded family and the
                // instance from LoadFamily_Ex are discarded once their names have been read.
                if (trans.HasStarted() && !trans.HasEnded())
                    trans.RollBack();
            }
        }

        /// <summary>
        /// 从GSP中读取数据，更新到界面左侧
        /// </summary>
        /// <returns></returns>
        private ElementItemGroupList LoadElementItemGroupListFromBRITETIX()
		{
            // Returns null without touching the grid when the table is missing or no specialty has
            // been chosen yet.
            if (null == iBritetixTableElementType)
            {
                return null;
            }
            if (!CurrentSpecialty.HasValue)
            {
                return null;
            }

            ElementItemGroupList groupList = new ElementItemGroupList();
            // NodeType: 1 表示分组节点 2 表示构件节点
            try
            {
                String strFilter;
                // Formatted with d, the enum gives its number; for example, 钢筋 gives SpecialtyID =
                // 2.
                strFilter = string.Format("SpecialtyID = {0:d}", CurrentSpecialty.Value);
                Braletor.BRITETIX.Core.IGSPRecordList recordList = iBritetixTableElementType.CreateRecordList(strFilter);

                // Elements whose parent is not a group seen so far land in this group, which is
                // added after all the others.
                ElementItemGroup groupNoSpecial= new ElementItemGroup();
                groupNoSpecial.Name = "Default";
                foreach (Braletor.BRITETIX.Core.IGSPRecord record in recordList)
                {
                    int nodeTypeID = record.GetAsInteger("NodeType");

                    switch (nodeTypeID)
                    {
                        case 1: //节点中加入分组
                            {
                                ElementItemGroup group = new ElementItemGroup();
                                group.Name = record.GetAsString("Name");
                                group.Id = record.GetAsInteger("ID");
                                groupList.Add(group);
                            }
                            break;

                        case 2: //节点中加入元素
                            {
                                // The parent is looked up only among groups created so far, so a
                                // group record must come before its elements in the record list;
                                // otherwise the element goes to the Default group.
                                ElementItemGroup groupItem = groupList.Find(groupitem => ((groupitem as ElementItemGroup).Id == record.GetAsInteger("PID")))as ElementItemGroup;
                                if (null == groupItem)
                                {
                                    groupItem = groupNoSpecial;
                                }

                                ElementItem eleItem = new ElementItem();
                                eleItem.Name = record.GetAsString("Name");
                                eleItem.Code = record.GetAsString("Code");
                                eleItem.TypeId = record.GetAsInteger("ElementTypeID");

                                try
                                {
                                    eleItem.Group = groupItem;
                                    groupItem.Add(eleItem);
                                }
                                catch (Exception exception)
                                {
                                    MessageBox.Show(exception.ToString());
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }

                groupList.Add(groupNoSpecial);
                // Existing rows are cleared before binding, so switching specialty replaces the
                // list instead of adding to it.
                dataGridViewElementType.Rows.Clear();
                dataGridViewElementType.BindDataSource<ElementItemGroupList, ElementItem>(groupList);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString());
                return null;
            }

			return groupList;
		}

		#region MenuStrip托管事件

		private void groupBox3_Enter(object sender, EventArgs e)
		{

		}

		private void 打开ToolStripMenuItem_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Same steps as saveToolStripButton_Click.
		/// </summary>
		private void 保存ToolStripMenuItem_Click(object sender, EventArgs e)
		{
            dataGridViewFamily.EndEdit();
            dataElementProp.EndEdit();
            if (isModifed)
            {
                isNeedReLoad = true;
                m_storage.Save();
                if (null != m_familyStorage)
                    m_familyStorage.Save();
                MessageBox.Show(Properties.Resources.metaForm_savedsuccessfully, Properties.Resources.metaForm_prompt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            isModifed = false;
		}

		#endregion

		#region ToolStrip托管事件

		/// <summary>
		/// 窗体创建的设置
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MetaConfigForm_Load(object sender, EventArgs e)
		{
            // Replaces the designer items with the Specialty names in value order, so that On选择专业
            // can parse the selected text back into the enum.
            if (!isCustom)
            {
                specialtyComboBox1.Items.Clear();
                Specialty[] enumValues = (Specialty[])Enum.GetValues(typeof(Specialty));
                foreach (Specialty eachValue in enumValues)
                {
                    specialtyComboBox1.Items.Add(eachValue.ToString());
                }
                // Setting index 0 raises SelectedIndexChanged, which runs On选择专业 and fills the
                // element-type grid for the first specialty.
                specialtyComboBox1.SelectedIndex = 0;
            }
            
			toolStripTextBox1SearchElement.Focus();
		}

		private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{

		}

		private void openToolStripButton_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Ends any open cell edit first, so the CellEndEdit handlers write it into the records.
		/// Then it saves both storages, but only if something changed; the family storage is saved
		/// only if it has been opened.
		/// </summary>
		private void saveToolStripButton_Click(object sender, EventArgs e)
		{
            dataGridViewFamily.EndEdit();
            dataElementProp.EndEdit();
            if (isModifed)
            {
                isNeedReLoad = true;
                m_storage.Save();
                if (null != m_familyStorage)
                    m_familyStorage.Save();
                MessageBox.Show(Properties.Resources.metaForm_savedsuccessfully, Properties.Resources.metaForm_prompt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            // Cleared whether or not a save ran; when nothing was modified, this changes nothing.
            isModifed = false;
		}

		#endregion

        /// <summary>
        /// The floating editors sit at fixed pixel positions taken when the edit began, so a column
        /// resize would leave them over the wrong cell. They are hidden instead of moved.
        /// </summary>
        private void dataElement_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            cmb_Temp.Visible = false;
            btn_Temp.Visible = false;
            btn_Expression_Family.Visible = false;
        }

        private void dataElement_CurrentCellChanged(object sender, EventArgs e)
        {
            btn_Expression_Family.Visible = false;
        }

        /// <summary>
        /// Scrolling moves the cells out from under the fixed editors, so all three are hidden.
        /// </summary>
        private void dataElement_Scroll(object sender, ScrollEventArgs e)
        {
            cmb_Temp.Visible = false;
            btn_Temp.Visible = false;
            btn_Expression_Family.Visible = false;
        }

        /// <summary>
        /// Order matters. BindDataProp reads the current family row that BindData has just rebuilt,
        /// and setEnableEdit styles the rebuilt grids.
        /// </summary>
        void refreshElement()
        {
            BindData();
            BindDataProp();
            setEnableEdit();
        }

        /// <summary>
        /// Fills cmb_Temp with family names for the cell about to be edited. On tab 2 the names are
        /// the ModelType values of the element type's non-blur records. On the other tabs they are
        /// the family file's captions plus the current-document names, cached in familyList. The
        /// cell's own value is added when it is missing, so it stays selectable.
        /// </summary>
        void BindCombox()
        {
            if (!m_UpdateFamilyCombox)
                return;
            // Cleared so that later calls reuse the list until something sets the flag again;
            // dataElement_CellBeginEdit sets it before each call.
            m_UpdateFamilyCombox = false;
            // 必须重新创建对象，否则AutoCompleteSource使用ListItems后，在设置LoadFamily中设置控件的OnSelectedIndexChanged的AddRange(item)后，下拉菜单将无选择项且文本框将无内容
            if (null != cmb_Temp &&
                null != dataGridViewFamily &&
                dataGridViewFamily.Controls.Contains(cmb_Temp))
            {
                dataGridViewFamily.Controls.Remove(cmb_Temp);
            }
            cmb_Temp = new ComboBox();
            cmb_Temp.Visible = false;
            cmb_Temp.SelectedIndexChanged += new EventHandler(cmb_Temp_SelectedIndexChanged);
            cmb_Temp.Leave += new EventHandler(cmb_Temp_Leave);
            if(null!=dataGridViewFamily)
                dataGridViewFamily.Controls.Add(cmb_Temp);

            if ((null != tabControl1) && (2 == tabControl1.SelectedIndex) && CurrentElementTyp.HasValue)
            {
                // For example, element type 12 gives (ElementTypeID = 12) and (IsBlur = false).
                String strFilter = String.Format("(ElementTypeID = {0:d}) and (IsBlur = false)", CurrentElementTyp.Value);
                Braletor.BRITETIX.Core.IGSPRecordList recordList = iBritetixModelElementType.CreateRecordList(strFilter);
                // A local list, so this branch leaves the familyList cache alone.
                List<string> familyList = new List<string>();
                for (int i = 0; i < recordList.Count; ++i)
                {
                    familyList.Add(recordList[i].GetAsString("ModelType"));
                }
                for (int i = 0; i < familyList.Count; i++)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Text = familyList[i];
                    cmb_Temp.Items.Add(item);
                }
            }
            else
            {
                initFamilyBRITETIX();
                // The cache is rebuilt only when it is null or empty, so the checkboxes and view
                // scans clear it to force a new read.
                if (null == familyList||familyList.Count==0)
                {
                    familyList = new List<string>();
                    // Family captions from the family file, in record order.
                    if (bSysFamilyChecked)
                    {
                        Braletor.BRITETIX.Core.IGSPRecordList recordList = iBritetixTool_RevitFamily.CreateRecordList();
                        for (int i = 0; i < recordList.Count; ++i)
                        {
                            familyList.Add(recordList[i].GetAsString("Caption"));
                        }
                    }
                    if (bCustomFamilyChecked)
                    {
                        // Current-document names are merged in without duplicates.
                        for (int i = 0; i < curDoc_familyList.Count; i++)
                        {
                            if (!familyList.Contains(curDoc_familyList[i]))
                                familyList.Add(curDoc_familyList[i]);
                        }
                    }
                }
                // Sorted even when taken from the cache, so the drop-down is always in name order.
                familyList.Sort();

                // The current cell must hold a value here, because ToString is called on it.
                string sItem = dataGridViewFamily.CurrentCell.Value.ToString();
                sItem = sItem.Trim();
                bool bExist = false;
                for (int i = 0; i < familyList.Count; i++)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Text = familyList[i];
                    cmb_Temp.Items.Add(item);
                    if (sItem == familyList[i])
                        bExist = true;
                }

                // A name typed earlier that is in neither source is still offered, for example a
                // family no longer in the active view.
                if (bExist == false && sItem != "")
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Text = sItem;
                    cmb_Temp.Items.Add(item);
                }
            }
            // DropDown allows typing, and SuggestAppend with ListItems completes typed text from
            // the items just added; cmb_Temp_Leave then rejects text that matches no item.
            cmb_Temp.DropDownStyle = ComboBoxStyle.DropDown;
            cmb_Temp.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            cmb_Temp.AutoCompleteSource = AutoCompleteSource.ListItems;
            cmb_Temp.DropDownHeight = 300;
        }

        /// <summary>
        /// Rebuilds the family grid from ModelElementType for the current element type and tab. It
        /// stores the view in elementFamilyList, so moves and inserts act on the same records in
        /// the same order. With no element type the grid is left empty.
        /// </summary>
        void BindData()
        {
            // The editors are hidden first, because the rows they cover are about to be replaced.
            cmb_Temp.Visible = false;
            btn_Temp.Visible = false;
            btn_Expression_Family.Visible = false;
            dataGridViewFamily.ClearSelection();
            dataGridViewFamily.Rows.Clear();
            if (null == CurrentElementTyp)
            {
                return;
            }

            bool bcustFamily = false;
            // Tab 1 lists custom families, tab 2 lists blur families, and tab 0 lists records with
            // both flags false.
            if (1 == tabControl1.SelectedIndex)
            {
                bcustFamily = true;
            }
            bool bblurFamily = false;
            if (2 == tabControl1.SelectedIndex)
            {
                bblurFamily = true;
            }
            // Booleans take no d format, so they print as True or False. For example, element type
            // 12 on tab 2 gives (ElementTypeID = 12) and (IsCustomFamily = False) and (IsBlur =
            // True).
            String strFilter = String.Format("(ElementTypeID = {0:d}) and (IsCustomFamily = {1:d}) and (IsBlur = {2:d})", CurrentElementTyp.Value, bcustFamily, bblurFamily);
            elementFamilyList = iBritetixModelElementType.CreateView(strFilter);

            for (int i = 0; i < elementFamilyList.RecordCount; i++)
            {
                DataGridViewRow dataGridViewRow = new DataGridViewRow();
                dataGridViewRow.CreateCells(dataGridViewFamily);
                // Column 0 holds the record ID, which the edit, delete and move handlers use to
                // find the record again.
                dataGridViewRow.Cells[0].Value = elementFamilyList[i].GetAsInteger("ModelElementTypeID");
                dataGridViewRow.Cells[1].Value = elementFamilyList[i].GetAsString("ModelType");
                dataGridViewRow.Cells[2].Value = elementFamilyList[i].GetAsString("Condition");
                dataGridViewRow.Cells[3].Value = elementFamilyList[i].GetAsString("Remark");
                dataGridViewFamily.Rows.Add(dataGridViewRow);
            }
        }

        /// <summary>
        /// Moves the current family row one place up in elementFamilyList, rebuilds the grid and
        /// keeps the moved row current. Row 0 cannot go up, and tab 0 cannot be reordered when
        /// isCustom is set.
        /// </summary>
        private void toolStripButton_FUp_Click(object sender, EventArgs e)
        {
            if (isCustom && tabControl1.SelectedIndex == 0)
            { 
                return;
            }
            if(null == dataGridViewFamily.CurrentCell)
            {
                return;
            }
            int row = dataGridViewFamily.CurrentCell.RowIndex;
            if (row <= 0)
            {
                return;
            }
            // For example, row 3 becomes row 2. The grid is rebuilt from the view rather than
            // edited in place, so rows and records stay aligned.
            elementFamilyList.Move(row, (row - 1));
            isModifed = true;
            BindData();
            // BindData dropped the selection, so the moved row is selected again and its column 1
            // is made current.
            dataGridViewFamily.Rows[(row - 1)].Selected = true;
            dataGridViewFamily.CurrentCell = dataGridViewFamily.Rows[row - 1].Cells[1];
        }

        /// <summary>
        /// Mirror of the up move; the last row, at RecordCount - 1, cannot go down.
        /// </summary>
        private void toolStripButton_FDown_Click(object sender, EventArgs e)
        {
            if (isCustom && tabControl1.SelectedIndex == 0)
            {
                return;
            }
            if (null == dataGridViewFamily.CurrentCell)
            {
                return;
            }
            int row = dataGridViewFamily.CurrentCell.RowIndex;
            if ((row + 1) >= elementFamilyList.RecordCount)
            {
                return;
            }
            elementFamilyList.Move(row, (row + 1));
            isModifed = true;
            BindData();
            dataGridViewFamily.Rows[row + 1].Selected = true;
            dataGridViewFamily.CurrentCell = dataGridViewFamily.Rows[row+1].Cells[1];
        }

        /// <summary>
        /// Copies the chosen name into the cell at once, so the grid shows it before the drop-down
        /// loses focus.
        /// </summary>
        void cmb_Temp_SelectedIndexChanged(object sender, EventArgs e)
        {
            dataGridViewFamily.CurrentCell.Value = ((ComboBox)sender).Text;
        }

        /// <summary>
        /// Commits the drop-down. It rejects text that matches no item, registers the family's
        /// parameter list on tabs 0 and 1, and writes the name into the cell and the
        /// ModelElementType record. On tab 2 it also copies mappings from the matching non-blur
        /// family.
        /// </summary>
        void cmb_Temp_Leave(object sender, EventArgs e)
        {
            string signature = cmb_Temp.Text;
            signature = signature.Trim();
            bool bExist = false;
            for (int i = 0; i < cmb_Temp.Items.Count; i++)
            {
                ComboBoxItem item = (ComboBoxItem)cmb_Temp.Items[i];
                // The item comparison uses the untrimmed text, while the blank check below uses
                // the trimmed text. So a lone space passes as blank, but "Door " must match an
                // item exactly.
                if (item != null && item.Text == cmb_Temp.Text)
                {
                    bExist = true;
                    break;
                }
            }
            // Unknown text keeps focus in the drop-down and returns before anything is written.
            if (!bExist && signature != "")
            {
                MessageBox.Show(Properties.Resources.metaForm_familyfilenotexist, Properties.Resources.metaForm_error, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                cmb_Temp.Focus();
                return;
            }
            else
            {
                if (tabControl1.SelectedIndex == 1 || tabControl1.SelectedIndex == 0)
                {
                    // 后来的model族加载先前一样的，直接读取数据库，既不用加载，也不会刷新畅联界面
                    LoadFamily_change(false);
                }
            }
            // cmb_Temp is shown only for column 1, so the field written below is normally
            // ModelType.
            dataGridViewFamily.CurrentCell.Value = cmb_Temp.Text;
            string modelElementTypeId = dataGridViewFamily.CurrentCell.Value.ToString();
            string rvtFamilyID = dataGridViewFamily.Rows[dataGridViewFamily.CurrentCell.RowIndex].Cells[0].Value.ToString();
            string fieldName = dataGridViewFamily.Columns[dataGridViewFamily.CurrentCell.ColumnIndex].Name;
            // Grid column names are the BRITETIX field names with a leading underscore, e.g.
            // "_ModelType" becomes "ModelType".
            fieldName = fieldName.Remove(0, 1);
            // Cell 0 holds the record ID. A row whose record was removed finds nothing, and only
            // the grid changes.
            Braletor.BRITETIX.Core.IGSPRecord rec = iBritetixModelElementType.FindByID(Convert.ToInt32(rvtFamilyID));
            if (null != rec)
            {
                rec.SetValue(fieldName, cmb_Temp.Text);
            }
            isModifed = true;
            // On tab 2 the row's name refers to a non-blur family of the same element type. When
            // one exists, its property and quantity expressions are copied onto this record and
            // the property grid is rebuilt to show them.
            if (tabControl1.SelectedIndex == 2 && null != rec)
            {
                // Strings take no d format, so {0:d} simply inserts the escaped name.
                String strFilter = String.Format("(ModelType = '{0:d}') and (ElementTypeID = {1:d})and (IsBlur = false)", EscapeFilterText(rec.GetAsString("ModelType")), rec.GetAsInteger("ElementTypeID"));
                Braletor.BRITETIX.Core.IGSPRecordList recordList = iBritetixModelElementType.CreateRecordList(strFilter);
                if (recordList.Count > 0)
                {
                    copyFamilyProp(recordList[0], rec);
                    BindDataProp();
                }
            }
        }

        /// <summary>
        /// Registers a family's parameter list in the family storage: a Tool_RevitFamily record
        /// named after the family, one Tool_RevitFamilyProp record per parameter, and a PropList of
        /// their IDs. With isHardDiskLoading the family comes from a file. Otherwise it comes from
        /// the name in the current cell and is read from the active view, and it is skipped when
        /// the family already has a PropList.
        /// </summary>
        void LoadFamily_change(bool isHardDiskLoading)
        {
            string strFamilyName = "";
            List<string> familyPropString = new List<string>();
            List<string> elementPropString = new List<string>();

            Dictionary<string, int> dicPropType = new Dictionary<string, int>();

            if (isHardDiskLoading)
            {
                bool bsuccess = LoadFamily(ref strFamilyName, ref familyPropString, ref elementPropString, ref dicPropType);
                if (!bsuccess)
                {
                    return;
                }
                if (strFamilyName == "")
                {
                    return;
                }
            }
            else
            {
                if (dataGridViewFamily.CurrentCell == null)
                {
                    return;
                }
                // Uses the value that cmb_Temp_SelectedIndexChanged wrote into the cell.
                strFamilyName = dataGridViewFamily.CurrentCell.Value.ToString();
                if (strFamilyName == "")
                {
                    return;
                }
                string strTemp;

                strTemp = "Caption = '" + EscapeFilterText(strFamilyName) + "'";
                Braletor.BRITETIX.Core.IGSPRecordList recordList = iBritetixTool_RevitFamily.CreateRecordList(strTemp);
                // A family whose PropList is already filled is left as it is, so choosing it again
                // from the list does not rescan the document.
                if (recordList.Count > 0 && recordList[0].GetAsString("PropList") != "")
                {
                    return;
                }
                else
                {
                    bool bsuccess = LoadFamily_CurDoc(strFamilyName, ref familyPropString, ref elementPropString, ref dicPropType);
                    if (!bsuccess)
                    {
                        return;
                    }
                }
            }

            string strFilter = "Caption = '" + EscapeFilterText(strFamilyName) + "'";
            Braletor.BRITETIX.Core.IGSPRecordList listRvtFamily = iBritetixTool_RevitFamily.CreateRecordList(strFilter);
            Braletor.BRITETIX.Core.IGSPRecord RvtFamily = null;
            ComboBoxItem cmb_Temp_Item = null;
            bool wantToRepalce = true;
            // An existing record is overwritten only if the user agrees. Answering No keeps its
            // PropList, but the name is still added to the drop-down below.
            if (listRvtFamily.Count > 0)
            {
                DialogResult rs = MessageBox.Show(Properties.Resources.metaForm_yesornoreplace, Properties.Resources.metaForm_prompt, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                if (rs == DialogResult.No)
                {
                    wantToRepalce = false;
                }
                else
                {
                    wantToRepalce = true;
                }
            }
            if (wantToRepalce)
            {
                if (listRvtFamily.Count > 0)
                {
                    cmb_Temp.Text = strFamilyName;
                    cmb_Temp_Item = (ComboBoxItem)cmb_Temp.SelectedItem;
                }
                else
                {
                    // A new family gets a record, a drop-down item and a familyList entry, so it
                    // stays listed when the next rebuild reuses the cache.
                    RvtFamily = iBritetixTool_RevitFamily.NewRecord();
                    RvtFamily.SetAsString("Caption", strFamilyName);
                    iBritetixTool_RevitFamily.Append(RvtFamily);
                    cmb_Temp_Item = new ComboBoxItem();
                    cmb_Temp_Item.Text = strFamilyName;
                    cmb_Temp.Items.Add(cmb_Temp_Item);
                    cmb_Temp.SelectedItem = cmb_Temp_Item;
                    familyList.Add(strFamilyName);
                }
                if (listRvtFamily.Count > 0)
                {
                    RvtFamily = listRvtFamily[0];
                }
                if (wantToRepalce)
                {
                    // IDs of the Tool_RevitFamilyProp records for every listed name, family names
                    // first and then element names. Duplicate names add their ID again.
                    List<int> IDList = new List<int>();
                    for (int i = 0; i < familyPropString.Count; i++)
                    {
                        string strTemp = string.Format("Caption = '{0:d}'", EscapeFilterText(familyPropString[i]));
                        Braletor.BRITETIX.Core.IGSPRecordList listFamilyProp = iBritetixTool_RevitFamilyProp.CreateRecordList(strTemp, null);
                        Braletor.BRITETIX.Core.IGSPRecord recFamilyProp = null;
                        for (int j = 0; j < listFamilyProp.Count; j++)
                        {
                            // A property record is reused only when caption, PropType and
                            // ValueType all match. PropType is 1 for familyProperty names and 2
                            // for elementProperty names, so the same caption with another type
                            // gets a new record.
                            if ((listFamilyProp[j].GetAsInteger("PropType") == 1) && (listFamilyProp[j].GetAsInteger("ValueType") == dicPropType[familyPropString[i]]))
                            {
                                recFamilyProp = listFamilyProp[j];
                                break;
                            }
                        }
                        if (null == recFamilyProp)
                        {
                            recFamilyProp = iBritetixTool_RevitFamilyProp.NewRecord();
                            iBritetixTool_RevitFamilyProp.Append(recFamilyProp);
                            string strPName = familyPropString[i];
                            // The stored caption has spaces turned into underscores, as
                            // LoadFamily_CurDoc does.
                            strPName = strPName.Replace(' ', '_');
                            recFamilyProp.SetAsString("Caption", strPName);
                            recFamilyProp.SetAsInteger("PropType", 1);
                            recFamilyProp.SetAsInteger("ValueType", dicPropType[familyPropString[i]]);
                        }
                        IDList.Add(recFamilyProp.ID);
                    }
                    for (int i = 0; i < elementPropString.Count; i++) 
                    {
                        string strTemp = string.Format("Caption = '{0:d}'", EscapeFilterText(elementPropString[i]));
                        Braletor.BRITETIX.Core.IGSPRecordList listFamilyProp = iBritetixTool_RevitFamilyProp.CreateRecordList(strTemp, null);
                        Braletor.BRITETIX.Core.IGSPRecord recFamilyProp = null;
                        for (int j = 0; j < listFamilyProp.Count; j++)
                        {
                            if ((listFamilyProp[j].GetAsInteger("PropType") == 2) && (listFamilyProp[j].GetAsInteger("ValueType") == dicPropType[elementPropString[i]]))
                            {
                                recFamilyProp = listFamilyProp[j];
                                break;
                            }
                        }
                        if (null == recFamilyProp)
                        {
                            recFamilyProp = iBritetixTool_RevitFamilyProp.NewRecord();
                            iBritetixTool_RevitFamilyProp.Append(recFamilyProp);
                            recFamilyProp.SetAsString("Caption", elementPropString[i]);
                            recFamilyProp.SetAsInteger("PropType", 2);
                            recFamilyProp.SetAsInteger("ValueType", dicPropType[elementPropString[i]]);
                        }
                        IDList.Add(recFamilyProp.ID);
                    }
                    // Joins the IDs with ';'. For example, IDs 5, 9 and 12 give 5;9;12, the format
                    // getFamilyPropRecord splits.
                    string strPropList = "";
                    for (int i = 0; i < IDList.Count; i++)
                    {
                        if (i == 0)
                        {
                            int para1 = IDList[i];
                            strPropList = para1.ToString();
                        }
                        else
                        {
                            strPropList = strPropList + ";" + IDList[i].ToString();
                        }
                    }
                    RvtFamily.SetAsString("PropList", strPropList);
                }
            }
            // Makes sure the name is in the drop-down, whatever the user answered above.
            if (strFamilyName != "")
            {
                strFamilyName = strFamilyName.Trim();
                bool bExist = false;
                for (int i = 0; i < cmb_Temp.Items.Count; i++)
                {
                    ComboBoxItem item = (ComboBoxItem)cmb_Temp.Items[i];
                    if (item != null && item.Text == strFamilyName)
                    {
                        bExist = true;
                        break;
                    }
                }
                if (!bExist && strFamilyName != "")
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Text = strFamilyName;
                    cmb_Temp.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Loads a family file for the current element type. initFamilyBRITETIX runs first because
        /// LoadFamily_change writes to the family tables.
        /// </summary>
        void btn_Temp_Click(object sender, EventArgs e)
        {
            if (null == CurrentElementTyp)
            {
                return;
            }

            initFamilyBRITETIX();

            LoadFamily_change(true);
        }

        /// <summary>
        /// 从familyrecord索引到形如“227;267和228;268”的字符串的所有对应recordlist
        /// </summary>
        /// <param name="rec">索引对应的record</param>
        /// <returns></returns>
        List<Braletor.BRITETIX.Core.IGSPRecord> getFamilyPropRecord(Braletor.BRITETIX.Core.IGSPRecord rec)
        {
            // Returns an empty list for a null record or an empty PropList. Every token must be an
            // integer, as LoadFamily_change writes them, and IDs that have no record are left out.
            List<Braletor.BRITETIX.Core.IGSPRecord> ret = new List<Braletor.BRITETIX.Core.IGSPRecord>();
            if (null == rec)
                return ret;
            string propID = rec.GetAsString("PropList");
            if (propID == "")
                return ret;
            List<string> strIDList = propID.Split(';').ToList();
            for (int i = 0; i < strIDList.Count; i++)
            {
                Braletor.BRITETIX.Core.IGSPRecord subrec = iBritetixTool_RevitFamilyProp.FindByID(Convert.ToInt32(strIDList[i]));
                if (null != subrec)
                    ret.Add(subrec);
            }
            return ret;
        }

        /// <summary>
        /// Opens ExpressionEdit for the current _PropValue cell, offering the parameter names
        /// registered for the current row's family. On OK it writes the expression into the cell
        /// and into ModelProp or ModelQty for the pair of property and family row.
        /// </summary>
        void btn_Expression_Click(object sender, EventArgs e)
        {
            if (dataGridViewFamily.CurrentCell == null)
            {
                return;
            }

            initFamilyBRITETIX();

            List<string> familyProp = new List<string>();
            List<string> elementProp = new List<string>();
            // Expression-editor type codes mapped from the stored ValueType: 0 and 3 become 12, 1
            // becomes 10, 2 becomes 11, and 4 becomes 13. ValueType 5 gets no entry.
            Dictionary<string, byte> dicPropType = new Dictionary<string, byte>();
            // Column 1 holds the family name, which is the Caption in Tool_RevitFamily; the
            // family's parameter list is found through it.
            string rvtFamilyID = dataGridViewFamily.Rows[dataGridViewFamily.CurrentCell.RowIndex].Cells[1].Value.ToString();

            string strFilter = "Caption = '" + EscapeFilterText(rvtFamilyID) + "'";
            Braletor.BRITETIX.Core.IGSPRecordList listRvtFamily = iBritetixTool_RevitFamily.CreateRecordList(strFilter);

            if (listRvtFamily.Count > 0)
            {
                List<Braletor.BRITETIX.Core.IGSPRecord> propIDList = getFamilyPropRecord(listRvtFamily[0]);
                for (int i = 0; i < propIDList.Count; i++)
                {
                    string strTemp = propIDList[i].GetAsString("Caption");
                    if (propIDList[i].GetAsInteger("PropType") == 1)
                    {
                        familyProp.Add(strTemp);
                    }
                    else
                    {
                        elementProp.Add(strTemp);
                    }
                    int ivaluetype = propIDList[i].GetAsInteger("ValueType");
                    if (ivaluetype == 0)
                    {
                        dicPropType[strTemp] = 12;
                    }
                    else if (ivaluetype == 1)
                    {
                        dicPropType[strTemp] = 10;
                    }
                    else if (ivaluetype == 2)
                    {
                        dicPropType[strTemp] = 11;
                    }
                    else if (ivaluetype == 3)
                    {
                        dicPropType[strTemp] = 12;
                    }
                    else if (ivaluetype == 4)
                    {
                        dicPropType[strTemp] = 13;
                    }
                }
            }

            // Commits any text typed into the cell, so the dialog starts from it.
            dataElementProp.EndEdit();

            // The editor starts from the current property cell's text, read after EndEdit.
            string strExpression = dataElementProp.Rows[dataElementProp.CurrentCell.RowIndex].Cells[dataElementProp.CurrentCell.ColumnIndex].Value.ToString();
            if (null == mcf)
            {
                mcf = new ExpressionEdit();
            }
            mcf.Init(familyProp, elementProp, strExpression, dicPropType, false);
            
            DialogResult result = mcf.ShowDialog();
            if (result == DialogResult.OK)
            {
                dataElementProp.Rows[dataElementProp.CurrentCell.RowIndex].Cells[dataElementProp.CurrentCell.ColumnIndex].Value = mcf.GetExpression();
                btn_Expression.Visible = false;
                Braletor.BRITETIX.Core.IGSPRecord recElementTypeProp = getPropRecord(dataGridViewFamily.CurrentCell.RowIndex);
                // Column 0 of the current family row gives the ModelElementType ID, one half of
                // the ModelProp or ModelQty key.
                int modelRvtFamilyID = Convert.ToInt32(dataGridViewFamily.Rows[dataGridViewFamily.CurrentCell.RowIndex].Cells[0].Value);
                // The other half of the key: the ID of the property or quantity record bound to
                // the current row, or -1 when the row is not in propRecordDic.
                int id = getPropRecordId(dataElementProp.CurrentCell.RowIndex);
                if (tabControlProp.SelectedIndex == 0)
                {
                    strFilter = String.Format("(ElementTypePropID = {0:d}) and (ModelElementTypeID = {1:d})", id, modelRvtFamilyID);
                    Braletor.BRITETIX.Core.IGSPRecordList recordList = iBritetixModelProp.CreateRecordList(strFilter);
                    string sModel = mcf.GetExpression();
                    sModel = sModel.Trim();
                    // An empty expression removes the existing records. A non-empty one updates
                    // the first match. With no match, whatever the text, a new record is appended.
                    if (sModel == "" && recordList.Count > 0)
                    {
                        m_storage.BRITETIXModel.BatchRemoveRecord(recordList);
                    }
                    else if (recordList.Count > 0)
                    {
                        recordList[0].SetAsString("ModelProp", sModel);
                    }
                    else
                    {
                        Braletor.BRITETIX.Core.IGSPRecord record = iBritetixModelProp.NewRecord();
                        record.SetAsString("ModelProp", sModel);
                        record.SetAsInteger("ElementTypePropID", id);
                        record.SetAsInteger("ModelElementTypeID", modelRvtFamilyID);
                        iBritetixModelProp.Append(record);
                    }
                }
                else
                {
                    // The same three cases, applied to ModelQty for the quantity tab.
                    strFilter = String.Format("(ElementTypeQtyID = {0:d}) and (ModelElementTypeID = {1:d})", id, modelRvtFamilyID);
                    Braletor.BRITETIX.Core.IGSPRecordList recordList = iBritetixModelQty.CreateRecordList(strFilter);
                    string sModel = mcf.GetExpression();
                    sModel = sModel.Trim();
                    if (sModel == "" && recordList.Count > 0)
                    {
                        m_storage.BRITETIXModel.BatchRemoveRecord(recordList);
                    }
                    else if (recordList.Count > 0)
                    {
                        recordList[0].SetAsString("ModelQty", sModel);
                    }
                    else
                    {
                        Braletor.BRITETIX.Core.IGSPRecord record = iBritetixModelQty.NewRecord();
                        record.SetAsString("ModelQty", sModel);
                        record.SetAsInteger("ElementTypeQtyID", id);
                        record.SetAsInteger("ModelElementTypeID", modelRvtFamilyID);
                        iBritetixModelQty.Append(record);
                    }
                }
                isModifed = true;
            }
        }

        /// <summary>
        /// Opens ExpressionEdit for the Condition cell of the current family row, offering only the
        /// names family and type. On OK it stores the trimmed result in the cell and in the
        /// record's Condition field.
        /// </summary>
        void btn_Expression_Click_Family(object sender, EventArgs e)
        {
            List<string> familyProp = new List<string>();
            List<string> elementProp = new List<string>();

            Dictionary<string, byte> dicPropType = new Dictionary<string, byte>();

            // Both names get code 12, the code btn_Expression_Click uses for string values.
            dicPropType["family"] = 12;
            dicPropType["type"] = 12;

            if (null == mcf)
            {
                mcf = new ExpressionEdit();
            }

            familyProp.Add("family");
            familyProp.Add("type");

            dataGridViewFamily.EndEdit();
            string strExpression = dataGridViewFamily.Rows[dataGridViewFamily.CurrentCell.RowIndex].Cells[dataGridViewFamily.CurrentCell.ColumnIndex].Value.ToString();
            mcf.Init(familyProp, elementProp, strExpression, dicPropType, true);
            DialogResult result = mcf.ShowDialog();
            if (result == DialogResult.OK)
            {
                strExpression = mcf.GetExpression();
                strExpression = strExpression.Trim();
                dataGridViewFamily.Rows[dataGridViewFamily.CurrentCell.RowIndex].Cells[dataGridViewFamily.CurrentCell.ColumnIndex].Value = strExpression;
                string rvtFmId = dataGridViewFamily.Rows[dataGridViewFamily.CurrentCell.RowIndex].Cells[0].Value.ToString();
                // Finds the record by the ID in column 0 and stores the condition in its Condition
                // field.
                Braletor.BRITETIX.Core.IGSPRecord rec = iBritetixModelElementType.FindByID(Convert.ToInt32(rvtFmId));
                if (null != rec)
                {
                    rec.SetValue("Condition", strExpression);
                }
                isModifed = true;
                btn_Expression_Family.Visible = false;
            }

        }

        /// <summary>
        /// 得到对应行的属性列表对应的model中的id
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        Braletor.BRITETIX.Core.IGSPRecord getPropRecord(int rowIndex)
        {
            // Maps a property-grid row to its ElementTypeProp or ElementTypeQty record. An
            // out-of-range index, or a row not in propRecordDic, gives null.
            if (rowIndex < 0 || rowIndex >= dataElementProp.Rows.Count)
                return null;
            DataGridViewRow dgRow = dataElementProp.Rows[rowIndex];
            if (null == dgRow)
                return null;
            if (!propRecordDic.ContainsKey(dgRow))
                return null;
            return propRecordDic[dgRow];
        }

        /// <summary>
        /// -1 stands for no record; dataElementProp_CellEndEdit stops when it gets it.
        /// </summary>
        int getPropRecordId(int rowIndex)
        {
            Braletor.BRITETIX.Core.IGSPRecord rec = getPropRecord(rowIndex);
            if (null == rec)
                return -1;
            return rec.ID;
        }

        /// <summary>
        /// Numbers the row headers from 1. It is called after each rebuild, because new rows have
        /// empty headers.
        /// </summary>
        void ShowRowNumber()
        {
            int line = 1;
            for (int i = 0; i < dataElementProp.Rows.Count; i++)
            {
                dataElementProp.Rows[i].HeaderCell.Value = line.ToString();
                line = line + 1;
            }
        }

        /// <summary>
        /// Rebuilds the property grid for the current element type. There is one row per
        /// ElementTypeProp record on the first tab, or per ElementTypeQty record on the second,
        /// each showing the expression and remark that the current family row maps to it. Without a
        /// current family row, the expression and remark cells are left empty.
        /// </summary>
        void BindDataProp()
        {
            btn_Expression.Visible = false;
            dataElementProp.ClearSelection();
            dataElementProp.Rows.Clear();
            // Cleared together with the rows, since its keys are the row objects being removed.
            propRecordDic.Clear();

            if (null == CurrentElementTyp)
            {
                return;
            }
            // The ID is an integer, so no quoting or escaping is needed.
            string strFilter = "ElementTypeID = " + CurrentElementTyp.Value.ToString();
            Braletor.BRITETIX.Core.IGSPView iBritetixElementTypeProp_QTY = null;
            if (tabControlProp.SelectedIndex == 0)
            {
                iBritetixElementTypeProp_QTY = iBritetixElementTypeProp.CreateView(strFilter);
            }
            else
            {
                iBritetixElementTypeProp_QTY = iBritetixElementTypeQty.CreateView(strFilter);
            }

            int rvtFamilyID = -1;
            if (dataGridViewFamily.CurrentCell != null)
            {
                // Column 0 of the current family row is the ModelElementType ID half of the lookup
                // key.
                rvtFamilyID = Convert.ToInt32(dataGridViewFamily.Rows[dataGridViewFamily.CurrentCell.RowIndex].Cells[0].Value);
            }

            for (int i = 0; i < iBritetixElementTypeProp_QTY.RecordCount; i++)
            {
                DataGridViewRow dataGridViewRow = new DataGridViewRow();
                dataGridViewRow.CreateCells(dataElementProp);
                dataGridViewRow.Cells[0].Value = iBritetixElementTypeProp_QTY[i].GetAsString("Code");
                dataGridViewRow.Cells[1].Value = iBritetixElementTypeProp_QTY[i].GetAsString("Name");
                string curModelProp = "";
                string curModelRemark = "";
                if (rvtFamilyID != -1)
                {
                    if (tabControlProp.SelectedIndex == 0)
                    {
                        // Each row does its own filtered lookup. For example, property 31 and
                        // family record 8 give (ElementTypePropID = 31) and (ModelElementTypeID =
                        // 8); only the first match is shown.
                        strFilter = String.Format("(ElementTypePropID = {0:d}) and (ModelElementTypeID = {1:d})",
                            iBritetixElementTypeProp_QTY[i].GetAsInteger("ElementTypePropID"), rvtFamilyID);
                        Braletor.BRITETIX.Core.IGSPRecordList recordList = iBritetixModelProp.CreateRecordList(strFilter);
                        if (recordList.Count > 0)
                        {
                            curModelProp = recordList[0].GetAsString("ModelProp");
                            curModelRemark = recordList[0].GetAsString("Remark");
                        }
                    }
                    else
                    {
                        strFilter = String.Format("(ElementTypeQtyID = {0:d}) and (ModelElementTypeID = {1:d})",
                            iBritetixElementTypeProp_QTY[i].GetAsInteger("ElementTypeQtyID"), rvtFamilyID);
                        Braletor.BRITETIX.Core.IGSPRecordList recordList = iBritetixModelQty.CreateRecordList(strFilter);
                        if (recordList.Count > 0)
                        {
                            curModelProp = recordList[0].GetAsString("ModelQty");
                            curModelRemark = recordList[0].GetAsString("Remark");
                        }
                    }
                }
                dataGridViewRow.Cells[2].Value = curModelProp;  //Model表达式
                dataGridViewRow.Cells[3].Value = iBritetixElementTypeProp_QTY[i].GetAsString("Unit");
                dataGridViewRow.Cells[4].Value = iBritetixElementTypeProp_QTY[i].GetAsString("ValueType");
                // The enum-values column is left blank here.
                dataGridViewRow.Cells[5].Value = "";
                dataGridViewRow.Cells[6].Value = curModelRemark;

                dataElementProp.Rows.Add(dataGridViewRow);
                // Links the row to its record for getPropRecord and moveRecord.
                propRecordDic[dataGridViewRow] = iBritetixElementTypeProp_QTY[i];
            }
            // Moves the shared grid panel onto the selected tab and numbers the rows.
            tabControlPropIndexChanged();
            setEnableEdit();
        }


        /// <summary>
        /// Sets CurrentElementTyp from the selected row's ElementItem and rebuilds both right-hand
        /// grids; a row whose Tag is not an ElementItem changes nothing. With no selection, both
        /// grids and propRecordDic are emptied and the floating editors hidden.
        /// </summary>
        private void ElementTypeChanged(Object sender, EventArgs e)
        {
            if (dataGridViewElementType.SelectedRows.Count > 0)
            {
                ElementItem element = dataGridViewElementType.SelectedRows[0].Tag as ElementItem;
                if (element != null)
                {
                    CurrentElementTyp = element.TypeId;
                    refreshElement();
                }
            }
            else
            {
                cmb_Temp.Visible = false;
                btn_Temp.Visible = false;
                btn_Expression_Family.Visible = false;
                dataGridViewFamily.ClearSelection();
                dataGridViewFamily.Rows.Clear();
                btn_Expression.Visible = false;
                dataElementProp.Rows.Clear();
                propRecordDic.Clear();
                dataElementProp.ClearSelection();     
            }
        }
        /// <summary>
        /// 重新选择专业筛选构件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void On选择专业(object sender, EventArgs e)
        {
            // The combo text is a Specialty name put there by MetaConfigForm_Load, so Enum.Parse
            // reads back the same member.
            string szSpecialty = specialtyComboBox1.SelectedItem.ToString();
            CurrentSpecialty = (Specialty)Enum.Parse(typeof(Specialty), szSpecialty);

            LoadElementItemGroupListFromBRITETIX();
        }

        /// <summary>
        /// Stores an edited property-grid cell. Values in _PropValue and _RemarkProp are kept in
        /// ModelProp or ModelQty, under the pair of the row's property record and the current
        /// family row. Edits to other columns only set isModifed.
        /// </summary>
        private void dataElementProp_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (dataElementProp.Columns[e.ColumnIndex].Name == "_PropValue" || 
                dataElementProp.Columns[e.ColumnIndex].Name == "_RemarkProp")
            {
                // A mapping needs a family row. Without one, the typed value is cleared and
                // nothing is stored or flagged.
                if (null == dataGridViewFamily.CurrentCell)
                {
                    dataElementProp.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = "";
                    return;
                }
            }
            btn_Expression.Visible = false;
            btn_Expression_Family.Visible = false;
            // A cell emptied by the user can hold null; it becomes "" so that the trimming below
            // works.
            if (dataElementProp.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == null)
            {
                dataElementProp.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = "";
            }
            string model = dataElementProp.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
            model = model.Trim();
            // Rows with no record in propRecordDic are not stored, and isModifed keeps its
            // previous value.
            int ID = getPropRecordId(e.RowIndex);
            if (ID == -1)
            {
                return;
            }
            string fieldName = dataElementProp.Columns[e.ColumnIndex].Name;
            fieldName = fieldName.Remove(0, 1);
            if (dataElementProp.Columns[e.ColumnIndex].Name == "_PropValue" ||
                dataElementProp.Columns[e.ColumnIndex].Name == "_RemarkProp")
            {
                // Column 0 of the current family row: the ModelElementType ID the mapping belongs
                // to.
                int rvtFamilyId = Convert.ToInt32(dataGridViewFamily.Rows[dataGridViewFamily.CurrentCell.RowIndex].Cells[0].Value);
                if (tabControlProp.SelectedIndex == 0)
                {
                    String strFilter = String.Format("(ElementTypePropID = {0:d}) and (ModelElementTypeID = {1:d})", ID, rvtFamilyId);
                    Braletor.BRITETIX.Core.IGSPRecordList recordList = iBritetixModelProp.CreateRecordList(strFilter);
                    // An empty expression deletes the whole record, expression and remark together;
                    // an empty remark deletes it only when it holds no expression.
                    if (recordList.Count > 0 && model == "" && (dataElementProp.Columns[e.ColumnIndex].Name == "_PropValue" || recordList[0].GetAsString("ModelProp") == ""))
                    {
                        m_storage.BRITETIXModel.BatchRemoveRecord(recordList);
                    }
                    else if (recordList.Count > 0)
                    {
                        if (dataElementProp.Columns[e.ColumnIndex].Name == "_PropValue")
                        {
                            recordList[0].SetAsString("ModelProp", model);
                        }
                        else
                        {
                            recordList[0].SetAsString("Remark", model);
                        }
                    }
                    else if (model != "")
                    {
                        // A new record is made only for non-empty text. For example, a remark
                        // typed for a property with no mapping creates a record whose ModelProp is
                        // not set.
                        Braletor.BRITETIX.Core.IGSPRecord rec = iBritetixModelProp.NewRecord();
                        rec.SetAsInteger("ElementTypePropID", Convert.ToInt32(ID));
                        rec.SetAsInteger("ModelElementTypeID", rvtFamilyId);
                        if (dataElementProp.Columns[e.ColumnIndex].Name == "_PropValue")
                        {
                            rec.SetAsString("ModelProp", model);
                        }
                        else
                        {
                            rec.SetAsString("Remark", model);
                        }
                        iBritetixModelProp.Append(rec);
                    }
                }
                else
                {
                    // The same rules for the quantity tab, applied to ModelQty and its ModelQty
                    // field.
                    String strFilter = String.Format("(ElementTypeQtyID = {0:d}) and (ModelElementTypeID = {1:d})", ID, rvtFamilyId);
                    Braletor.BRITETIX.Core.IGSPRecordList recordList = iBritetixModelQty.CreateRecordList(strFilter);
                    if (recordList.Count > 0 && model == "" && (dataElementProp.Columns[e.ColumnIndex].Name == "_PropValue" || recordList[0].GetAsString("ModelQty") == ""))
                    {
                        m_storage.BRITETIXModel.BatchRemoveRecord(recordList);
                    }
                    else if (recordList.Count > 0)
                    {
                        if (dataElementProp.Columns[e.ColumnIndex].Name == "_PropValue")
                        {
                            recordList[0].SetAsString("ModelQty", model);
                        }
                        else
                        {
                            recordList[0].SetAsString("Remark", model);
                        }
                    }
                    else if (model != "")
                    {
                        Braletor.BRITETIX.Core.IGSPRecord rec = iBritetixModelQty.NewRecord();
                        rec.SetAsInteger("ElementTypeQtyID", Convert.ToInt32(ID));
                        rec.SetAsInteger("ModelElementTypeID", rvtFamilyId);
                        if (dataElementProp.Columns[e.ColumnIndex].Name == "_PropValue")
                        {
                            rec.SetAsString("ModelQty", model);
                        }
                        else
                        {
                            rec.SetAsString("Remark", model);
                        }
                        iBritetixModelQty.Append(rec);
                    }
                }
            }
            isModifed = true;
        }

        /// <summary>
        /// Stores an edited family-grid cell into the field named after its column without the
        /// leading underscore; for example, _Remark goes into Remark and _Condition into Condition.
        /// The value is stored untrimmed, and the row's record is found by the ID in column 0.
        /// </summary>
        private void dataElement_CellEndEdit_1(object sender, DataGridViewCellEventArgs e)
        {
            if (dataGridViewFamily.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == null)
            {
                dataGridViewFamily.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = "";
            }
            string model = dataGridViewFamily.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
            String rvtFamilyId = dataGridViewFamily.Rows[e.RowIndex].Cells[0].Value.ToString();
            string fieldName = dataGridViewFamily.Columns[e.ColumnIndex].Name;
            fieldName = fieldName.Remove(0, 1);
            Braletor.BRITETIX.Core.IGSPRecord rec = iBritetixModelElementType.FindByID(Convert.ToInt32(rvtFamilyId));
            if (null != rec)
            {
                rec.SetValue(fieldName, model);
            }
            isModifed = true;
        }

        /// <summary>
        /// Hides the drop-down editor, and rebuilds the property grid only when the current family
        /// row changes; moving between columns of one row keeps the grid as it is.
        /// </summary>
        void dataElement_SelectionChanged(object sender, EventArgs e)
        {
            cmb_Temp.Visible = false;
            btn_Temp.Visible = false;
            if (dataGridViewFamily.CurrentCell == null)
            {
                // Without a current family row there is nothing to map, so the property rows are
                // dropped.
                dataElementProp.Rows.Clear();
                return;
            }
            // currentRowIndex remembers the last bound row. For example, moving from row 2 to row
            // 5 rebuilds the grid; moving from column 1 to column 3 of row 5 does not.
            if (dataGridViewFamily.CurrentCell.RowIndex != currentRowIndex)
            {
                currentRowIndex = dataGridViewFamily.CurrentCell.RowIndex;
                BindDataProp();
            }
        }

        /// <summary>
        /// 单元格点击事件，控制弹出的上下文菜单是否绑定到元素列表页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataElement_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A right-click on a data row shows the context menu at the pointer. The fourth item
            // is enabled only when copied rows are waiting in elementFamilyID, which paste needs.
            if (e.Button == MouseButtons.Right)
            {
                if (e.RowIndex >= 0)
                {
                    contextMenu.Show(Control.MousePosition.X, Control.MousePosition.Y);
                    if (elementFamilyID.Count == 0)
                    {
                        contextMenu.Items[3].Enabled = false;
                    }
                    else
                    {
                        contextMenu.Items[3].Enabled = true;
                    }
                }
            }
        }
        /// <summary>
        /// 添加元素类型的函数
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        Braletor.BRITETIX.Core.IGSPRecord addElementTypeProp(int rowIndex, string strCaption)
        {
            // Creates a ModelElementType record for the current element type and tab, inserts it
            // after rowIndex in both elementFamilyList and the grid, and returns it; rowIndex -1
            // puts it at the top. The caption becomes ModelType, and the Condition and Remark
            // cells start empty.
            string ss = "";
            Braletor.BRITETIX.Core.IGSPRecord rec = iBritetixModelElementType.NewRecord();
            rec.SetAsString("ModelType", strCaption);
            rec.SetAsString("Remark", ss);
            if (CurrentElementTyp != null)
            {
                rec.SetAsInteger("ElementTypeID", Convert.ToInt32(CurrentElementTyp));
            }
            // Tab 2 sets IsBlur and tab 1 sets IsCustomFamily; tab 0 sets neither.
            if (tabControl1.SelectedIndex == 2)
            {
                rec.SetAsBoolean("IsBlur", true);
            }
            else if (tabControl1.SelectedIndex == 1)
            {
                rec.SetAsBoolean("IsCustomFamily", true);
            }
            // Inserting at the same index in the view and in the grid keeps row i tied to record
            // i, as BindData built them.
            elementFamilyList.Insert(rowIndex + 1, rec);
            // The ID is read back from the record after the insert and put in column 0, where the
            // edit handlers look for it.
            int Id = rec.GetAsInteger("ModelElementTypeID");

            DataGridViewRow dataGridViewRow = new DataGridViewRow();
            dataGridViewRow.CreateCells(dataGridViewFamily);
            dataGridViewRow.Cells[0].Value = Id;

            dataGridViewRow.Cells[1].Value = strCaption;
            dataGridViewRow.Cells[2].Value = "";
            dataGridViewRow.Cells[3].Value = "";
            dataGridViewFamily.Rows.Insert(rowIndex + 1, dataGridViewRow);
            isModifed = true;
            return rec;
        }

        /// <summary>
        /// Menu items are told apart by their text, which contextMenuElement compares with the
        /// resource strings.
        /// </summary>
        private void contextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            contextMenuElement(e.ClickedItem.Text);
        }

        private void dataElementProp_CurrentCellChanged(object sender, EventArgs e)
        {
            btn_Expression.Visible = false;
        }

        private void dataElementProp_Scroll(object sender, ScrollEventArgs e)
        {
            btn_Expression.Visible = false;
        }

        private void dataElementProp_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            btn_Expression.Visible = false;
        }

        /// <summary>
        /// When a family cell starts editing, lays the floating editors over it. cmb_Temp, plus
        /// btn_Temp except on tab 2, covers column 1; btn_Expression_Family sits at the right edge
        /// of column 2. Each block has its own try, so a failure placing one editor does not stop
        /// the other.
        /// </summary>
        private void dataElement_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            try
            {

                if (dataGridViewFamily.CurrentCell.ColumnIndex == 1)
                {
                    // Forces a rebuild, so every edit of column 1 reads the current sources and
                    // the current cell value.
                    m_UpdateFamilyCombox = true;
                    BindCombox();
                    Rectangle curCellRect = dataGridViewFamily.GetCellDisplayRectangle(dataGridViewFamily.CurrentCell.ColumnIndex,
                        dataGridViewFamily.CurrentCell.RowIndex, false);
                    string cellValue = dataGridViewFamily.CurrentCell.Value.ToString();
                    cmb_Temp.Text = cellValue;
                    cmb_Temp.Left = curCellRect.Left;
                    cmb_Temp.Top = curCellRect.Top;
                    // Leaves 33 pixels for btn_Temp. For example, a 150-pixel cell gives a
                    // 117-pixel drop-down with the button starting at 117. On tab 2 there is no
                    // button, so the drop-down takes the full width.
                    int proWidth = curCellRect.Width - 33;
                    if (2 == tabControl1.SelectedIndex)
                    {
                        proWidth = curCellRect.Width;
                    }
                    // A cell 33 pixels wide or narrower would give a width of zero or less, so the
                    // width is set to 1 instead.
                    if (proWidth <= 0)
                        proWidth = 1;
                    cmb_Temp.Width = proWidth;
                    cmb_Temp.Height = curCellRect.Height;
                    cmb_Temp.Visible = true;
                    btn_Temp.Text = "...";
                    btn_Temp.Left = curCellRect.Left + cmb_Temp.Width;
                    btn_Temp.Top = curCellRect.Top;
                    btn_Temp.Width = 33;
                    btn_Temp.Height = curCellRect.Height;
                    if (2 == tabControl1.SelectedIndex)
                    {
                        btn_Temp.Visible = false;
                    }
                    else
                    {
                        btn_Temp.Visible = true;
                    }
                }
                else
                {
                    cmb_Temp.Visible = false;
                    btn_Temp.Visible = false;
                }
            }
            catch
            {
            }
            try
            {
                if (dataGridViewFamily.CurrentCell.ColumnIndex == 2)
                {
                    Rectangle curCellRect = dataGridViewFamily.GetCellDisplayRectangle(dataGridViewFamily.CurrentCell.ColumnIndex,
                        dataGridViewFamily.CurrentCell.RowIndex, false);
                    btn_Expression_Family.Text = "...";
                    // The 33-pixel button covers the right end of the cell, or starts at its left
                    // edge when the cell is no wider than that.
                    if (curCellRect.Width > 33)
                    {
                        btn_Expression_Family.Left = curCellRect.Left + Convert.ToInt32(curCellRect.Width - 33);
                    }
                    else
                    {
                        btn_Expression_Family.Left = curCellRect.Left;
                    }
                    btn_Expression_Family.Top = curCellRect.Top;
                    btn_Expression_Family.Width = 33;
                    btn_Expression_Family.Height = curCellRect.Height;
                    btn_Expression_Family.Visible = true;
                }
                else
                {
                    btn_Expression_Family.Visible = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows btn_Expression at the right end of a _PropValue cell when its edit begins, and
        /// hides it for other columns. Layout errors are ignored.
        /// </summary>
        void dataElementProp_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            try
            {
                Rectangle curCellRect = dataElementProp.GetCellDisplayRectangle(dataElementProp.CurrentCell.ColumnIndex,
                    dataElementProp.CurrentCell.RowIndex, false);
   
                string cellValue = dataElementProp.CurrentCell.Value.ToString();
                if (dataElementProp.Columns[dataElementProp.CurrentCell.ColumnIndex].Name == ("_PropValue"))
                {
                    btn_Expression.Text = "...";
                    if (curCellRect.Width > 33)
                    {
                        btn_Expression.Left = curCellRect.Left + Convert.ToInt32(curCellRect.Width - 33);
                    }
                    else
                    {
                        btn_Expression.Left = curCellRect.Left;
                    }
                    btn_Expression.Top = curCellRect.Top;
                    btn_Expression.Width = 33;
                    btn_Expression.Height = curCellRect.Height;
                    btn_Expression.Visible = true;
                }
                else
                {
                    btn_Expression.Visible = false;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 查找元素的函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void searchElement(object sender, EventArgs e)
        {
            // Selects the first element-type row whose name, code or ID contains the text,
            // expanding collapsed groups along the way. The match is case-sensitive, and empty
            // text matches the first row reached.
            string searchElementCode = toolStripTextBox1SearchElement.Text;

            List<DataGridViewRow> list = new List<DataGridViewRow>();
            foreach (DataGridViewRow row in dataGridViewElementType.Rows)
            {
                // A collapsed group is expanded so its rows can be searched and selected. If none
                // of its rows matches, it is collapsed again after its last row; the group holding
                // the match stays open.
                if (row is CollapseDataGridViewRow && (row as CollapseDataGridViewRow).IsCollapse)
                {
                    dataGridViewElementType.Expand(row.Index);
                    list.Add(row);
                }

                // Cells 1 to 3 are the 名称, 编码 and ElementTypeID columns.
                if (row.Cells[1].Value.ToString().Contains(searchElementCode)
                    || row.Cells[2].Value.ToString().Contains(searchElementCode)
                    || row.Cells[3].Value.ToString().Contains(searchElementCode))
                {
                    row.Selected = true;
                    // Stops at the first match. With MultiSelect off, selecting this row replaces
                    // the earlier selection.
                    break;
                }

                // For example, a group at row 4 with a GroupCount of 3 is collapsed again when row
                // 7 is checked without a match.
                foreach (DataGridViewRow rowitem in list)
                {
                    if (rowitem.Index + (rowitem as CollapseDataGridViewRow).GroupCount == row.Index)
                        dataGridViewElementType.Collapse(rowitem.Index);
                }
            }
        }
        /// <summary>
        /// KeyDown时的定义，包括搜索框回车，快捷键设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void keyPress(object sender, KeyEventArgs e)
        {
            // Enter in the search box repeats the search and, when a row is selected, moves focus
            // to the grid so that arrow keys move through element types.
            if (e.KeyCode == Keys.Return)
            {
                if (sender == toolStripTextBox1SearchElement)
                {
                    searchElement(sender, e);
                    if (dataGridViewElementType.SelectedRows.Count > 0)
                    {
                        dataGridViewElementType.Focus();
                    }
                }
            }
            // KeyPreview is on, so the form sees keys from every control first; Alt+D jumps to the
            // search box.
            if (sender == this)
            {
                if (e.KeyCode == Keys.D && e.Modifiers == Keys.Alt)
                {
                    toolStripTextBox1SearchElement.Focus();
                }
            }
        }

        private void MetaConfigForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
           
        }

        private void 纠正_Click(object sender, EventArgs e)
        {

        }

        private void 合并_Click(object sender, EventArgs e)
        {

        }

        private void Form_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {

        }

        /// <summary>
        /// Handles a right-click anywhere in the family grid. With isCustom set on tab 0, every
        /// menu item is disabled and no menu is shown. Otherwise all items are enabled, the menu is
        /// shown, and the fourth item follows elementFamilyID as in dataElement_CellMouseDown.
        /// </summary>
        private void dataGridViewFamily_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (isCustom && this.tabControl1.SelectedIndex == 0)
                {
                    for (int i = 0; i < this.contextMenu.Items.Count; i++)
                    {
                        this.contextMenu.Items[i].Enabled = false;
                    }
                    return;
                }
                else
                {
                    for (int i = 0; i < this.contextMenu.Items.Count; i++)
                    {
                        this.contextMenu.Items[i].Enabled = true;
                    }
                }
                contextMenu.Show(Control.MousePosition.X, Control.MousePosition.Y);
                if (elementFamilyID.Count == 0)
                {
                    contextMenu.Items[3].Enabled = false;
                }
                else
                {
                    contextMenu.Items[3].Enabled = true;
                }
            }
        }
         
        private void dataElementProp_MouseDown(object sender, MouseEventArgs e)
        {
            // Any click in the property grid hides the family drop-down, which belongs to the
            // other grid.
            if (this.cmb_Temp.Visible)
            {
                this.cmb_Temp.Visible = false;
            }
            if (e.Button == MouseButtons.Right)
            {
                // Items 0 and 2 (克隆至本构件其他族CtrlWToolStripMenuItem and 粘贴值CtrlNToolStripMenuItem)
                // need text on the clipboard and a current _PropValue cell, and they stay off when
                // isCustom is set on tab 0. Item 1 is turned on in both branches.
                if (isCustom && this.tabControl1.SelectedIndex == 0)
                {
                    this.contextMenuProp.Items[0].Enabled = false;
                    this.contextMenuProp.Items[2].Enabled = false;
                    this.contextMenuProp.Items[1].Enabled = true;
                }
                else
                {
                    this.contextMenuProp.Items[0].Enabled = false;
                    this.contextMenuProp.Items[2].Enabled = false;
                    this.contextMenuProp.Items[1].Enabled = true;
                    System.Windows.Forms.IDataObject iData = Clipboard.GetDataObject();
                    if (iData.GetDataPresent(DataFormats.Text))
                    {
                        if (null != dataElementProp.CurrentCell)
                        {
                            if (dataElementProp.Columns[dataElementProp.CurrentCell.ColumnIndex].Name == ("_PropValue"))
                            {
                                this.contextMenuProp.Items[0].Enabled = true;
                                this.contextMenuProp.Items[2].Enabled = true;
                            }
                        }
                    }
                }
                contextMenuProp.Show(Control.MousePosition.X, Control.MousePosition.Y);
            }
        }

        /// <summary>
        /// As with the family menu, items are dispatched by their text, here through
        /// contextMenuPropPro.
        /// </summary>
        private void contextMenuProp_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            contextMenuPropPro(e.ClickedItem.Text);
        }

        /// <summary>
        /// Copies every property and quantity mapping from one ModelElementType record to another
        /// of the same element type, replacing the target's mappings. Where the source has no
        /// mapping for a property, the target's mapping is simply removed. Records of different
        /// element types are left untouched.
        /// </summary>
        void copyFamilyProp(Braletor.BRITETIX.Core.IGSPRecord srcRecFamily, Braletor.BRITETIX.Core.IGSPRecord dstRecFamily)
        {
            if (null == srcRecFamily || null == dstRecFamily)
                return;
            int iSrcElementID = srcRecFamily.GetAsInteger("ElementTypeID");
            int iDstElementID = dstRecFamily.GetAsInteger("ElementTypeID");
            // Different element types have different property sets, so nothing is copied.
            // contextMenuElement relies on this when pasting across types.
            if (iSrcElementID != iDstElementID)
                return;

            // 从构件属性表中获取相应属性列表            
            Braletor.BRITETIX.Core.IGSPRecordList recordListElementProp = iBritetixElementTypeProp.CreateRecordList("ElementTypeID = " + iSrcElementID.ToString());
            Braletor.BRITETIX.Core.IGSPRecordList recordListElementQty = iBritetixElementTypeQty.CreateRecordList("ElementTypeID = " + iSrcElementID.ToString());
            // 从Model表中获取相应属性值
            for (int i = 0; i < recordListElementProp.Count; i++)
            {
                // For each property, the source's mapping is found, the target's mapping is
                // removed, and a copy pointing at the target's ID is appended.
                String strFilter = String.Format("(ElementTypePropID = {0:d}) and (ModelElementTypeID = {1:d})",
                    recordListElementProp[i].ID, srcRecFamily.ID);
                Braletor.BRITETIX.Core.IGSPRecordList recordListprop = iBritetixModelProp.CreateRecordList(strFilter);

                strFilter = String.Format("(ElementTypePropID = {0:d}) and (ModelElementTypeID = {1:d})",
                    recordListElementProp[i].ID, dstRecFamily.ID);
                Braletor.BRITETIX.Core.IGSPRecordList recordListpropDst = iBritetixModelProp.CreateRecordList(strFilter);

                if (recordListpropDst.Count > 0)
                {
                    this.m_storage.BRITETIXModel.BatchRemoveRecord(recordListpropDst);
                }

                // Only the first source match is copied, expression and remark together.
                if (recordListprop.Count > 0)
                {
                    Braletor.BRITETIX.Core.IGSPRecord recModel = iBritetixModelProp.NewRecord();
                    recModel.SetAsInteger("ElementTypePropID", recordListElementProp[i].ID);
                    recModel.SetAsInteger("ModelElementTypeID", dstRecFamily.ID);

                    recModel.SetAsString("ModelProp", recordListprop[0].GetAsString("ModelProp"));
                    recModel.SetAsString("Remark", recordListprop[0].GetAsString("Remark"));

                    iBritetixModelProp.Append(recModel);
                }
            }
            // The same steps for quantities.
            for (int i = 0; i < recordListElementQty.Count; i++)
            {
                String strFilter = String.Format("(ElementTypeQtyID = {0:d}) and (ModelElementTypeID = {1:d})",
                    recordListElementQty[i].ID, srcRecFamily.ID);
                Braletor.BRITETIX.Core.IGSPRecordList recordListQty = iBritetixModelQty.CreateRecordList(strFilter);

                strFilter = String.Format("(ElementTypeQtyID = {0:d}) and (ModelElementTypeID = {1:d})",
                    recordListElementQty[i].ID, dstRecFamily.ID);
                Braletor.BRITETIX.Core.IGSPRecordList recordListQtyDst = iBritetixModelQty.CreateRecordList(strFilter);

                if (recordListQtyDst.Count > 0)
                {
                    this.m_storage.BRITETIXModel.BatchRemoveRecord(recordListQtyDst);
                }

                if (recordListQty.Count > 0)
                {
                    Braletor.BRITETIX.Core.IGSPRecord recModelQty = iBritetixModelQty.NewRecord();
                    recModelQty.SetAsInteger("ElementTypeQtyID", recordListElementQty[i].ID);
                    recModelQty.SetAsInteger("ModelElementTypeID", dstRecFamily.ID);

                    recModelQty.SetAsString("ModelQty", recordListQty[0].GetAsString("ModelQty"));
                    recModelQty.SetAsString("Remark", recordListQty[0].GetAsString("Remark"));

                    iBritetixModelQty.Append(recModelQty);
                }
            }
        }

        /// <summary>
        /// Runs the family-grid commands named by menu text or shortcut: add a row, delete the
        /// selected rows, copy the selected rows, or paste the copied rows. Nothing runs when
        /// isCustom is set on tab 0.
        /// </summary>
        private void contextMenuElement(string strKey)
        {
            if (isCustom && tabControl1.SelectedIndex == 0)
            {
                return;
            }
            int curRowIndex = -1;
            if (dataGridViewFamily.CurrentCell != null)
            {
                curRowIndex = dataGridViewFamily.CurrentCell.RowIndex;
            }
            if (strKey == Properties.Resources.metaForm_add)
            {
                addElementTypeProp(curRowIndex, "");
                // With no current row, the new row goes to the top, and the property grid is
                // rebuilt here.
                if (curRowIndex == -1)
                {
                    BindDataProp();
                }
            }
            else if (curRowIndex >= 0 && strKey == Properties.Resources.metaForm_del)
            {
                // Each selected cell adds its row only once, so selecting three cells of one row
                // deletes one record.
                List<int> delList = new List<int>();
                for (int i = 0; i < dataGridViewFamily.SelectedCells.Count; i++)
                {
                    if (!delList.Contains(dataGridViewFamily.SelectedCells[i].RowIndex))
                    {
                        delList.Add(dataGridViewFamily.SelectedCells[i].RowIndex);
                    }
                }
                for (int i = 0; i < delList.Count; i++)
                {
                    Braletor.BRITETIX.Core.IGSPRecord rec = iBritetixModelElementType.FindByID(Convert.ToInt32(dataGridViewFamily.Rows[delList[i]].Cells[0].Value));
                    if (null != rec)
                    {
                        iBritetixModelElementType.Remove(rec);
                    }
                }
                // The grid is rebuilt from the records rather than trimmed row by row, so the
                // remaining rows keep matching elementFamilyList.
                BindData();
                BindDataProp();
                isModifed = true;
            }
            else if (strKey == Properties.Resources.metaForm_copy)
            {
                // A new copy replaces the previous one.
                elementFamilyID.Clear();
                elementFamilyID_Caption.Clear();
                if (CurrentElementTyp != null)
                {
                    iElementTypeId = Convert.ToInt32(CurrentElementTyp);
                }
                else
                {
                    iElementTypeId = -1;
                }
                List<int> copyList = new List<int>();
                for (int i = 0; i < dataGridViewFamily.SelectedCells.Count; i++)
                {
                    if (!copyList.Contains(dataGridViewFamily.SelectedCells[i].RowIndex))
                    {
                        copyList.Add(dataGridViewFamily.SelectedCells[i].RowIndex);
                    }
                }
                for (int i = 0; i < copyList.Count; i++)
                {
                    if (null != dataGridViewFamily.Rows[copyList[i]])
                    {
                        elementFamilyID.Add(Convert.ToInt32(dataGridViewFamily.Rows[copyList[i]].Cells[0].Value));
                        // The caption is keyed by ID. Indexing elementFamilyID with i gives the
                        // entry just added, since each row index taken from SelectedCells refers
                        // to an existing row.
                        elementFamilyID_Caption[elementFamilyID[i]] = dataGridViewFamily.Rows[copyList[i]].Cells[1].Value.ToString();
                    }
                }
            }
            else if (strKey == Properties.Resources.metaForm_paste)
            {
                if (elementFamilyID.Count == 0)
                {
                    return;
                }
                // For the same element type, new rows get empty names and copyFamilyProp copies
                // the mappings. For another element type, names are copied and copyFamilyProp
                // returns at once because the types differ, so only the names move. For example,
                // copying from type 12 and pasting into type 12 duplicates the mappings under
                // blank names.
                bool withPropp = false;
                if (iElementTypeId == Convert.ToInt32(CurrentElementTyp))
                {
                    withPropp = true;
                }
                for (int i = 0; i < elementFamilyID.Count; i++)
                {
                    string fullCaption = "";
                    if (withPropp == false)
                    {
                        fullCaption = elementFamilyID_Caption[elementFamilyID[i]];
                    }
                    Braletor.BRITETIX.Core.IGSPRecord srcRecFamily = iBritetixModelElementType.FindByID(Convert.ToInt32(elementFamilyID[i]));
                    // Each copy is inserted at curRowIndex + 1, so later copies land above earlier
                    // ones.
                    Braletor.BRITETIX.Core.IGSPRecord dstRecFamily = addElementTypeProp(curRowIndex, fullCaption);
                    copyFamilyProp(srcRecFamily, dstRecFamily);
                }
            }
        }

        /// <summary>
        /// Keyboard shortcuts for the family grid: Ctrl+D adds, Ctrl+C copies, Ctrl+V pastes, and
        /// Delete removes the selected rows.
        /// </summary>
        private void dataGridViewFamily_KeyDown(object sender, KeyEventArgs e)
        {
            if (isCustom && tabControl1.SelectedIndex == 0)
            {
                return;
            }
            // A separate if, so Ctrl+D is checked on its own and the chain below handles the other
            // keys.
            if (e.Control && e.KeyCode == Keys.D)
            {
                contextMenuElement(Properties.Resources.metaForm_add);
            }
            if (e.Control && e.KeyCode == Keys.C)
            {
                contextMenuElement(Properties.Resources.metaForm_copy);
            }
            else if (e.Control && e.KeyCode == Keys.V)
            {
                contextMenuElement(Properties.Resources.metaForm_paste);
            }
            else if (e.KeyCode == Keys.Delete)
            {
                contextMenuElement(Properties.Resources.metaForm_del);
            }
        }

        /// <summary>
        /// Runs the property-grid commands by menu text: clone the current cell's expression to
        /// every family row, copy the cell text to the clipboard, or paste clipboard text into the
        /// cell. Nothing runs without a current element type.
        /// </summary>
        private void contextMenuPropPro(string strKey)
        {
            if (null == CurrentElementTyp)
            {
                return;
            }
            int curRowIndex = -1;
            if (dataElementProp.CurrentCell != null)
            {
                curRowIndex = dataElementProp.CurrentCell.RowIndex;
            }
            if (strKey == Properties.Resources.metaForm_kelong)
            {
                // In each family row below, the property is matched by this Name value rather than
                // by record.
                string sName = dataElementProp.Rows[dataElementProp.CurrentCell.RowIndex].Cells["_Name"].Value.ToString();
                string sValue = dataElementProp.CurrentCell.Value.ToString();
                // Every row of the family grid, the current one included, gets the value. For each
                // row, the first ElementTypeProp or ElementTypeQty record with that name is either
                // updated or given a new mapping.
                for (int i = 0; i < dataGridViewFamily.Rows.Count; i++)
                {
                    int RvtFamilyId = Convert.ToInt32(dataGridViewFamily.Rows[i].Cells[0].Value.ToString());

                    string strFilter = "ElementTypeID = " + CurrentElementTyp.Value.ToString();
                    if (tabControlProp.SelectedIndex == 0)
                    {
                        Braletor.BRITETIX.Core.IGSPRecordList recordList = iBritetixElementTypeProp.CreateRecordList(strFilter);

                        for (int m = 0; m < recordList.Count; m++)
                        {
                            string ssName = recordList[m].GetAsString("Name");
                            if (ssName == sName)
                            {
                                strFilter = String.Format("(ElementTypePropID = {0:d}) and (ModelElementTypeID = {1:d})", recordList[m].ID, RvtFamilyId);
                                Braletor.BRITETIX.Core.IGSPRecordList recordListList = iBritetixModelProp.CreateRecordList(strFilter);
                                if (recordListList.Count > 0)
                                {
                                    recordListList[0].SetAsString("ModelProp", sValue);
                                    isModifed = true;
                                }
                                else
                                {
                                    Braletor.BRITETIX.Core.IGSPRecord recordNew = iBritetixModelProp.NewRecord();
                                    recordNew.SetAsInteger("ModelElementTypeID", RvtFamilyId);
                                    recordNew.SetAsInteger("ElementTypePropID", recordList[m].ID);
                                    recordNew.SetAsString("ModelProp", sValue);
                                    iBritetixModelProp.Append(recordNew);
                                    isModifed = true;
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        Braletor.BRITETIX.Core.IGSPRecordList recordListQty = iBritetixElementTypeQty.CreateRecordList(strFilter);

                        for (int m = 0; m < recordListQty.Count; m++)
                        {
                            string ssName = recordListQty[m].GetAsString("Name");
                            if (ssName == sName)
                            {
                                strFilter = String.Format("(ElementTypeQtyID = {0:d}) and (ModelElementTypeID = {1:d})", recordListQty[m].ID, RvtFamilyId);
                                Braletor.BRITETIX.Core.IGSPRecordList recordListList = iBritetixModelQty.CreateRecordList(strFilter);
                                if (recordListList.Count > 0)
                                {
                                    recordListList[0].SetAsString("ModelQty", sValue);
                                    isModifed = true;
                                }
                                else
                                {
                                    Braletor.BRITETIX.Core.IGSPRecord rec = iBritetixModelQty.NewRecord();
                                    rec.SetAsInteger("ModelElementTypeID", RvtFamilyId);
                                    rec.SetAsInteger("ElementTypeQtyID", recordListQty[m].ID);
                                    rec.SetAsString("ModelQty", sValue);
                                    iBritetixModelQty.Append(rec);
                                    isModifed = true;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            else if (strKey == Properties.Resources.metaForm_copyvalue)
            {
                // Copies the cell's text; a cell holding null copies nothing.
                if (null != dataElementProp.CurrentCell)
                {
                    if (null != dataElementProp.CurrentCell.Value)
                    {
                        Clipboard.SetDataObject(dataElementProp.CurrentCell.Value.ToString());
                        return;
                    }
                }
            }
            else if (strKey == Properties.Resources.metaForm_pastevalue)
            {
                // Only text on the clipboard is pasted; other formats are ignored.
                if (null != dataElementProp.CurrentCell)
                {
                    System.Windows.Forms.IDataObject iData = Clipboard.GetDataObject();
                    if (iData.GetDataPresent(DataFormats.Text))
                    {
                        dataElementProp.CurrentCell.Value = (string)iData.GetData(DataFormats.Text);
                        // A value set by code raises no CellEndEdit, so the pasted text is stored
                        // as a typed one would be.
                        dataElementProp_CellEndEdit(dataElementProp, new DataGridViewCellEventArgs(dataElementProp.CurrentCell.ColumnIndex, dataElementProp.CurrentCell.RowIndex));
                    }
                }
            }
        }

        /// <summary>
        /// Keys in the property grid: Ctrl+C copies the cell, Ctrl+V pastes and Ctrl+W clones. The
        /// last two work only in the _PropValue column and not while isCustom is set on tab 0.
        /// </summary>
        private void dataElementProp_KeyDown(object sender, KeyEventArgs e)
        {
            cmb_Temp.Visible = false;
            btn_Temp.Visible = false;
            if (e.Control && e.KeyCode == Keys.C)
            {
                contextMenuPropPro(Properties.Resources.metaForm_copyvalue);
            }
            else if (e.Control && e.KeyCode == Keys.V)
            {
                if (null != dataElementProp.CurrentCell && dataElementProp.Columns[dataElementProp.CurrentCell.ColumnIndex].Name == ("_PropValue"))
                {
                    // This condition is the same as !(isCustom && tab 0).
                    if ((isCustom && this.tabControl1.SelectedIndex != 0) || !isCustom)
                    {
                        contextMenuPropPro(Properties.Resources.metaForm_pastevalue);
                    }
                }
            }
            else if (e.Control && e.KeyCode == Keys.W)
            {
                // Ctrl+W, as the menu item names it, and only in the _PropValue column; a plain W
                // starts typing an expression.
                if (null != dataElementProp.CurrentCell && dataElementProp.Columns[dataElementProp.CurrentCell.ColumnIndex].Name == ("_PropValue"))
                {
                    if ((isCustom&&this.tabControl1.SelectedIndex != 0) || !isCustom)
                    {
                        contextMenuPropPro(Properties.Resources.metaForm_kelong);
                    }
                }
            }
        }

        /// <summary>
        /// 属性表中移动行的函数
        /// </summary>
        /// <param name="order"></param>
        void moveRecord(int order)//Up is 1, Down is 0
        {
            // Swaps the current property row with the one above (order 1) or below (order 0) by
            // exchanging the two records' Index values, then rebuilds the grid. The first row
            // cannot move up and the last cannot move down, and a row with no record in
            // propRecordDic stops the move.
            if ((dataElementProp.CurrentCell == null) || (dataElementProp.CurrentCell.RowIndex < 0))
            {
                return;
            }
            int rowIndex = dataElementProp.CurrentCell.RowIndex;
            DataGridViewRow dataRow = dataElementProp.Rows[rowIndex];
            if ((order == 1 && dataRow.Index == 0) || (order == 0 && dataRow.Index == dataElementProp.Rows.Count - 1))
            {
                return;
            }
            DataGridViewRow dataRowNew;
            if (order == 1)
            {
                dataRowNew = dataElementProp.Rows[dataRow.Index - 1];
            }
            else
            {
                dataRowNew = dataElementProp.Rows[dataRow.Index + 1];
            }
            Braletor.BRITETIX.Core.IGSPRecord rec0 = getPropRecord(dataRow.Index);
            Braletor.BRITETIX.Core.IGSPRecord rec1 = getPropRecord(dataRowNew.Index);
            if (null == rec0 || null == rec1)
                return;
            // For example, Index values 4 and 7 become 7 and 4.
            int index0 = rec0.GetAsInteger("Index");
            int index1 = rec1.GetAsInteger("Index");
            if (null != rec0)
            {
                rec0.SetAsInteger("Index", index1);
            }
            if (null != rec1)
            {
                rec1.SetAsInteger("Index", index0);
            }
            isModifed = true;
            List<object> Values0 = new List<Object>();
            for (int i = 0; i < dataRow.Cells.Count; i++)
            {
                Values0.Add(dataRow.Cells[i].Value);
            }
            List<object> Values1 = new List<Object>();
            for (int i = 0; i < dataRowNew.Cells.Count; i++)
            {
                Values1.Add(dataRowNew.Cells[i].Value);
            }
            // Column 0 (Code) is left out of the swap.
            for (int i = 1; i < dataRow.Cells.Count; i++)
            {
                dataRow.Cells[i].Value = Values1[i];
            }
            for (int i = 1; i < dataRowNew.Cells.Count; i++)
            {
                dataRowNew.Cells[i].Value = Values0[i];
            }
            dataElementProp.ClearSelection();
            dataElementProp.Rows[dataRowNew.Index].Selected = true;
            int index = dataRowNew.Index;
            dataElementProp.CurrentCell = dataElementProp.Rows[index].Cells[1];
            // The rebuild replaces every row from the view, so the order shown afterwards is the
            // order the new view returns. Rows.Clear also drops the current cell, which is why the
            // current cell is set a second time.
            BindDataProp();
            dataElementProp.CurrentCell = dataElementProp.Rows[index].Cells[1];
        }


        /// <summary>
        /// 双击时，直接显示编辑框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewFamily_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks (row -1) are ignored. A data cell goes straight into edit with its
            // text selected, which raises CellBeginEdit and places the floating editors.
            if (e.RowIndex < 0)
            {
                return;
            }
            dataGridViewFamily.CurrentCell = dataGridViewFamily.Rows[e.RowIndex].Cells[e.ColumnIndex];
            dataGridViewFamily.BeginEdit(true);
        }

        private void dataElementProp_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            dataElementProp.CurrentCell = dataElementProp.Rows[e.RowIndex].Cells[e.ColumnIndex];
            dataElementProp.BeginEdit(true);
        }

        /// <summary>
        /// Both property tabs share one tableLayoutPanel_Prop, so adding it to the selected page
        /// moves it there from the other page.
        /// </summary>
        void tabControlPropIndexChanged()
        {
            tabControlProp.TabPages[tabControlProp.SelectedIndex].Controls.Add(tableLayoutPanel_Prop);
            ShowRowNumber();
        }

        /// <summary>
        /// 当切换标签页时，修改构件列表构件方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabControlProp_SelectedIndexChanged(object sender, EventArgs e)
        {
            // One grid serves both tabs, so switching tabs rebuilds it from the matching table.
            m_isGCL = (tabControlProp.SelectedIndex == 1);
            BindDataProp();
        }

        /// <summary>
        /// With isCustom set, the property menu is hidden instead of shown.
        /// </summary>
        private void dataElementProp_RowContextMenuStripNeeded(object sender, DataGridViewRowContextMenuStripNeededEventArgs e)
        {
            if (isCustom)
            {
                contextMenuProp.Hide();
                return;
            }
            contextMenuProp.Show();
        }

        private void button_Merge_Click()
        {
        }

        /// <summary>
        /// Moves are refused when isCustom is set.
        /// </summary>
        private void MoveUP_Click(object sender, EventArgs e)
        {
            if (isCustom)
            {
                return;
            }
            moveRecord(1);
        }

        private void MoveDown_Click(object sender, EventArgs e)
        {
            if (isCustom)
            {
                return;
            }
            moveRecord(0);
        }

        /// <summary>
        /// Merges the config file and the family file into one chosen file through
        /// FileMeger.Together. It reads the files on disk, so unsaved changes must be saved first.
        /// </summary>
        private void export_Click(object sender, EventArgs e)
        {
            if (isModifed)
            {
                MessageBox.Show(Properties.Resources.metaForm_promptsave, Properties.Resources.metaForm_prompt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            saveFileDialog1.Filter = Properties.Resources.metaForm_gspfile;
            saveFileDialog1.Title = Properties.Resources.metaForm_export;
            saveFileDialog1.FileName = "BIM5DMetadataCfg_Custom.BRITETIX";
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.RestoreDirectory = true;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string newfile = saveFileDialog1.FileName.ToString();
                // Both input files follow the language chosen in the constructor.
                string file1 = BRITETIXStorage.s_path + britetixFile_BIM5DCfg;
                string file2 = BRITETIXStorage.s_path + britetixFile_RevitFamilyAndProp;
                try
                {
                    FileMeger.Together(newfile, file1, file2);
                    MessageBox.Show(Properties.Resources.metaForm_exportsuccessfully, Properties.Resources.metaForm_prompt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                catch(Exception)
                {
                    MessageBox.Show(Properties.Resources.metaForm_exportlose, Properties.Resources.metaForm_prompt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }            
            }
        }

        /// <summary>
        /// Replaces the custom and blur family mappings with those of an imported file.
        /// FileMeger.Cut splits the file into a config part and a family part. The config part's
        /// custom and blur records are copied into m_storage after the current ones are removed,
        /// and the family part replaces the family file on disk. Any exception shows the version
        /// message.
        /// </summary>
        private void import_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.Filter = Properties.Resources.metaForm_gspfile;
            openFileDialog1.Title = Properties.Resources.metaForm_import;
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string import = openFileDialog1.FileName.ToString();
                // These temporary names are fixed whatever the language; at the end, the family
                // part is moved over the language-specific family file.
                string file1 = BRITETIXStorage.s_path + "Revit2BIM5DCfg.BRITETIX_tmp";
                string file2 = BRITETIXStorage.s_path + "RevitFamilyAndProp.BRITETIX_tmp";
                string propBRITETIX = BRITETIXStorage.s_path + britetixFile_RevitFamilyAndProp;
                try
                {
                    // Dropping the family storage makes the next initFamilyBRITETIX reopen the family
                    // file after it is replaced.
                    this.m_familyStorage = null;
                    FileMeger.Cut(import, file1, file2);
                
                    BRITETIXStorage storage_tmp = new BRITETIXStorage("Revit2BIM5DCfg.BRITETIX_tmp");
                    storage_tmp.Open();
                    Braletor.BRITETIX.Core.IGSPDatabase iBritetixDatabase_tmp = storage_tmp.BRITETIXModel.GetDatabases(0);
                    Braletor.BRITETIX.Core.IGSPTable iBritetixModelElementType_tmp = iBritetixDatabase_tmp.TableByName("ModelElementType");
                    Braletor.BRITETIX.Core.IGSPTable iBritetixModelProp_tmp = iBritetixDatabase_tmp.TableByName("ModelProp");
                    Braletor.BRITETIX.Core.IGSPTable iBritetixModelQty_tmp = iBritetixDatabase_tmp.TableByName("ModelQty");

                    BRITETIXStorage storage_tmpFamily = new BRITETIXStorage("RevitFamilyAndProp.BRITETIX_tmp");
                    storage_tmpFamily.Open();
                    Braletor.BRITETIX.Core.IGSPDatabase iBritetixDatabaseFamily = storage_tmpFamily.BRITETIXModel.GetDatabases(0);
                    Braletor.BRITETIX.Core.IGSPTable iBritetixFamilyPropInfo = iBritetixDatabaseFamily.TableByName("Tool_RevitFamilyProp");
                    Braletor.BRITETIX.Core.IGSPTable iBritetixFamilyInfo = iBritetixDatabaseFamily.TableByName("Tool_RevitFamily");

                    String strFilter = "(IsCustomFamily = true) or (IsBlur = true)";
                    // Removes the current custom and blur ModelElementType records, together with
                    // the first ModelProp and ModelQty match for each of their properties and
                    // quantities.
                    Braletor.BRITETIX.Core.IGSPRecordList recordList = iBritetixModelElementType.CreateRecordList(strFilter);
                    for (int i = 0; i < recordList.Count; i++)
                    {
                        Braletor.BRITETIX.Core.IGSPRecordList recordListElementProp = iBritetixElementTypeProp.CreateRecordList("ElementTypeID = " + recordList[i].GetAsInteger("ElementTypeID").ToString());
                        for (int j = 0; j < recordListElementProp.Count; j++) // 删除属性值
                        {
                            strFilter = String.Format("(ElementTypePropID = {0:d}) and (ModelElementTypeID = {1:d})", recordListElementProp[j].ID, recordList[i].ID);
                            Braletor.BRITETIX.Core.IGSPRecordList recordListprop = iBritetixModelProp.CreateRecordList(strFilter);
                            if (recordListprop.Count > 0)
                            {
                                iBritetixModelProp.Remove(recordListprop[0]);
                            }
                        }

                        Braletor.BRITETIX.Core.IGSPRecordList recordListElementQty = iBritetixElementTypeQty.CreateRecordList("ElementTypeID = " + recordList[i].GetAsInteger("ElementTypeID").ToString());
                        for (int j = 0; j < recordListElementQty.Count; j++)
                        {
                            strFilter = String.Format("(ElementTypeQtyID = {0:d}) and (ModelElementTypeID = {1:d})", recordListElementQty[j].ID, recordList[i].ID);
                            Braletor.BRITETIX.Core.IGSPRecordList recordListqty = iBritetixModelQty.CreateRecordList(strFilter);
                            if (recordListqty.Count > 0)
                            {
                                iBritetixModelQty.Remove(recordListqty[0]);
                            }
                        }
                    }
                    this.m_storage.BRITETIXModel.BatchRemoveRecord(recordList);
                    strFilter = "(IsCustomFamily = true) or (IsBlur = true)";
                    recordList = iBritetixModelElementType_tmp.CreateRecordList(strFilter);
                    // Groups the imported records by ModelType. Records are recreated group by
                    // group, in the order the dictionary yields its keys, and within each group in
                    // record order.
                    Dictionary<string, List<Braletor.BRITETIX.Core.IGSPRecord>> dictionary = new Dictionary<string, List<Braletor.BRITETIX.Core.IGSPRecord>>();
                    for (int m = 0; m < recordList.Count; m++)
                    {
                        string sType = recordList[m].GetAsString("ModelType");
                        if (dictionary.ContainsKey(sType))
                        {
                            dictionary[sType].Add(recordList[m]);
                        }
                        else
                        {
                            List<Braletor.BRITETIX.Core.IGSPRecord> listrec = new List<Braletor.BRITETIX.Core.IGSPRecord>();
                            listrec.Add(recordList[m]);
                            dictionary[sType] = listrec;
                        }
                    }
                    Braletor.BRITETIX.Core.IGSPRecordList ModelRecordList = Braletor.BRITETIX.Core.BRITETIXEngine.Instance().CreateRecordList();
                    Braletor.BRITETIX.Core.IGSPRecordList ModelRecordListProp = Braletor.BRITETIX.Core.BRITETIXEngine.Instance().CreateRecordList();
                    Braletor.BRITETIX.Core.IGSPRecordList ModelRecordListQty = Braletor.BRITETIX.Core.BRITETIXEngine.Instance().CreateRecordList();
                    foreach (string sKey in dictionary.Keys)
                    {
                        List<Braletor.BRITETIX.Core.IGSPRecord> RecordListByModeltype = dictionary[sKey];
                        for(int n=0;n<RecordListByModeltype.Count;n++)
                        {
                            // New records get IDs in this storage, and the mappings below point at
                            // record.ID rather than at the imported ID.
                            Braletor.BRITETIX.Core.IGSPRecord record = iBritetixModelElementType.NewRecord();
                            ModelRecordList.Add(record);
                            record.SetAsString("ModelType", RecordListByModeltype[n].GetAsString("ModelType"));
                            record.SetAsString("Remark", RecordListByModeltype[n].GetAsString("Remark"));
                            // A ModelSoftwareID of 0 is not copied, so the field stays as
                            // NewRecord made it.
                            int modeliD = RecordListByModeltype[n].GetAsInteger("ModelSoftwareID");
                            if (modeliD != 0)
                                record.SetAsInteger("ModelSoftwareID", modeliD);
                            record.SetAsInteger("ElementTypeID", RecordListByModeltype[n].GetAsInteger("ElementTypeID"));
                            record.SetAsString("Condition", RecordListByModeltype[n].GetAsString("Condition"));
                            record.SetAsBoolean("IsBlur", RecordListByModeltype[n].GetAsBoolean("IsBlur"));
                            record.SetAsBoolean("IsCustomFamily", RecordListByModeltype[n].GetAsBoolean("IsCustomFamily"));

                            // 从构件属性表中获取相应属性列表            
                            Braletor.BRITETIX.Core.IGSPRecordList recordListElementProp = iBritetixElementTypeProp.CreateRecordList("ElementTypeID = " + RecordListByModeltype[n].GetAsInteger("ElementTypeID").ToString());
                            // 从Model表中获取相应属性值
                            for (int i = 0; i < recordListElementProp.Count; i++)
                            {
                                // Property IDs come from the live ElementTypeProp table, so a
                                // mapping carries over only where the imported file uses the same
                                // ElementTypePropID for that element type.
                                String strFilter1 = String.Format("(ElementTypePropID = {0:d}) and (ModelElementTypeID = {1:d})",
                                    recordListElementProp[i].ID, RecordListByModeltype[n].ID);
                                Braletor.BRITETIX.Core.IGSPRecordList recordListprop = iBritetixModelProp_tmp.CreateRecordList(strFilter1);

                                if (recordListprop.Count > 0)
                                {
                                    Braletor.BRITETIX.Core.IGSPRecord recModel = iBritetixModelProp.NewRecord();
                                    ModelRecordListProp.Add(recModel);

                                    recModel.SetAsString("ModelProp", recordListprop[0].GetAsString("ModelProp"));
                                    recModel.SetAsString("Remark", recordListprop[0].GetAsString("Remark"));

                                    recModel.SetAsInteger("ElementTypePropID", recordListElementProp[i].ID);
                                    recModel.SetAsInteger("ModelElementTypeID", record.ID);
                                }
                            }

                            Braletor.BRITETIX.Core.IGSPRecordList recordListElementQty = iBritetixElementTypeQty.CreateRecordList("ElementTypeID = " + RecordListByModeltype[n].GetAsInteger("ElementTypeID").ToString());
                            for (int i = 0; i < recordListElementQty.Count; i++)
                            {
                                String strFilter2 = String.Format("(ElementTypeQtyID = {0:d}) and (ModelElementTypeID = {1:d})",
                                    recordListElementQty[i].ID, RecordListByModeltype[n].ID);
                                Braletor.BRITETIX.Core.IGSPRecordList recordListQty = iBritetixModelQty_tmp.CreateRecordList(strFilter2);

                                if (recordListQty.Count > 0)
                                {
                                    Braletor.BRITETIX.Core.IGSPRecord recModelQty = iBritetixModelQty.NewRecord();
                                    ModelRecordListQty.Add(recModelQty);

                                    recModelQty.SetAsString("ModelQty", recordListQty[0].GetAsString("ModelQty"));
                                    recModelQty.SetAsString("Remark", recordListQty[0].GetAsString("Remark"));

                                    recModelQty.SetAsInteger("ElementTypeQtyID", recordListElementQty[i].ID);
                                    recModelQty.SetAsInteger("ModelElementTypeID", record.ID);
                                }
                            }
                        }
                    }
                    // The new records are appended in three batches, and empty batches are
                    // skipped.
                    if(ModelRecordList.Count>0)
                        iBritetixModelElementType.Append(ModelRecordList);
                    if(ModelRecordListProp.Count>0)
                        iBritetixModelProp.Append(ModelRecordListProp);
                    if(ModelRecordListQty.Count>0)
                        iBritetixModelQty.Append(ModelRecordListQty);

                    // The imported data is only in memory until the user saves.
                    isModifed = true;
                    isNeedReLoad = true;
                    refreshElement();
                    m_UpdateFamilyCombox = true;

                    // Replaces the family file on disk. m_familyStorage was cleared above, so the
                    // next initFamilyBRITETIX reads this file, and m_UpdateFamilyCombox makes the
                    // drop-down rebuild.
                    System.IO.File.Delete(propBRITETIX);
                    System.IO.File.Move(file2, propBRITETIX);
                    MessageBox.Show(Properties.Resources.metaForm_importsuccessfully, Properties.Resources.metaForm_prompt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                catch (Exception)
                {
                    MessageBox.Show(Properties.Resources.metaForm_versionnotcompatible, Properties.Resources.metaForm_prompt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Moves the shared family panel onto the selected tab, rebuilds both grids with that tab's
        /// filter, and renames column 1: metaForm_referencefamily on tab 2, metaForm_revitfamily on
        /// the others.
        /// </summary>
        void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            tabControl1.TabPages[tabControl1.SelectedIndex].Controls.Add(tableLayoutPanel_Family);
            BindData();
            BindDataProp();
            // Tab 2 draws its drop-down from a different source, so the list must be rebuilt.
            m_UpdateFamilyCombox = true;
            setEnableEdit();
            if (2 == tabControl1.SelectedIndex)
            {
                dataGridViewFamily.Columns[1].HeaderCell.Value = Properties.Resources.metaForm_referencefamily;
            }
            else
            {
                dataGridViewFamily.Columns[1].HeaderCell.Value = Properties.Resources.metaForm_revitfamily;
            }
        }

        /// <summary>
        /// Applies read-only styling when isCustom is set. On tab 0 both grids become read-only and
        /// gray, and the family toolstrip is disabled. On other tabs only columns 2 (_PropValue)
        /// and 5 (_EnumValues) of the property grid stay editable. When isCustom is false, nothing
        /// is changed.
        /// </summary>
        void setEnableEdit()
        {
            if (isCustom && tabControl1.SelectedIndex == 0)
            {
                dataElementProp.EnableHeadersVisualStyles = false;
                dataElementProp.ReadOnly = true;
                dataElementProp.ColumnHeadersDefaultCellStyle.ForeColor = Color.Gray;
                for (int i = 0; i < dataElementProp.Columns.Count; i++)
                {
                    dataElementProp.Columns[i].DefaultCellStyle.ForeColor = Color.Gray;
                }

                dataGridViewFamily.EnableHeadersVisualStyles = false;
                dataGridViewFamily.ReadOnly = true;
                dataGridViewFamily.ColumnHeadersDefaultCellStyle.ForeColor = Color.Gray;
                for (int i = 0; i < dataGridViewFamily.Columns.Count; i++)
                {
                    dataGridViewFamily.Columns[i].DefaultCellStyle.ForeColor = Color.Gray;
                }
                toolStrip_Family.Enabled = false;
            }
            else if(isCustom)
            {
                dataElementProp.ReadOnly = false;
                dataElementProp.EnableHeadersVisualStyles = false;
                dataElementProp.ColumnHeadersDefaultCellStyle.ForeColor = Color.Black;
                for (int i = 0; i < dataElementProp.Columns.Count; i++)
                {
                    if (i == 2 || i == 5)
                    {
                        dataElementProp.Columns[i].HeaderCell.Style.ForeColor = Color.Black;
                        dataElementProp.Columns[i].DefaultCellStyle.ForeColor = Color.Black;
                        dataElementProp.Columns[i].ReadOnly = false;
                    }
                    else
                    {
                        dataElementProp.Columns[i].ReadOnly = true;
                        dataElementProp.Columns[i].HeaderCell.Style.ForeColor = Color.Gray;
                        dataElementProp.Columns[i].DefaultCellStyle.ForeColor = Color.Gray;
                    }
                }

                dataGridViewFamily.EnableHeadersVisualStyles = false;
                dataGridViewFamily.ReadOnly = false;
                dataGridViewFamily.ColumnHeadersDefaultCellStyle.ForeColor = Color.Black;
                for (int i = 0; i < dataGridViewFamily.Columns.Count; i++)
                {
                    dataGridViewFamily.Columns[i].DefaultCellStyle.ForeColor = Color.Black;
                }
                toolStrip_Family.Enabled = true;
            }
        }

        /// <summary>
        /// Commits open edits, then asks about unsaved changes. Yes saves both storages, No closes
        /// without saving, and Cancel keeps the form open. isNeedReLoad is set on Yes and on No.
        /// </summary>
        private void MetaConfigForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            dataGridViewFamily.EndEdit();
            dataElementProp.EndEdit();
            if (isModifed)
            {
                DialogResult rs = MessageBox.Show(Properties.Resources.metaForm_issave, Properties.Resources.metaForm_save, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk);
                if (rs == DialogResult.Yes)
                {
                    this.m_storage.Save();
                    if (null != m_familyStorage)
                        m_familyStorage.Save();
                }
                else if (rs == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                isModifed = false;
                isNeedReLoad = true;
            }
        }

        private void toolStripButton_BtnExpression_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rewrites every Caption in Tool_RevitFamilyProp of a fixed family file, turning spaces
        /// into underscores as LoadFamily_CurDoc does with the names it reads, and saves the result
        /// under a second name. The form's own storages are not touched.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            BRITETIXStorage BRITETIX_EN = new BRITETIXStorage("E:\\Desktop\\src\\Client\\CALMELIOExporter\\x64\\Debug\\RevitFamilyAndProp_EN.BRITETIX");
            BRITETIX_EN.OpenOfPath("E:\\Desktop\\src\\Client\\CALMELIOExporter\\x64\\Debug\\RevitFamilyAndProp_EN.BRITETIX");
            Braletor.BRITETIX.Core.IGSPDatabase iBritetixDatabase_Family = BRITETIX_EN.BRITETIXModel.GetDatabases(0);
            Braletor.BRITETIX.Core.IGSPTable iBritetixTool_RevitFamilyProp = iBritetixDatabase_Family.TableByName("Tool_RevitFamilyProp");

            for (int i = 0; i < iBritetixTool_RevitFamilyProp.RecordCount;i++)
            {
                string sTmp = iBritetixTool_RevitFamilyProp[i].GetAsString("Caption");
                sTmp = sTmp.Replace(' ', '_');
                iBritetixTool_RevitFamilyProp[i].SetAsString("Caption", sTmp);
            }

            BRITETIX_EN.SaveAs("E:\\Desktop\\src\\Client\\CALMELIOExporter\\x64\\Debug\\RevitFamilyAndProp_EN_.BRITETIX");
        }

        /// <summary>
        /// Collects the family names of elements in the active view that have a bounding box, adds
        /// the system-family prefix as LoadFamily_CurDoc does, and stores them without duplicates
        /// in curDoc_familyList. Clearing familyList is enough for the drop-down to pick them up,
        /// because dataElement_CellBeginEdit forces BindCombox on every column-1 edit.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            Autodesk.Revit.DB.FilteredElementCollector collector = new Autodesk.Revit.DB.FilteredElementCollector(m_doc, m_doc.ActiveView.Id);
            IList<Autodesk.Revit.DB.Element> elements = collector.ToElements();
            curDoc_familyList.Clear();
            Autodesk.Revit.DB.View curView = m_doc.ActiveView;
            string sysFamilyHead = Properties.Resources.metaForm_systemfamily;
            foreach (Autodesk.Revit.DB.Element elm in elements)
            {
                // Elements with no model bounding box are left out.
                if (null == elm.get_BoundingBox(null))
                {
                    continue;
                }
                Autodesk.Revit.DB.ElementType elementType = elm.Document.GetElement(elm.GetTypeId()) as Autodesk.Revit.DB.ElementType;
                if (null != elementType)
                {
                    string rvtFamilyName = elementType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME).AsString();
                    if (elm.GetType() == typeof(Autodesk.Revit.DB.Plumbing.Pipe) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Plumbing.FlexPipe) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Floor) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.FootPrintRoof) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.SlabEdge) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Wall) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Architecture.BuildingPad) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.AssemblyInstance) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Mechanical.Duct) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.RoofBase) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.ContFooting) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Mechanical.FlexDuct) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Electrical.CableTray) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Electrical.Wire) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Electrical.Conduit) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Architecture.Railing) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Architecture.Stairs) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.WallSweep) ||
                        elm.GetType() == typeof(Autodesk.Revit.DB.Group))
                    {
                        rvtFamilyName = sysFamilyHead + rvtFamilyName;
                    }

                    if (!curDoc_familyList.Contains(rvtFamilyName))
                        curDoc_familyList.Add(rvtFamilyName);
                }
            }
            if (null != familyList)
                familyList.Clear();
        }
    }
}
