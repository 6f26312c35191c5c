/*
 * Serializes a record grid setting into an XML tree and optionally to an encrypted file. The
 * public Write overloads narrow from file to document to root node; the node overload writes the
 * grid's scalar options, then its record settings and field settings through the other methods
 * here. Cell formats, grid rules and extra property definitions are handed on to
 * GSPDBGridSettingXMLBuilder. Element names use the a:, c: and o: prefixes declared on the root
 * for plain values, collections and objects. Optional collections are written only when non-empty,
 * and the field settings element is dropped again when every entry was skipped.
 */
using System;
using System.Collections.Generic;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    public class GSPDBRecordGridSettingXMLWriter
    {
        /// <summary>
        /// Expects the node that should carry the prefix declarations, normally the document root;
        /// scalar options go in first, then the child collections in a fixed order.
        /// </summary>
        public static void Write(IXMLNode node, GSPDBRecordGridSetting gridSetting)
        {
            // Declares the a, c and o prefixes used by every element name written below.
            node.AddAttribute("xmlns:a").AsString = "attribute";
            node.AddAttribute("xmlns:c").AsString = "collection";
            node.AddAttribute("xmlns:o").AsString = "object";
            node.AddAttribute("Version").AsString = gridSetting.Version;
            XmlHelper.WriteStrToXMLAttr(node, "Description", gridSetting.Description);
            XmlHelper.WriteStrToXMLAttr(node, "Identity", gridSetting.Identity);
            XmlHelper.WriteStrToXMLAttr(node, "Remark", gridSetting.Remark);
            XmlHelper.WriteIntToXML(node, "a:RowCount", gridSetting.RowCount, 0);
            XmlHelper.WriteIntToXML(node, "a:ColCount", gridSetting.ColCount, 0);
            // Row and column dimensions are stored as single strings built by the setting's ToStr
            // methods rather than as child elements.
            XmlHelper.WriteStrToXML(node, "a:RowHeights", gridSetting.RowHeightsToStr(), null);
            XmlHelper.WriteStrToXML(node, "a:ColWidths", gridSetting.ColWidthsToStr(), null);
            XmlHelper.WriteStrToXML(node, "a:MinColWidths", gridSetting.MinColWidthsToStr(), null);
            XmlHelper.WriteStrToXML(node, "a:ColStyles", gridSetting.ColStylesToStr(), null);
            XmlHelper.WriteStrToXML(node, "a:ColIdentitys", gridSetting.ColIdentitysToStr(), null);
            XmlHelper.WriteStrToXML(node, "a:InvalidValueLabel", gridSetting.InvalidValueLabel, null);
            XmlHelper.WriteIntToXML(node, "a:GridLineWidth", gridSetting.GridLineWidth, 0);
            XmlHelper.WriteOleColorToXML(node, "a:GridLineColor", gridSetting.GridLineColor);
            XmlHelper.WriteOleColorToXML(node, "a:GridColor", gridSetting.GridColor);
            XmlHelper.WriteOleColorToXML(node, "a:BoundLineColor", gridSetting.BoundLineColor);
            XmlHelper.WriteBoolToXML(node, "a:ShowAsTree", gridSetting.ShowAsTree, false);
            XmlHelper.WriteBoolToXML(node, "a:Editing", gridSetting.Editing, true);
            XmlHelper.WriteBoolToXML(node, "a:VertLine", gridSetting.VertLine, true);
            XmlHelper.WriteBoolToXML(node, "a:HorzLine", gridSetting.HorzLine, true);
            XmlHelper.WriteBoolToXML(node, "a:RowSizing", gridSetting.RowSizing, false);
            XmlHelper.WriteBoolToXML(node, "a:ColSizing", gridSetting.ColSizing, true);
            XmlHelper.WriteBoolToXML(node, "a:ColMoving", gridSetting.ColMoving, true);
            XmlHelper.WriteBoolToXML(node, "a:AlwaysShowEditor", gridSetting.AlwaysShowEditor, false);
            XmlHelper.WriteBoolToXML(node, "a:RangeSelect", gridSetting.RangeSelect, true);
            XmlHelper.WriteBoolToXML(node, "a:AllowSelectRow", gridSetting.AllowSelectRow, true);
            XmlHelper.WriteBoolToXML(node, "a:AllowSelectCol", gridSetting.AllowSelectCol, true);
            XmlHelper.WriteBoolToXML(node, "a:AllowSelectAll", gridSetting.AllowSelectAll, true);
            XmlHelper.WriteBoolToXML(node, "a:MultiSelection", gridSetting.MultiSelection, true);
            XmlHelper.WriteBoolToXML(node, "a:AutoThemeAdapt", gridSetting.AutoThemeAdapt, true);
            XmlHelper.WriteBoolToXML(node, "a:ReturnKeyAsTab", gridSetting.ReturnKeyAsTab, false);
            XmlHelper.WriteBoolToXML(node, "a:ShowFixedRow", gridSetting.ShowFixedRow, true);
            XmlHelper.WriteBoolToXML(node, "a:CellFilling", gridSetting.CellFilling, false);
            XmlHelper.WriteBoolToXML(node, "a:FixedCellEvent", gridSetting.FixedCellEvent, false);

            XmlHelper.WriteBoolToXML(node, "a:Allow3DStyle", gridSetting.Allow3DStyle, true);
            XmlHelper.WriteBoolToXML(node, "a:AllowCopyPaste", gridSetting.AllowCopyPaste, true);
            XmlHelper.WriteBoolToXML(node, "a:HideEditOnExit", gridSetting.HideEditOnExit, false);
            XmlHelper.WriteBoolToXML(node, "a:BorderStyle", gridSetting.BorderStyle, true);
            XmlHelper.WriteBoolToXML(node, "a:UseBlendColor", gridSetting.UseBlendColor, true);
            XmlHelper.WriteBoolToXML(node, "a:CellFillEditField", gridSetting.CellFillEditField, false);

            XmlHelper.WriteIntToXML(node, "a:FixedRows", gridSetting.FixedRows, 0);
            XmlHelper.WriteIntToXML(node, "a:FixedCols", gridSetting.FixedCols, 0);
            XmlHelper.WriteIntToXML(node, "a:FixedEditRows", gridSetting.FixedEditRows, 0);
            XmlHelper.WriteIntToXML(node, "a:FixedEditCols", gridSetting.FixedEditCols, 0);
            XmlHelper.WriteIntToXML(node, "a:LeftMargin", gridSetting.LeftMargin, 0);
            XmlHelper.WriteIntToXML(node, "a:RightMargin", gridSetting.RightMargin, 0);
            XmlHelper.WriteIntToXML(node, "a:TopMargin", gridSetting.TopMargin, 0);
            XmlHelper.WriteIntToXML(node, "a:BottomMargin", gridSetting.BottomMargin, 0);
            XmlHelper.WriteBoolToXML(node, "a:IgnoreInvalidCell", gridSetting.IgnoreInvalidCell, false);
            XmlHelper.WriteBoolToXML(node, "a:AllowLabelSelection", gridSetting.AllowLabelSelection, false);

            // Extra property definitions are written only when there is at least one.
            if (gridSetting.ExtPropDefs.Count > 0)
            {
                GSPDBGridSettingXMLBuilder.WriteExtPropDefs(node.AddChild("c:ExtPropDefs"), gridSetting.ExtPropDefs);
            }

            // Record settings always get a container element, even when the list is empty.
            WriteRecordSettings(node.AddChild("c:RecordSettings"), gridSetting.RecordSettings);

            // The container is added before writing and removed afterwards if no field setting
            // produced a node, for example when every entry counts as null to IsNullFieldSetting.
            IXMLNode fieldSettingsNode = node.AddChild("c:FieldSettings");

            WriteFieldSettings(fieldSettingsNode, gridSetting.FieldSettings);

            if (fieldSettingsNode.Childs.Count == 0)
            {
                node.Childs.Remove(fieldSettingsNode);
            }
        }

        public static void Write(string fileName, GSPDBRecordGridSetting gridSetting, bool encryptData)
        {
            // Builds a fresh document, fills it and saves it; with encryptData the saved file is
            // then encrypted with File.Encrypt, which uses Windows file system encryption for the
            // current user and throws where that is not supported.
            IXMLDocument document = XMLUtils.Create(true, true);
            Write(document, gridSetting);
            document.SaveToFile(fileName);
            if (encryptData)
            {
                System.IO.File.Encrypt(fileName);
            }
        }

        public static void Write(IXMLDocument xmlDoc, GSPDBRecordGridSetting gridSetting)
        {
            // A document without a root gets an o:RecordGridSetting root; an existing root is
            // written into as it is, so its current attributes and children stay next to the new
            // ones.
            if (xmlDoc.DocumentElement == null)
            {
                xmlDoc.CreateElement("o:RecordGridSetting");
            }
            Write(xmlDoc.DocumentElement, gridSetting);
        }

        public static void WriteFieldSetting(IXMLNode node, GSPDBRecordFieldSetting fieldSetting)
        {
            // Field settings are stored as attributes on their own element, with the CellFormat
            // and ExtPropDefs objects as the only children.
            XmlHelper.WriteIntToXMLAttr(node, "Index", fieldSetting.Index, -1);
            XmlHelper.WriteIntToXMLAttr(node, "DataSourceID", fieldSetting.DataSourceID, 0);
            XmlHelper.WriteIntToXMLAttr(node, "MergeID", fieldSetting.MergeID, 0);
            XmlHelper.WriteStrToXMLAttr(node, "EditFieldName", fieldSetting.EditFieldName);
            XmlHelper.WriteStrToXMLAttr(node, "DisplayExpr", fieldSetting.DisplayExpr);
            XmlHelper.WriteStrToXMLAttr(node, "SaveFieldName", fieldSetting.SaveFieldName);
            XmlHelper.WriteStrToXMLAttr(node, "SaveRule", fieldSetting.SaveRule);
            XmlHelper.WriteStrToXMLAttr(node, "NullValDisplayStr", fieldSetting.NullValDisplayStr);
            XmlHelper.WriteStrToXMLAttr(node, "ExtData", fieldSetting.ExtData);
            XmlHelper.WriteBoolToXMLAttr(node, "EditTextIsDisplayText", fieldSetting.EditTextIsDisplayText, true);
            XmlHelper.WriteBoolToXMLAttr(node, "IsPasswordChar", fieldSetting.IsPasswordChar, false);
            XmlHelper.WriteStrToXMLAttr(node, "EditorName", fieldSetting.EditorName);
            XmlHelper.WriteStrToXMLAttr(node, "CellIdentity", fieldSetting.CellIdentity);
            XmlHelper.WriteStrToXMLAttr(node, "VisibleCondition", fieldSetting.VisibleCondition);
            // The cell format is written only when it differs from the default format with
            // automatic horizontal alignment.
            if (!ConfigurationHelper.IsDefaultCellFormat(fieldSetting.CellFormat, BRITETIXHorzAlignment.haAuto))
            {
                GSPDBGridSettingXMLBuilder.WriteCellFormat(node.AddChild("o:CellFormat"), fieldSetting.CellFormat);
            }

            if (fieldSetting.ExtPropDefs.Count > 0)
            {
                GSPDBGridSettingXMLBuilder.WriteExtPropDefs(node.AddChild("c:ExtPropDefs"), fieldSetting.ExtPropDefs);
            }
        }

        public static void WriteFieldSettings(IXMLNode node, GSPDBRecordFieldSettings fieldSettings)
        {
            for (int i = 0; i < fieldSettings.Count; i++)
            {
                // Entries that IsNullFieldSetting rejects are skipped, so the output can hold
                // fewer elements than Count.
                if (ConfigurationHelper.IsNullFieldSetting(fieldSettings[i])) { continue; }
                WriteFieldSetting(node.AddChild("o:FieldSetting"), fieldSettings[i]);
            }
        }

        public static void WriteGridRules(IXMLNode node, GSPDBRecordGridRules gridRules)
        {
            for (int i = 0; i < gridRules.Count; i++)
            {
                IXMLNode gridRuleNode = node.AddChild("o:GridRule");
                // Each rule gets its RuleType attribute here, as text from GridRuleTypeToStr,
                // before the builder writes the rest of the rule.
                gridRuleNode.AddAttribute("RuleType").AsString = ConfigurationHelper.GridRuleTypeToStr(gridRules[i].RuleType);
                GSPDBGridSettingXMLBuilder.WriteGridRule(gridRuleNode, gridRules[i]);
            }
        }

        public static void WriteRecordSetting(IXMLNode node, GSPDBRecordSetting recordSetting)
        {
            // The referenced database and table names are child elements; the rules collection is
            // added only when non-empty.
            XmlHelper.WriteStrToXML(node, "a:RefDatabaseName", recordSetting.RefDatabaseName);
            XmlHelper.WriteStrToXML(node, "a:RefTableName", recordSetting.RefTableName);
            if (recordSetting.Rules.Count > 0)
            {
                WriteGridRules(node.AddChild("c:Rules"), recordSetting.Rules);
            }
        }

        public static void WriteRecordSettings(IXMLNode node, GSPDBRecordSettings recordSettings)
        {
            // Writes one element per record setting in list order, skipping none.
            for (int i = 0; i < recordSettings.Count; i++)
            {
                WriteRecordSetting(node.AddChild("o:RecordSetting"), recordSettings[i]);
            }
        }
    }
}
