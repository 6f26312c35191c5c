/*
 * Loads a record-grid configuration from XML into a GSPDBRecordGridSetting, starting from a file
 * path, a loaded document or a single element. The file overload checks that the file exists and
 * loads it. The document overload picks the element to read, and the element overload does the
 * actual work: it checks the element name and stores the Version attribute in the static
 * GSPDBGridSettingXMLBuilder.GOldVersion. It then reads scalar values, options, extension
 * properties, record settings and field settings. Nearly every branch compares that shared version
 * against fixed version strings to pick an older or newer layout, so the sub-readers depend on the
 * element-level Read having set it first.
 */
using System;
using System.Linq;
using System.IO;
using System.Drawing;
using Braletor.BRITETIX.Core;
using System.Collections;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
	/// <summary>
	/// 记录类数据网格配置信息XML读取类。
	/// </summary>
	public class GSPDBRecordGridSettingXMLReader
	{
		/// <summary>
		/// Turns a legacy option set, stored as the integer value of the a:Options node, into the
		/// individual boolean properties. The integer and the option enum type go to ReadOptionSet,
		/// which returns an ArrayList of options. Each property below is then true only when its
		/// option appears in that list.
		/// </summary>
		public static void ReadOldVertionOptions(IXMLNode node, GSPDBRecordGridSetting gridSetting)
		{
            ArrayList optionSet = GSPDBGridSettingXMLReader.ReadOptionSet(node.AsInteger, typeof(BRITETIXGridOption));
            // Options that did not exist before a given version are switched on for files older
            // than that version, matching the true fallbacks the element-based branch in Read uses
            // for them. Example: a file of version 1.0.15 is below all three thresholds and gets
            // ggo3DStyle, ggoBorderStyle and ggoUseBlendColor added, while a 1.0.18 file gets only
            // the last two.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.17"))
            {
				optionSet.Add(BRITETIXGridOption.ggo3DStyle);
            }
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.20"))
            {
            	optionSet.Add(BRITETIXGridOption.ggoBorderStyle);
            }
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.0.2"))
            {
            	optionSet.Add(BRITETIXGridOption.ggoUseBlendColor);
            }
            // Any option missing from the list becomes false, including ones with no version
            // fill-in above, such as ggoCellFillEditField.
            gridSetting.ShowAsTree = optionSet.Contains(BRITETIXGridOption.ggoShowAsTree);
            gridSetting.Editing = optionSet.Contains(BRITETIXGridOption.ggoEditing);
            gridSetting.VertLine = optionSet.Contains(BRITETIXGridOption.ggoVertLine);
            gridSetting.HorzLine = optionSet.Contains(BRITETIXGridOption.ggoHorzLine);
            gridSetting.RowSizing = optionSet.Contains(BRITETIXGridOption.ggoRowSizing);
            gridSetting.ColSizing = optionSet.Contains(BRITETIXGridOption.ggoColSizing);
            gridSetting.ColMoving = optionSet.Contains(BRITETIXGridOption.ggoColMoving);
            gridSetting.AlwaysShowEditor = optionSet.Contains(BRITETIXGridOption.ggoAlwaysShowEditor);
            gridSetting.RangeSelect = optionSet.Contains(BRITETIXGridOption.ggoRangeSelect);
            gridSetting.AllowSelectRow = optionSet.Contains(BRITETIXGridOption.ggoAllowSelectRow);
            gridSetting.AllowSelectCol = optionSet.Contains(BRITETIXGridOption.ggoAllowSelectCol);
            gridSetting.AllowSelectAll = optionSet.Contains(BRITETIXGridOption.ggoAllowSelectAll);
            gridSetting.MultiSelection = optionSet.Contains(BRITETIXGridOption.ggoMultiSelection);
            gridSetting.AutoThemeAdapt = optionSet.Contains(BRITETIXGridOption.ggoAutoThemeAdapt);
            gridSetting.ReturnKeyAsTab = optionSet.Contains(BRITETIXGridOption.ggoReturnKeyAsTab);
            gridSetting.ShowFixedRow = optionSet.Contains(BRITETIXGridOption.ggoShowFixedRow);
            gridSetting.CellFilling = optionSet.Contains(BRITETIXGridOption.ggoCellFilling);
            gridSetting.FixedCellEvent = optionSet.Contains(BRITETIXGridOption.ggoFixedCellEvent);
			gridSetting.Allow3DStyle = optionSet.Contains(BRITETIXGridOption.ggo3DStyle);
            gridSetting.HideEditOnExit = optionSet.Contains(BRITETIXGridOption.ggoHideEditOnExit);
			gridSetting.BorderStyle = optionSet.Contains(BRITETIXGridOption.ggoBorderStyle);
			gridSetting.UseBlendColor = optionSet.Contains(BRITETIXGridOption.ggoUseBlendColor);
			gridSetting.CellFillEditField  = optionSet.Contains(BRITETIXGridOption.ggoCellFillEditField);
		}
        /// <summary>
		/// 读取数据网格配置信息节点的数据设置节点值。
		/// </summary>
		/// <param name="node">
		/// 数据网格配置信息节点。
		/// </param>
		/// <param name="gridSetting">
		/// 数据网格配置信息对象。
		/// </param>
		public static void Read(IXMLNode node, GSPDBRecordGridSetting gridSetting)
		{
            // Both names are lower-cased, so the match ignores case; any other element raises a
            // configuration exception before gridSetting is touched.
            if (!node.Name.ToLower().Equals("o:RecordGridSetting".ToLower()))
                throw new BRITETIXConfigurationException(Strings.SInvalidXMLNode);
            // DesignState is switched on before any value is applied and is not switched back
            // anywhere in this method.
            gridSetting.DesignState = true;
            // GOldVersion is static and shared by every reader in this class. If the Version
            // attribute is missing, the value left by the previous read stays in place, and all
            // version checks below follow that earlier file.
            if (node.HasAttribute("Version"))
                GSPDBGridSettingXMLBuilder.GOldVersion = node.Attributes["Version"].AsString;
			// Name and Description both write to Description; when both attributes are present,
			// Description wins because it is read second.
			if(node.HasAttribute("Name"))
				gridSetting.Description = node.Attributes["Name"].AsString;
			if(node.HasAttribute("Description"))
				gridSetting.Description = node.Attributes["Description"].AsString;
			if(node.HasAttribute("Identity"))
				gridSetting.Identity = node.Attributes["Identity"].AsString;
			if(node.HasAttribute("Remark"))
				gridSetting.Remark	= node.Attributes["Remark"].AsString;
			// Counts are zeroed and field settings cleared before the new values are read, so
			// field settings from a previously loaded configuration are not carried into this one.
			gridSetting.RowCount = 0;
            gridSetting.ColCount = 0;
            gridSetting.FieldSettings.Clear();
			gridSetting.InvalidValueLabel = XmlHelper.ReadStrFromXML(node, "a:InvalidValueLabel");
            gridSetting.RowCount = XmlHelper.ReadIntFromXML(node, "a:RowCount");
            gridSetting.ColCount = XmlHelper.ReadIntFromXML(node, "a:ColCount");
            gridSetting.FixedRows = XmlHelper.ReadIntFromXML(node, "a:FixedRows");
            gridSetting.FixedCols = XmlHelper.ReadIntFromXML(node, "a:FixedCols");
            gridSetting.FixedEditRows = XmlHelper.ReadIntFromXML(node, "a:FixedEditRows");
            gridSetting.FixedEditCols = XmlHelper.ReadIntFromXML(node, "a:FixedEditCols");
            // Files older than 2.1.2 store one horizontal and one vertical margin, so each value
            // is copied to both sides. Example: CellHorzMargin 3 gives LeftMargin 3 and
            // RightMargin 3.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.1.2"))
            {
                gridSetting.LeftMargin = XmlHelper.ReadIntFromXML(node, "a:CellHorzMargin");
                gridSetting.RightMargin = XmlHelper.ReadIntFromXML(node, "a:CellHorzMargin");
                gridSetting.TopMargin = XmlHelper.ReadIntFromXML(node, "a:CellVertMargin");
                gridSetting.BottomMargin = XmlHelper.ReadIntFromXML(node, "a:CellVertMargin");
            }
            else
            {
                gridSetting.LeftMargin = XmlHelper.ReadIntFromXML(node, "a:LeftMargin");
                gridSetting.RightMargin = XmlHelper.ReadIntFromXML(node, "a:RightMargin");
                gridSetting.TopMargin = XmlHelper.ReadIntFromXML(node, "a:TopMargin");
                gridSetting.BottomMargin = XmlHelper.ReadIntFromXML(node, "a:BottomMargin");
            }
            
            gridSetting.IgnoreInvalidCell = XmlHelper.ReadBoolFromXML(node, "a:IgnoreInvalidCell");
            // Unlike most neighbouring reads, these calls pass an explicit third argument, e.g. 1
            // for the line width and Silver for the line colour.
            gridSetting.GridLineWidth = XmlHelper.ReadIntFromXML(node, "a:GridLineWidth",1);
            gridSetting.GridLineColor = XmlHelper.ReadOleColorFromXML(node, "a:GridLineColor", Color.Silver);
            gridSetting.GridColor = XmlHelper.ReadOleColorFromXML(node, "a:GridColor", SystemColors.Window);
            gridSetting.BoundLineColor = XmlHelper.ReadOleColorFromXML(node, "a:BoundLineColor", Color.Black);
            gridSetting.AllowLabelSelection = XmlHelper.ReadBoolFromXML(node, "a:AllowLabelSelection");
            gridSetting.AllowCopyPaste = XmlHelper.ReadBoolFromXML(node, "a:AllowCopyPaste", true);
            // Row heights, column widths and minimum widths arrive as single strings, which the
            // setting object parses itself.
            gridSetting.LoadRowHeightsFromStr(XmlHelper.ReadStrFromXML(node, "a:RowHeights"));
            gridSetting.LoadColWidthsFromStr(XmlHelper.ReadStrFromXML(node, "a:ColWidths"));
            gridSetting.LoadMinColWidthsFromStr(XmlHelper.ReadStrFromXML(node, "a:MinColWidths"));
            // ColStyles exist only in files from 1.0.9 onward and ColIdentitys only from 1.0.10;
            // older files skip those elements entirely.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) >= BRITETIXHelper.EvaluateVersion("1.0.9"))
            {
                gridSetting.LoadColStylesFromStr(XmlHelper.ReadStrFromXML(node, "a:ColStyles"));
            }
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) >= BRITETIXHelper.EvaluateVersion("1.0.10"))
            {
                gridSetting.LoadColIdentitysFromStr(XmlHelper.ReadStrFromXML(node, "a:ColIdentitys"));
            }

            //老的版本的GSPCellSuitType.cstSuitRowHeight等同于新版本的GSPCellSuitType.cstSuitColWidth（老版本还没有新版GSPCellSuitType.cstSuitRowHeigh），需要转一下
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.14"))
            {
                // The loop runs over the ColCount just read from this file.
                for (int i = 0; i < gridSetting.ColCount; i++)
                {
                    if (gridSetting.GetColStyles(i) == BRITETIXCellSuitType.cstSuitRowHeight)
                        gridSetting.SetColStyles(i, BRITETIXCellSuitType.cstSuitColWidth);
                }
            }

            //老的版本的GSPCellSuitType.cstSuitColWidth等同于新版本的GSPCellSuitType.cstFitColWidth，需要转一下
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.1.1"))
            {
                // This conversion runs after the one above, so the two chain. Example: in a 1.0.12
                // file a column styled cstSuitRowHeight becomes cstSuitColWidth in the first loop.
                // Because 1.0.12 is also below 2.1.1, it then becomes cstFitColWidth here.
                for (int i = 0; i < gridSetting.ColCount; i++)
                {
                    if (gridSetting.GetColStyles(i) == BRITETIXCellSuitType.cstSuitColWidth)
                        gridSetting.SetColStyles(i, BRITETIXCellSuitType.cstFitColWidth);
                }
            }
            
            // The presence of an a:Options child decides the option format. When it exists, the
            // per-option elements in the else branch are not read at all.
            IXMLNode Subnode = node.FindSingleChildByName("a:Options");
            if ( Subnode!= null)
            {
                ReadOldVertionOptions(Subnode, gridSetting);
            }
            else 
            {
                // Element-based options: those given a true argument here come out true when this
                // method reads them, unlike ShowAsTree, RowSizing and others read without one.
                gridSetting.ShowAsTree = XmlHelper.ReadBoolFromXML(node, "a:ShowAsTree");
                gridSetting.Editing = XmlHelper.ReadBoolFromXML(node, "a:Editing",true);
                gridSetting.VertLine = XmlHelper.ReadBoolFromXML(node, "a:VertLine", true);
                gridSetting.HorzLine = XmlHelper.ReadBoolFromXML(node, "a:HorzLine", true);
                gridSetting.RowSizing = XmlHelper.ReadBoolFromXML(node, "a:RowSizing");
                gridSetting.ColSizing = XmlHelper.ReadBoolFromXML(node, "a:ColSizing", true);
                gridSetting.ColMoving = XmlHelper.ReadBoolFromXML(node, "a:ColMoving", true);
                gridSetting.AlwaysShowEditor = XmlHelper.ReadBoolFromXML(node, "a:AlwaysShowEditor");
                gridSetting.RangeSelect = XmlHelper.ReadBoolFromXML(node, "a:RangeSelect", true);
                gridSetting.AllowSelectRow = XmlHelper.ReadBoolFromXML(node, "a:AllowSelectRow", true);
                gridSetting.AllowSelectCol = XmlHelper.ReadBoolFromXML(node, "a:AllowSelectCol", true);
                gridSetting.AllowSelectAll = XmlHelper.ReadBoolFromXML(node, "a:AllowSelectAll", true);
                gridSetting.MultiSelection = XmlHelper.ReadBoolFromXML(node, "a:MultiSelection", true);
                gridSetting.AutoThemeAdapt = XmlHelper.ReadBoolFromXML(node, "a:AutoThemeAdapt", true);
                gridSetting.ReturnKeyAsTab = XmlHelper.ReadBoolFromXML(node, "a:ReturnKeyAsTab");
                gridSetting.ShowFixedRow = XmlHelper.ReadBoolFromXML(node, "a:ShowFixedRow", true);
                gridSetting.CellFilling = XmlHelper.ReadBoolFromXML(node, "a:CellFilling");
                gridSetting.FixedCellEvent = XmlHelper.ReadBoolFromXML(node, "a:FixedCellEvent");
    			gridSetting.Allow3DStyle = XmlHelper.ReadBoolFromXML(node, "a:Allow3DStyle", true);
                gridSetting.HideEditOnExit = XmlHelper.ReadBoolFromXML(node, "a:HideEditOnExit");
    			gridSetting.BorderStyle = XmlHelper.ReadBoolFromXML(node, "a:BorderStyle", true);
    			gridSetting.UseBlendColor = XmlHelper.ReadBoolFromXML(node, "a:UseBlendColor", true);
    			gridSetting.CellFillEditField  = XmlHelper.ReadBoolFromXML(node, "a:CellFillEditField", false);
            }
			// Extension property definitions are parsed by the shared builder into the grid's
			// ExtPropDefs collection.
			Subnode = node.FindSingleChildByName("c:ExtPropDefs"); 
			if(Subnode != null)
			{
				GSPDBGridSettingXMLBuilder.ReadExtPropDefs(Subnode, gridSetting.ExtPropDefs);
			}
			Subnode = node.FindSingleChildByName("c:RecordSettings");
			if(Subnode != null)
			{
                // ReadRecordSettings clears the collection and rebuilds it from the
                // o:RecordSetting children.
                ReadRecordSettings(Subnode, gridSetting.RecordSettings);
			}
			Subnode = node.FindSingleChildByName("c:FieldSettings");
			if(Subnode != null)
			{
                // Field settings are read after the options and record settings, and their
                // placement depends on the version stored above (see ReadFieldSettings).
                ReadFieldSettings(Subnode, gridSetting.FieldSettings);
			}

			//2004-03-24添加GridRules兼容旧版本
			if(BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.16"))
			{
				// Files older than 1.0.16 keep one table reference and its rules directly on the
				// grid element. Any record settings read above are therefore discarded and
				// replaced by a single record setting built from those elements.
				gridSetting.RecordSettings.Clear();
				// Insert(-1) returns the new record setting, which the following lines fill.
				GSPDBRecordSetting recordSetting = gridSetting.RecordSettings.Insert(-1);
				recordSetting.RefDatabaseName = XmlHelper.ReadStrFromXML(node, "a:RefDatabaseName");
                recordSetting.RefTableName = XmlHelper.ReadStrFromXML(node, "a:RefTableName");
				Subnode = node.FindSingleChildByName("c:Rules");
                if (Subnode != null)
				{
                    ReadGridRules(Subnode, recordSetting.Rules);
				}
			}
		}
		///<summary>
		/// 读取指定文件中的数据网格配置信息。
		///</summary>
		///<param name="fileName">
		/// 文件的名称。
		///</param>
		///<param name="gridSetting">
		/// 在其中读取数据网格配置信息的数据网格配置信息对象。
		///</param> 
        public static void Read(string fileName, GSPDBRecordGridSetting gridSetting)
		{
            // The document object is created before the existence check; a missing file raises a
            // configuration exception whose message includes the file name.
            IXMLDocument xmlDoc = XMLUtils.Create(false);
            if (!File.Exists(fileName))
            {
                throw new BRITETIXConfigurationException(
                    string.Format(Strings.SFileNotExist, fileName));
            }
			//读XML文件
			xmlDoc.LoadFromFile(fileName);
            // Hands over to the document overload, which chooses the element to read.
            Read(xmlDoc, gridSetting);
		}
		///<summary>
		/// 读取XMLDocument中的数据网格配置信息。
		///</summary>
		///<param name="xmlDoc">
		/// 要读取的XMLDocument（文档名，非XSL文件名）。
		///</param>
		///<param name="gridSetting">
		/// 在其中读取数据网格配置信息的数据网格配置信息对象。
		///</param>
        public static void Read(IXMLDocument xmlDoc, GSPDBRecordGridSetting gridSetting)
		{
			// A null document or one without a root element is rejected before any setting is
			// changed.
			if(xmlDoc == null || xmlDoc.DocumentElement == null)
				throw new BRITETIXConfigurationException(Strings.SNeedXMLNode);
			// With a c:RecordGridSettings wrapper as root, only its first child is read and any
			// further children are ignored; otherwise the root itself must be the
			// o:RecordGridSetting element.
			if(xmlDoc.DocumentElement.Name.ToLower().Equals("c:RecordGridSettings".ToLower()))
			{
				if(xmlDoc.DocumentElement.Childs[0] == null)
					throw new BRITETIXConfigurationException(Strings.SInvalidXMLNode);
				Read(xmlDoc.DocumentElement.Childs[0], gridSetting);
			}
			else
				Read(xmlDoc.DocumentElement, gridSetting);
		}
		/// <summary>
		/// From version 2.2.3 onward the values are attributes of the o:FieldSetting element;
		/// before that they are child elements. EditorName is read only in the attribute form, so
		/// older files leave it unchanged. The shared GOldVersion must already hold the file's
		/// version when this is called.
		/// </summary>
		public static void ReadFieldSetting(IXMLNode node, GSPDBRecordFieldSetting fieldSetting)
		{
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.3"))
            {
                fieldSetting.DataSourceID = XmlHelper.ReadIntFromXML(node, "a:DataSourceID");
                fieldSetting.MergeID = XmlHelper.ReadIntFromXML(node, "a:MergeID");
                fieldSetting.EditFieldName = XmlHelper.ReadStrFromXML(node, "a:EditFieldName");
                fieldSetting.DisplayExpr = XmlHelper.ReadStrFromXML(node, "a:DisplayExpr");
                fieldSetting.SaveFieldName = XmlHelper.ReadStrFromXML(node, "a:SaveFieldName");
                fieldSetting.SaveRule = XmlHelper.ReadStrFromXML(node, "a:SaveRule");
                fieldSetting.NullValDisplayStr = XmlHelper.ReadStrFromXML(node, "a:NullValDisplayStr");
                fieldSetting.ExtData = XmlHelper.ReadStrFromXML(node, "a:ExtData");
                fieldSetting.EditTextIsDisplayText = XmlHelper.ReadBoolFromXML(node, "a:EditTextIsDisplayText",
                                                                               true);
                fieldSetting.IsPasswordChar = XmlHelper.ReadBoolFromXML(node, "a:IsPasswordChar");
                fieldSetting.CellIdentity = XmlHelper.ReadStrFromXML(node, "a:CellIdentity");
                fieldSetting.VisibleCondition = XmlHelper.ReadStrFromXML(node, "a:VisibleCondition");
            }
            else
            {
                fieldSetting.DataSourceID = XmlHelper.ReadIntFromXMLAttr(node, "DataSourceID");
                fieldSetting.MergeID = XmlHelper.ReadIntFromXMLAttr(node, "MergeID");
                fieldSetting.EditFieldName = XmlHelper.ReadStrFromXMLAttr(node, "EditFieldName");
                fieldSetting.DisplayExpr = XmlHelper.ReadStrFromXMLAttr(node, "DisplayExpr");
                fieldSetting.SaveFieldName = XmlHelper.ReadStrFromXMLAttr(node, "SaveFieldName");
                fieldSetting.SaveRule = XmlHelper.ReadStrFromXMLAttr(node, "SaveRule");
                fieldSetting.NullValDisplayStr = XmlHelper.ReadStrFromXMLAttr(node, "NullValDisplayStr");
                fieldSetting.ExtData = XmlHelper.ReadStrFromXMLAttr(node, "ExtData");
                fieldSetting.EditTextIsDisplayText = XmlHelper.ReadBoolFromXMLAttr(node, "EditTextIsDisplayText",
                                                                               true);
                fieldSetting.IsPasswordChar = XmlHelper.ReadBoolFromXMLAttr(node, "IsPasswordChar",false);
                fieldSetting.EditorName = XmlHelper.ReadStrFromXMLAttr(node, "EditorName");
                fieldSetting.CellIdentity = XmlHelper.ReadStrFromXMLAttr(node, "CellIdentity");
                fieldSetting.VisibleCondition = XmlHelper.ReadStrFromXMLAttr(node, "VisibleCondition");
            }
	 		
			// The optional o:CellFormat child is parsed by the shared builder into the field's
			// CellFormat.
			IXMLNode Subnode = node.FindSingleChildByName("o:CellFormat");
			if(Subnode != null)
			{
				GSPDBGridSettingXMLBuilder.ReadCellFormat(Subnode, fieldSetting.CellFormat);
			}
			// Files older than 1.0.7 stored display expressions without a leading '=', so one is
			// prefixed. Example: "A+B" becomes "=A+B"; null or empty expressions are left as they
			// are. This runs after the version branch above, so it applies to the value just read.
			if(BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < 
				BRITETIXHelper.EvaluateVersion("1.0.7"))
			{
				if (!string.IsNullOrEmpty(fieldSetting.DisplayExpr))
					fieldSetting.DisplayExpr = '=' + fieldSetting.DisplayExpr;
			}
			//新增的字段设置的扩展属性兼容旧版本的设置文件
			Subnode = node.FindSingleChildByName("c:ExtPropDefs");
			// Field-level extension properties are read only when the c:ExtPropDefs child exists;
			// otherwise ExtPropDefs is not touched.
			if(Subnode != null)
			{	
				GSPDBGridSettingXMLBuilder.ReadExtPropDefs(Subnode, fieldSetting.ExtPropDefs);
			}
		}
		/// <summary>
		/// Before 2.2.2 the child's position selects the target, so non-FieldSetting children still
		/// use up an index. Example: children [o:FieldSetting, other, o:FieldSetting] fill
		/// fieldSettings[0] and fieldSettings[2]. From 2.2.2 onward, each element's Index attribute
		/// selects the target instead.
		/// </summary>
		public static void ReadFieldSettings(IXMLNode node, GSPDBRecordFieldSettings fieldSettings)
		{
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.2"))
            {
                for (int i = 0; i < node.Childs.Count; i++)
                {
                    if (node.Childs[i].Name.ToLower().Equals("o:FieldSetting".ToLower()))
                        ReadFieldSetting(node.Childs[i], fieldSettings[i]);
                }
            }
            else
            {
                int index;
                for (int i = 0; i < node.Childs.Count; i++)
                {
                    if (node.Childs[i].Name.ToLower().Equals("o:FieldSetting".ToLower()))
                    {
                        // In the newer format every o:FieldSetting element is expected to carry an
                        // Index attribute; its integer value picks the field setting to fill.
                        index = node.Childs[i].Attributes["Index"].AsInteger;
                        ReadFieldSetting(node.Childs[i], fieldSettings[index]);
                    }
                }
            }
		}
		///<summary>
		/// 读取数据网格配置信息节点的业务规则设置子节点值。
		///</summary>
		///<param name="node">
		/// 数据网格配置信息节点的业务规则设置子节点。
		///</param>
		///<param name="gridRules">
		/// 业务规则设置对象。
		///</param>
		public static void ReadGridRules(IXMLNode node, GSPDBRecordGridRules gridRules)
		{
			// The rules are cleared before the null check, so a null node leaves an empty rule
			// collection.
			gridRules.Clear();
			if(node == null)
				return;
			for(int i = 0; i < node.Childs.Count; i++)
			{
				IXMLNode subNode = node.Childs[i];
				if(subNode.Name.ToLower().Equals("o:GridRule".ToLower()))
				{
					// The RuleType attribute is converted to the rule type enum. Insert(-1,
					// ruleType) creates a rule of that type, which ReadGridRule then fills from
					// the same element.
					BRITETIXGridRuleType ruleType = ConfigurationHelper.StrToGridRuleType(subNode.Attributes["RuleType"].AsString);
					GSPDBGridSettingXMLBuilder.ReadGridRule(subNode, gridRules.Insert(-1, ruleType));
				}
			}
		}
		///<summary>
		/// 读取数据网格配置信息节点的一个记录设置子节点的信息。
		///</summary>
		///<param name="node">
		/// 数据网格配置信息节点的一个记录设置子节点。
		///</param>
		///<param name="recordSetting">
		/// 记录设置对象。
		///</param>
		public static void ReadRecordSetting(IXMLNode node, GSPDBRecordSetting recordSetting)
		{
            // The table reference is always overwritten. ReadGridRules runs only when a c:Rules
            // child exists; without one, Rules keeps whatever it already held.
            recordSetting.RefDatabaseName = XmlHelper.ReadStrFromXML(node, "a:RefDatabaseName");
            recordSetting.RefTableName = XmlHelper.ReadStrFromXML(node, "a:RefTableName");
			IXMLNode subNode = node.FindSingleChildByName("c:Rules");
			if(subNode != null)
			{
				ReadGridRules(subNode, recordSetting.Rules);
			}
		}
		///<summary>
		/// 读取数据网格配置信息节点的记录设置子节点值。
		///</summary>
		///<param name="node">
		/// 数据网格配置信息节点的记录设置子节点。
		///</param>
		///<param name="recordSettings">
		/// 多表记录组合设置对象。
		///</param>
		public static void ReadRecordSettings(IXMLNode node, GSPDBRecordSettings recordSettings)
		{
			// The collection is emptied first, and one record setting is then added per
			// o:RecordSetting child in document order; children with other names are skipped.
			recordSettings.Clear();
			for(int i = 0; i < node.Childs.Count; i++)
			{
				if(node.Childs[i].Name.ToLower().Equals("o:RecordSetting".ToLower()))
				{
					ReadRecordSetting(node.Childs[i], recordSettings.Insert(-1));
				}
			}
        }
		
	}
}
