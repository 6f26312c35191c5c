/*
 * Turns a grid setting into a .GSF XML tree. The file overload creates a document, the document
 * overload supplies an o:GridSetting root when there is none, and the node overload writes
 * everything else. The node overload first declares the a:, c: and o: prefixes, then writes the
 * scalar options as a:* elements, then the collections. The collection writers walk columns, title
 * rows, filter rows and table settings down to single cells. Extension property definitions, grid
 * rule bodies and cell formats are written by GSPDBGridSettingXMLBuilder. Cells the
 * ConfigurationHelper checks report as null are skipped, and the cell's position is kept in its
 * Index attribute.
 */
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// Writes a GSPDBGridSetting as a .GSF XML document in the current format, the one
    /// GSPDBGridSettingXMLReader reads for version 2.2.3: options as a:* elements, cells as
    /// attributes with an Index, cell formats and extension properties as child nodes.
    /// </summary>
    public class GSPDBGridSettingXMLWriter
    {
        public static void Write(IXMLNode node, GSPDBGridSetting gridSetting)
        {
            // The three prefix declarations go on the node before any a:, c: or o: element is
            // added below it. Their values are these plain strings, not URIs.
            node.AddAttribute("xmlns:a").AsString = "attribute";
            node.AddAttribute("xmlns:c").AsString = "collection";
            node.AddAttribute("xmlns:o").AsString = "object";
            // Version is set directly through AddAttribute, while the other root strings go
            // through XmlHelper.
            node.AddAttribute("Version").AsString = gridSetting.Version;
            XmlHelper.WriteStrToXMLAttr(node, "Description", gridSetting.Description);
            XmlHelper.WriteStrToXMLAttr(node, "Identity", gridSetting.Identity);
            XmlHelper.WriteStrToXMLAttr(node, "Remark", gridSetting.Remark);
            // Each XmlHelper call passes a default value along with the setting, for example 0 for
            // the fixed counts and margins, 1 for GridLineWidth and -1 for the image indexes.
            XmlHelper.WriteIntToXML(node, "a:FixedCols", gridSetting.FixedCols, 0);
            XmlHelper.WriteIntToXML(node, "a:FixedEditRows", gridSetting.FixedEditRows, 0);
            XmlHelper.WriteIntToXML(node, "a:FixedEditCols", gridSetting.FixedEditCols, 0);
            XmlHelper.WriteIntToXML(node, "a:LeftMargin", gridSetting.LeftMargin, 0);
            XmlHelper.WriteIntToXML(node, "a:RightMargin", gridSetting.RightMargin, 0);
            XmlHelper.WriteIntToXML(node, "a:TopMargin", gridSetting.TopMargin, 0);
            XmlHelper.WriteIntToXML(node, "a:BottomMargin", gridSetting.BottomMargin, 0);
            XmlHelper.WriteStrToXML(node, "a:InvalidValueLabel", gridSetting.InvalidValueLabel, null);
            XmlHelper.WriteIntToXML(node, "a:GridLineWidth", gridSetting.GridLineWidth, 1);
            XmlHelper.WriteOleColorToXML(node, "a:GridLineColor", gridSetting.GridLineColor);
            XmlHelper.WriteOleColorToXML(node, "a:GridColor", gridSetting.GridColor);
            XmlHelper.WriteOleColorToXML(node, "a:BoundLineColor", gridSetting.BoundLineColor);
            XmlHelper.WriteBoolToXML(node, "a:AllowSort", gridSetting.AllowSort, false);
            XmlHelper.WriteBoolToXML(node, "a:AllowCopyPaste", gridSetting.AllowCopyPaste, true);
            XmlHelper.WriteStrToXML(node, "a:SortFieldNames", gridSetting.SortFieldNames, null);
            XmlHelper.WriteIntToXML(node, "a:AscImageIndex", gridSetting.AscImageIndex, -1);
            XmlHelper.WriteIntToXML(node, "a:DescImageIndex", gridSetting.DescImageIndex, -1);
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
            XmlHelper.WriteBoolToXML(node, "a:HideEditOnExit", gridSetting.HideEditOnExit, false);
            XmlHelper.WriteBoolToXML(node, "a:BorderStyle", gridSetting.BorderStyle, true);
            XmlHelper.WriteBoolToXML(node, "a:UseBlendColor", gridSetting.UseBlendColor, true);
            XmlHelper.WriteBoolToXML(node, "a:CellFillEditField", gridSetting.CellFillEditField, false);
            XmlHelper.WriteBoolToXML(node, "a:TotalRowAtFooter", gridSetting.TotalRowAtFooter, true);
            // The c:ExtPropDefs child exists only when there are definitions. The four collection
            // nodes below are added even when their collections are empty.
            if (gridSetting.ExtPropDefs.Count > 0)
                GSPDBGridSettingXMLBuilder.WriteExtPropDefs(node.AddChild("c:ExtPropDefs"), gridSetting.ExtPropDefs);
            WriteColSettings(node.AddChild("c:ColSettings"), gridSetting.ColSettings);
            WriteTitleRows(node.AddChild("c:TitleRows"), gridSetting.TitleRows);
            WriteFilterRows(node.AddChild("c:FilterRows"), gridSetting.FilterRows);
            WriteTableSettings(node.AddChild("c:TableSettings"), gridSetting.TableSettings);
        }

        /// <summary>
        /// encryptData applies System.IO.File.Encrypt to the saved file. That is Windows
        /// file-system encryption for the current account, so the XML text itself is written
        /// unchanged.
        /// </summary>
        public static void Write(string fileName, GSPDBGridSetting gridSetting, bool encryptData)
        {
            IXMLDocument document = XMLUtils.Create(true, true);
            Write(document, gridSetting);
            document.SaveToFile(fileName);
            if (encryptData)
                System.IO.File.Encrypt(fileName);
        }

        /// <summary>
        /// A document that already has a root is written into that root, whatever its name.
        /// Otherwise an o:GridSetting element is created first, and the node overload then writes
        /// into DocumentElement.
        /// </summary>
        public static void Write(IXMLDocument xmlDoc, GSPDBGridSetting gridSetting)
        {
            if (xmlDoc.DocumentElement == null)
                xmlDoc.CreateElement("o:GridSetting");
            Write(xmlDoc.DocumentElement, gridSetting);
        }

        public static void WriteColSettings(IXMLNode node, GSPDBColSettings colSettings)
        {
            // One o:ColSetting per column, in list order, with no Index attribute, so a column's
            // position in the file is its only index.
            for (int i = 0; i < colSettings.Count; i++)
            {
                IXMLNode colNode = node.AddChild("o:ColSetting");
                GSPDBColSetting colSetting = colSettings[i];
                XmlHelper.WriteIntToXMLAttr(colNode, "DisplayWidth", colSetting.DisplayWidth, 0);
                // The attribute is named AutoWrapType but holds the column's CellSuitType in its
                // string form.
                XmlHelper.WriteStrToXMLAttr(colNode, "AutoWrapType", ConfigurationHelper.CellSuitTypeToStr(colSetting.CellSuitType));
                XmlHelper.WriteStrToXMLAttr(colNode, "Identity", colSetting.Identity);
                XmlHelper.WriteStrToXMLAttr(colNode, "ExtData", colSetting.ExtData);
                XmlHelper.WriteStrToXMLAttr(colNode, "VisibleCondition", colSetting.VisibleCondition);
                if (colSetting.ExtPropDefs.Count > 0)
                    GSPDBGridSettingXMLBuilder.WriteExtPropDefs(colNode.AddChild("c:ExtPropDefs"), colSetting.ExtPropDefs);
            }
        }

        public static void WriteTitleRows(IXMLNode node, GSPDBTitleRows titleRows)
        {
            for (int i = 0; i < titleRows.Count; i++)
            {
                IXMLNode rowNode = node.AddChild("o:TitleRow");
                XmlHelper.WriteIntToXML(rowNode, "a:RowHeight", titleRows[i].RowHeight, 0);
                IXMLNode cellsNode = rowNode.AddChild("c:TitleCells");
                // Title cells are addressed by row and column, titleRows[i][j], with j up to the
                // row's CellCount.
                for (int j = 0; j < titleRows[i].CellCount; j++)
                {
                    GSPDBTitleCell cell = titleRows[i][j];
                    // A null cell writes no node. The Index written next keeps the column: if only
                    // cells 0 and 2 are set, the nodes carry Index 0 and Index 2.
                    if (ConfigurationHelper.IsNullTitleCell(cell))
                        continue;
                    IXMLNode cellNode = cellsNode.AddChild("o:TitleCell");
                    XmlHelper.WriteIntToXMLAttr(cellNode, "Index", j, -1);
                    XmlHelper.WriteStrToXMLAttr(cellNode, "Caption", cell.Caption);
                    XmlHelper.WriteIntToXMLAttr(cellNode, "MergeID", cell.MergeID, 0);
                    // Title cells use haCenter as their default alignment, so a centred title cell
                    // with no other changes writes no CellFormat node.
                    WriteCellFormat(cellNode, cell.CellFormat, BRITETIXHorzAlignment.haCenter);
                }
            }
        }

        public static void WriteFilterRows(IXMLNode node, GSPDBFilterRows filterRows)
        {
            for (int i = 0; i < filterRows.Count; i++)
            {
                IXMLNode rowNode = node.AddChild("o:FilterRow");
                XmlHelper.WriteIntToXML(rowNode, "a:RowHeight", filterRows[i].RowHeight, 0);
                IXMLNode cellsNode = rowNode.AddChild("c:FilterCells");
                // The loop bound comes from the Cells collection, while each cell is read through
                // the row's own indexer.
                for (int j = 0; j < filterRows[i].Cells.Count; j++)
                {
                    GSPDBFilterCell cell = filterRows[i][j];
                    if (ConfigurationHelper.IsNullFilterCell(cell))
                        continue;
                    IXMLNode cellNode = cellsNode.AddChild("o:FilterCell");
                    XmlHelper.WriteIntToXMLAttr(cellNode, "Index", j, -1);
                    XmlHelper.WriteStrToXMLAttr(cellNode, "Caption", cell.Caption);
                    XmlHelper.WriteStrToXMLAttr(cellNode, "EditorName", cell.EditorName);
                    XmlHelper.WriteIntToXMLAttr(cellNode, "MergeID", cell.MergeID, 0);
                    // Cells of a fixed column default to haCenter and all others to haAuto. Only a
                    // format that differs from that default is written.
                    WriteCellFormat(cellNode, cell.CellFormat, cell.IsFixedCol ? BRITETIXHorzAlignment.haCenter : BRITETIXHorzAlignment.haAuto);
                }
            }
        }

        public static void WriteTableSettings(IXMLNode node, GSPDBTableSettings tableSettings)
        {
            // Each table setting becomes one o:TableSetting, in list order.
            for (int i = 0; i < tableSettings.Count; i++)
                WriteTableSetting(node.AddChild("o:TableSetting"), tableSettings[i]);
        }

        public static void WriteTableSetting(IXMLNode node, GSPDBTableSetting tableSetting)
        {
            XmlHelper.WriteBoolToXML(node, "a:CustomDataSource", tableSetting.CustomDataSource, false);
            XmlHelper.WriteStrToXML(node, "a:MasterViewName", tableSetting.MasterViewName, null);
            XmlHelper.WriteStrToXML(node, "a:SelfFieldName", tableSetting.SelfFieldName, null);
            XmlHelper.WriteStrToXML(node, "a:MasterFieldName", tableSetting.MasterFieldName, null);
            XmlHelper.WriteStrToXML(node, "a:PrimaryKeyFieldName", tableSetting.PrimaryKeyFieldName, null);
            XmlHelper.WriteStrToXML(node, "a:ParentKeyFieldName", tableSetting.ParentKeyFieldName, null);
            XmlHelper.WriteBoolToXML(node, "a:IsTree", tableSetting.IsTree, false);
            XmlHelper.WriteBoolToXML(node, "a:IsTreeWithMasterView", tableSetting.IsTreeWithMasterView, false);
            // TotalStyle is stored as its integer enum value.
            XmlHelper.WriteIntToXML(node, "a:TotalStyle", (int)tableSetting.TotalStyle, 0);
            XmlHelper.WriteStrToXML(node, "a:RefTableName", tableSetting.RefTableName, null);
            XmlHelper.WriteStrToXML(node, "a:RefDatabaseName", tableSetting.RefDatabaseName, null);
            XmlHelper.WriteIntToXML(node, "a:DefRowHeight", tableSetting.DefRowHeight, 0);
            // c:FieldSettings is always added. Each field setting carries its own Index attribute,
            // so skipping null ones does not shift the others.
            IXMLNode fieldsNode = node.AddChild("c:FieldSettings");
            for (int i = 0; i < tableSetting.FieldSettings.Count; i++)
            {
                GSPDBFieldSetting fieldSetting = tableSetting.FieldSettings[i];
                if (!ConfigurationHelper.IsNullFieldSetting(fieldSetting))
                    WriteFieldSetting(fieldsNode.AddChild("o:FieldSetting"), fieldSetting);
            }
            // Rules, header rows, total rows and extension definitions are written only when there
            // is at least one.
            if (tableSetting.Rules.Count > 0)
                WriteGridRules(node.AddChild("c:Rules"), tableSetting.Rules);
            if (tableSetting.HeaderRowCount > 0)
            {
                IXMLNode headersNode = node.AddChild("c:HeaderRows");
                // Header and total rows are counted with HeaderRowCount and TotalRowCount and
                // written through the same WriteExpandRow.
                for (int i = 0; i < tableSetting.HeaderRowCount; i++)
                    WriteExpandRow(headersNode.AddChild("o:HeaderRow"), tableSetting.HeaderRows[i]);
            }
            if (tableSetting.TotalRowCount > 0)
            {
                IXMLNode totalsNode = node.AddChild("c:TotalRows");
                for (int i = 0; i < tableSetting.TotalRowCount; i++)
                    WriteExpandRow(totalsNode.AddChild("o:TotalRow"), tableSetting.TotalRows[i]);
            }
            if (tableSetting.ExtPropDefs.Count > 0)
                GSPDBGridSettingXMLBuilder.WriteExtPropDefs(node.AddChild("c:ExtPropDefs"), tableSetting.ExtPropDefs);
        }

        public static void WriteFieldSetting(IXMLNode node, GSPDBFieldSetting fieldSetting)
        {
            // Index here is the field setting's own property, not its position in the list, unlike
            // the title, filter and expand-row cells.
            XmlHelper.WriteIntToXMLAttr(node, "Index", fieldSetting.Index, -1);
            XmlHelper.WriteIntToXMLAttr(node, "MergeID", fieldSetting.MergeID, 0);
            XmlHelper.WriteStrToXMLAttr(node, "EditFieldName", fieldSetting.EditFieldName);
            XmlHelper.WriteStrToXMLAttr(node, "DisplayExpr", fieldSetting.DisplayExpr);
            XmlHelper.WriteStrToXMLAttr(node, "SaveFieldName", fieldSetting.SaveFieldName);
            XmlHelper.WriteStrToXMLAttr(node, "SaveRule", fieldSetting.SaveRule);
            XmlHelper.WriteStrToXMLAttr(node, "NullValDisplayStr", fieldSetting.NullValDisplayStr);
            XmlHelper.WriteStrToXMLAttr(node, "ExtData", fieldSetting.ExtData);
            XmlHelper.WriteBoolToXMLAttr(node, "EditTextIsDisplayText", fieldSetting.EditTextIsDisplayText, true);
            XmlHelper.WriteStrToXMLAttr(node, "EditorName", fieldSetting.EditorName);
            XmlHelper.WriteStrToXMLAttr(node, "CellIdentity", fieldSetting.CellIdentity);
            // The default alignment follows the same fixed-column rule as the filter cells.
            WriteCellFormat(node, fieldSetting.CellFormat, fieldSetting.IsFixedCol ? BRITETIXHorzAlignment.haCenter : BRITETIXHorzAlignment.haAuto);
            if (fieldSetting.ExtPropDefs.Count > 0)
                GSPDBGridSettingXMLBuilder.WriteExtPropDefs(node.AddChild("c:ExtPropDefs"), fieldSetting.ExtPropDefs);
        }

        public static void WriteExpandRow(IXMLNode node, IGSPDBExpandRowFieldSettings expandRow)
        {
            XmlHelper.WriteIntToXML(node, "a:RowHeight", expandRow.RowHeight, 0);
            IXMLNode fieldsNode = node.AddChild("c:FieldSettings");
            // The row is read as a System.Collections.IList, so a row object that does not
            // implement IList makes this cast throw InvalidCastException.
            System.Collections.IList cells = (System.Collections.IList)expandRow;
            for (int i = 0; i < cells.Count; i++)
            {
                GSPDBExpandRowFieldSetting cell = (GSPDBExpandRowFieldSetting)cells[i];
                // A null expand cell is skipped. Its position i is still counted, so the next
                // written cell's Index stays its column.
                if (ConfigurationHelper.IsNullExpandFieldSetting(cell))
                    continue;
                IXMLNode cellNode = fieldsNode.AddChild("o:FieldSetting");
                XmlHelper.WriteIntToXMLAttr(cellNode, "Index", i, -1);
                XmlHelper.WriteIntToXMLAttr(cellNode, "MergeID", cell.MergeID, 0);
                XmlHelper.WriteStrToXMLAttr(cellNode, "Value", cell.Value);
                WriteCellFormat(cellNode, cell.CellFormat, cell.IsFixedCol ? BRITETIXHorzAlignment.haCenter : BRITETIXHorzAlignment.haAuto);
            }
        }

        public static void WriteGridRules(IXMLNode node, GSPDBCustomGridRules gridRules)
        {
            for (int i = 0; i < gridRules.Count; i++)
            {
                IXMLNode gridRuleNode = node.AddChild("o:GridRule");
                // RuleType is set on the node before the builder writes the rest of the rule into
                // it.
                gridRuleNode.AddAttribute("RuleType").AsString = ConfigurationHelper.GridRuleTypeToStr(gridRules[i].RuleType);
                GSPDBGridSettingXMLBuilder.WriteGridRule(gridRuleNode, gridRules[i]);
            }
        }

        /// <summary>The format is written only where it differs from the cell's default.</summary>
        private static void WriteCellFormat(IXMLNode node, GSPDBCellFormat cellFormat, BRITETIXHorzAlignment defHorzAlignment)
        {
            // The same defHorzAlignment is used both to decide whether the format is default and
            // by the builder when it writes the format.
            if (!ConfigurationHelper.IsDefaultCellFormat(cellFormat, defHorzAlignment))
                GSPDBGridSettingXMLBuilder.WriteCellFormat(node.AddChild("o:CellFormat"), cellFormat, defHorzAlignment);
        }
    }
}
