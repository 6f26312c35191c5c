/*
 * Loads a grid layout from XML into a GSPDBGridSetting tree and brings older file layouts up to
 * the current model as it reads. Read(file) and Read(document) unwrap an optional c:GridSettings
 * root and pass the o:GridSetting node to Read(node). Read(node) stores the file's Version
 * attribute in the static GSPDBGridSettingXMLBuilder.GOldVersion, then walks down through column
 * settings, title rows, filter rows and table settings. Each sub-reader compares that stored
 * version to choose between element-based and attribute-based fields, or between position-based
 * and Index-based child matching. Because the version and the per-table default header and total
 * row heights live in static fields, the sub-readers rely on Read(node) and ReadTableSetting
 * having already run in the same pass.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using Braletor.Common.Xml;
    using Braletor.BRITETIX.Core;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// Every member is static. The only shared state is kept in static fields of
    /// GSPDBGridSettingXMLBuilder: the file version and the default header and total row heights.
    /// Those values stay in place after a load returns, and any later direct call to a sub-reader
    /// uses them.
    /// </summary>
    public class GSPDBGridSettingXMLReader
    {
        /// <summary>
        /// Converts an option bit set from a 1.0.3-or-earlier file into the newer BRITETIXGridOption
        /// numbering. ggoShowFieldName and ggoShowRowNo have no newer counterpart and are dropped.
        /// Values below 1 keep their number, values 2 to 8 move down by one, and values from 9 up
        /// move down by two. For example, old 5 becomes 4 and old 10 becomes 8.
        /// </summary>
        public static ArrayList Read_ReadOldVertionOptions_TransOptions(int aOldOptions)
        {
            ArrayList list;
            // Decodes the packed integer against the old enum first, so that bits are tested using
            // the old numbering before any renumbering happens.
            ArrayList list2 = ReadOptionSet(aOldOptions, typeof(BRITETIXOldGridOption));
            ArrayList list3 = new ArrayList();
            // Walks every old enum value rather than the decoded list, so the output follows enum
            // declaration order, whatever order list2 holds.
            foreach (BRITETIXOldGridOption option in Enum.GetValues(typeof(BRITETIXOldGridOption)))
            {
                int num;
                switch (option)
                {
                    case BRITETIXOldGridOption.ggoShowFieldName:
                    case BRITETIXOldGridOption.ggoShowRowNo:
                        break;

                    default:
                    {
                        // Membership is tested by boxed enum equality. The decoded list holds
                        // values of the same old enum type, so an option counts as set only if its
                        // bit was on.
                        if (!new ArrayList(list2).Contains(option))
                        {
                            break;
                        }
                        // Chooses the new number from the old one. For example, old 3 falls in the
                        // middle branch and becomes 2, and old 12 falls in the last branch and
                        // becomes 10.
                        if (((int) option) < 1)
                        {
                            num = (int) option;
                        }
                        else if ((((int) option) > 1) && (((int) option) < 9))
                        {
                            num = ((int) option) - 1;
                        }
                        else
                        {
                            num = ((int) option) - 2;
                        }
                        // The cast to BRITETIXGridOption is unchecked, so a shifted number that no
                        // member of the new enum holds is still added as a raw value.
                        list3.Add((BRITETIXGridOption)num);
                        break;
                    }
                }
            }
            // The list comes back empty when no kept option's bit was set, for example when
            // aOldOptions is 0.
            return (list = list3);
        }

        /// <summary>
        /// The options of a packed option set: bit n stands for the option whose value is n.
        /// </summary>
        public static ArrayList ReadOptionSet(int bits, Type optionType)
        {
            // An enum value's numeric value is used as its bit position. With bits = 10 (binary
            // 1010), only the members whose value is 1 or 3 are returned.
            ArrayList result = new ArrayList();
            // Enum.GetValues lists each defined value once, so bits with no matching member are
            // ignored and duplicate entries cannot arise from a single member.
            foreach (object option in Enum.GetValues(optionType))
            {
                // C# masks an int shift count to its low five bits, so a member valued 32 or more
                // would test the same bit as its value minus 32.
                if ((bits & (1 << (int)option)) != 0)
                    result.Add(option);
            }
            return result;
        }

        public static void Read_ReadOldVertionOptions(IXMLNode node, GSPDBGridSetting gridSetting)
        {
            // The node's text holds the whole option set packed into one integer, one bit per
            // option.
            int asInteger = node.AsInteger;
            ArrayList list;
            // Only files at 1.0.3 or earlier still use the old numbering. Later files already use
            // BRITETIXGridOption values.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) <= BRITETIXHelper.EvaluateVersion("1.0.3"))
            {
                // Old files are renumbered first, so that every later check below can use
                // BRITETIXGridOption values only.
                list = Read_ReadOldVertionOptions_TransOptions(asInteger);
            }
            else
            {
                list = ReadOptionSet(asInteger, typeof(BRITETIXGridOption));
            }
            // Files saved before an option existed had no bit for it. These steps switch such
            // options on, so older layouts get them enabled. For example, a 1.0.10 file receives
            // ggo3DStyle, ggoBorderStyle and ggoUseBlendColor, but not ggoShowFixedRow.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.8"))
            {
                list.Add(BRITETIXGridOption.ggoShowFixedRow);
            }
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.17"))
            {
                list.Add(BRITETIXGridOption.ggo3DStyle);
            }
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.20"))
            {
                list.Add(BRITETIXGridOption.ggoBorderStyle);
            }
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.0.2"))
            {
                list.Add(BRITETIXGridOption.ggoUseBlendColor);
            }
            // Each flag is true exactly when its option is in the list, and everything absent
            // becomes false. TotalRowAtFooter is not set on this path and keeps whatever value
            // gridSetting already had.
            gridSetting.ShowAsTree = list.Contains(BRITETIXGridOption.ggoShowAsTree);
            gridSetting.Editing = list.Contains(BRITETIXGridOption.ggoEditing);
            gridSetting.VertLine = list.Contains(BRITETIXGridOption.ggoVertLine);
            gridSetting.HorzLine = list.Contains(BRITETIXGridOption.ggoHorzLine);
            gridSetting.RowSizing = list.Contains(BRITETIXGridOption.ggoRowSizing);
            gridSetting.ColSizing = list.Contains(BRITETIXGridOption.ggoColSizing);
            gridSetting.ColMoving = list.Contains(BRITETIXGridOption.ggoColMoving);
            gridSetting.AlwaysShowEditor = list.Contains(BRITETIXGridOption.ggoAlwaysShowEditor);
            gridSetting.RangeSelect = list.Contains(BRITETIXGridOption.ggoRangeSelect);
            gridSetting.AllowSelectRow = list.Contains(BRITETIXGridOption.ggoAllowSelectRow);
            gridSetting.AllowSelectCol = list.Contains(BRITETIXGridOption.ggoAllowSelectCol);
            gridSetting.AllowSelectAll = list.Contains(BRITETIXGridOption.ggoAllowSelectAll);
            gridSetting.MultiSelection = list.Contains(BRITETIXGridOption.ggoMultiSelection);
            gridSetting.AutoThemeAdapt = list.Contains(BRITETIXGridOption.ggoAutoThemeAdapt);
            gridSetting.ReturnKeyAsTab = list.Contains(BRITETIXGridOption.ggoReturnKeyAsTab);
            gridSetting.ShowFixedRow = list.Contains(BRITETIXGridOption.ggoShowFixedRow);
            gridSetting.CellFilling = list.Contains(BRITETIXGridOption.ggoCellFilling);
            gridSetting.FixedCellEvent = list.Contains(BRITETIXGridOption.ggoFixedCellEvent);
            gridSetting.Allow3DStyle = list.Contains(BRITETIXGridOption.ggo3DStyle);
            gridSetting.HideEditOnExit = list.Contains(BRITETIXGridOption.ggoHideEditOnExit);
            gridSetting.BorderStyle = list.Contains(BRITETIXGridOption.ggoBorderStyle);
            gridSetting.UseBlendColor = list.Contains(BRITETIXGridOption.ggoUseBlendColor);
            gridSetting.CellFillEditField = list.Contains(BRITETIXGridOption.ggoCellFillEditField);
        }

        /// <summary>
        /// Fills gridSetting from a node that is either "o:GridSetting" or a "c:GridSettings"
        /// wrapper whose first child is that node. Name matching ignores case. Anything else throws
        /// BRITETIXConfigurationException.
        /// </summary>
        public static void Read(IXMLNode node, GSPDBGridSetting gridSetting)
        {
            if (node == null)
            {
                throw new BRITETIXConfigurationException(Strings.SNeedXMLNode);
            }
            // A wrapper is accepted at this level too, so callers can pass either the document
            // root or the inner node. Only the wrapper's first child is examined.
            if (node.Name.ToLower().Equals("c:GridSettings".ToLower()))
            {
                node = node.Childs[0];
                if (node == null)
                {
                    throw new BRITETIXConfigurationException(Strings.SNeedXMLNode);
                }
            }
            // Names are compared after lower-casing both sides, so "O:GRIDSETTING" is also
            // accepted.
            if (!node.Name.ToLower().Equals("o:GridSetting".ToLower()))
            {
                throw new BRITETIXConfigurationException(Strings.SInvalidXMLNode);
            }
            // This must happen before any versioned read. Every sub-reader below, and the option
            // decoding, compares against this static value instead of receiving the version as a
            // parameter.
            GSPDBGridSettingXMLBuilder.GOldVersion = node.Attributes["Version"].AsString;
            gridSetting.DesignState = true;
            gridSetting.Description = XmlHelper.ReadStrFromXMLAttr(node, "Description", null);
            gridSetting.Identity = XmlHelper.ReadStrFromXMLAttr(node, "Identity", null);
            gridSetting.Remark = XmlHelper.ReadStrFromXMLAttr(node, "Remark", null);
            // When a Name attribute is present, it overwrites the Description read just above.
            if (node.HasAttribute("Name"))
            {
                gridSetting.Description = node.Attributes["Name"].AsString;
            }
            // FixedCols is read right after this, before the columns. Column reading for files
            // older than 1.0.19 adds one to FixedCols for each column marked fixed, so that order
            // lets the stored count and the marked columns add together.
            gridSetting.ColSettings.Clear();
            gridSetting.FixedCols = XmlHelper.ReadIntFromXML(node, "a:FixedCols", 0);
            gridSetting.FixedEditRows = XmlHelper.ReadIntFromXML(node, "a:FixedEditRows", 0);
            gridSetting.FixedEditCols = XmlHelper.ReadIntFromXML(node, "a:FixedEditCols", 0);
            // Before 2.1.2 a single horizontal margin applied to both sides and a single vertical
            // margin to top and bottom. Each is copied into both of the newer per-side properties.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.1.2"))
            {
                gridSetting.LeftMargin = XmlHelper.ReadIntFromXML(node, "a:CellHorzMargin", 0);
                gridSetting.RightMargin = XmlHelper.ReadIntFromXML(node, "a:CellHorzMargin", 0);
                gridSetting.TopMargin = XmlHelper.ReadIntFromXML(node, "a:CellVertMargin", 0);
                gridSetting.BottomMargin = XmlHelper.ReadIntFromXML(node, "a:CellVertMargin", 0);
            }
            else
            {
                gridSetting.LeftMargin = XmlHelper.ReadIntFromXML(node, "a:LeftMargin", 0);
                gridSetting.RightMargin = XmlHelper.ReadIntFromXML(node, "a:RightMargin", 0);
                gridSetting.TopMargin = XmlHelper.ReadIntFromXML(node, "a:TopMargin", 0);
                gridSetting.BottomMargin = XmlHelper.ReadIntFromXML(node, "a:BottomMargin", 0);
            }
            gridSetting.InvalidValueLabel = XmlHelper.ReadStrFromXML(node, "a:InvalidValueLabel", null);
            // Each default applies when the element is absent: line width 1, silver grid lines,
            // window-coloured background, black bound lines, sorting off, copy-paste on, and no
            // sort image (-1).
            gridSetting.GridLineWidth = XmlHelper.ReadIntFromXML(node, "a:GridLineWidth", 1);
            gridSetting.GridLineColor = XmlHelper.ReadOleColorFromXML(node, "a:GridLineColor", Color.Silver);
            gridSetting.GridColor = XmlHelper.ReadOleColorFromXML(node, "a:GridColor", SystemColors.Window);
            gridSetting.BoundLineColor = XmlHelper.ReadOleColorFromXML(node, "a:BoundLineColor", Color.Black);
            gridSetting.AllowSort = XmlHelper.ReadBoolFromXML(node, "a:AllowSort", false);
            gridSetting.AllowCopyPaste = XmlHelper.ReadBoolFromXML(node, "a:AllowCopyPaste", true);
            gridSetting.SortFieldNames = XmlHelper.ReadStrFromXML(node, "a:SortFieldNames", null);
            gridSetting.AscImageIndex = XmlHelper.ReadIntFromXML(node, "a:AscImageIndex", -1);
            gridSetting.DescImageIndex = XmlHelper.ReadIntFromXML(node, "a:DescImageIndex", -1);
            // An a:Options element means the file packs all options into one bit set. Without it,
            // each option is read from its own boolean element, with the default given in each
            // call.
            IXMLNode node2 = node.FindSingleChildByName("a:Options");
            if (node2 != null)
            {
                Read_ReadOldVertionOptions(node2, gridSetting);
            }
            else
            {
                gridSetting.ShowAsTree = XmlHelper.ReadBoolFromXML(node, "a:ShowAsTree", false);
                gridSetting.Editing = XmlHelper.ReadBoolFromXML(node, "a:Editing", true);
                gridSetting.VertLine = XmlHelper.ReadBoolFromXML(node, "a:VertLine", true);
                gridSetting.HorzLine = XmlHelper.ReadBoolFromXML(node, "a:HorzLine", true);
                gridSetting.RowSizing = XmlHelper.ReadBoolFromXML(node, "a:RowSizing", false);
                gridSetting.ColSizing = XmlHelper.ReadBoolFromXML(node, "a:ColSizing", true);
                gridSetting.ColMoving = XmlHelper.ReadBoolFromXML(node, "a:ColMoving", true);
                gridSetting.AlwaysShowEditor = XmlHelper.ReadBoolFromXML(node, "a:AlwaysShowEditor", false);
                gridSetting.RangeSelect = XmlHelper.ReadBoolFromXML(node, "a:RangeSelect", true);
                gridSetting.AllowSelectRow = XmlHelper.ReadBoolFromXML(node, "a:AllowSelectRow", true);
                gridSetting.AllowSelectCol = XmlHelper.ReadBoolFromXML(node, "a:AllowSelectCol", true);
                gridSetting.AllowSelectAll = XmlHelper.ReadBoolFromXML(node, "a:AllowSelectAll", true);
                gridSetting.MultiSelection = XmlHelper.ReadBoolFromXML(node, "a:MultiSelection", true);
                gridSetting.AutoThemeAdapt = XmlHelper.ReadBoolFromXML(node, "a:AutoThemeAdapt", true);
                gridSetting.ReturnKeyAsTab = XmlHelper.ReadBoolFromXML(node, "a:ReturnKeyAsTab", false);
                gridSetting.ShowFixedRow = XmlHelper.ReadBoolFromXML(node, "a:ShowFixedRow", true);
                gridSetting.CellFilling = XmlHelper.ReadBoolFromXML(node, "a:CellFilling", false);
                gridSetting.FixedCellEvent = XmlHelper.ReadBoolFromXML(node, "a:FixedCellEvent", false);
                gridSetting.Allow3DStyle = XmlHelper.ReadBoolFromXML(node, "a:Allow3DStyle", true);
                gridSetting.HideEditOnExit = XmlHelper.ReadBoolFromXML(node, "a:HideEditOnExit", false);
                gridSetting.BorderStyle = XmlHelper.ReadBoolFromXML(node, "a:BorderStyle", true);
                gridSetting.UseBlendColor = XmlHelper.ReadBoolFromXML(node, "a:UseBlendColor", true);
                gridSetting.CellFillEditField = XmlHelper.ReadBoolFromXML(node, "a:CellFillEditField", false);
                gridSetting.TotalRowAtFooter = XmlHelper.ReadBoolFromXML(node, "a:TotalRowAtFooter", true);
            }
            node2 = node.FindSingleChildByName("c:ExtPropDefs");
            if (node2 != null)
            {
                GSPDBGridSettingXMLBuilder.ReadExtPropDefs(node2, gridSetting.ExtPropDefs);
            }
            // These four readers each start by clearing their target collection. A missing
            // container node therefore leaves that collection empty rather than stale.
            ReadColSettings(node.FindSingleChildByName("c:ColSettings"), gridSetting.ColSettings);
            ReadTitleRows(node.FindSingleChildByName("c:TitleRows"), gridSetting.TitleRows);
            ReadFilterRows(node.FindSingleChildByName("c:FilterRows"), gridSetting.FilterRows);
            ReadTableSettings(node.FindSingleChildByName("c:TableSettings"), gridSetting.TableSettings);
            // Files at 1.0.3 or earlier get an extra leading column. Its width comes from
            // a:FixedColWidth, with 0 or an absent value becoming 20. The first field of every
            // table is then set to show "=@RowNo". This runs after table settings are read, so it
            // overwrites what was loaded for those fields.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) <= BRITETIXHelper.EvaluateVersion("1.0.3"))
            {
                int num = XmlHelper.ReadIntFromXML(node, "a:FixedColWidth", 0);
                if (num == 0)
                {
                    num = 20;
                }
                // Insert(0) places the new column ahead of every column read from the file, so the
                // file's columns move one position to the right.
                GSPDBColSetting setting = gridSetting.ColSettings.Insert(0);
                setting.DisplayWidth = num;
                setting.Visible = true;
                setting.CellSuitType = BRITETIXCellSuitType.cstSuitColWidth;
                for (int i = 0; i < gridSetting.TableSettings.Count; i++)
                {
                    gridSetting.TableSettings[i].FieldSettings[0].DisplayExpr = "=@RowNo";
                }
            }
        }

        public static void ReadColSetting(IXMLNode node, GSPDBColSetting colSetting)
        {
            // Before 2.2.3 column properties are child elements. From 2.2.3 they are attributes on
            // the o:ColSetting node, and only that newer form carries nested ExtPropDefs.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.3"))
            {
                colSetting.DisplayWidth = XmlHelper.ReadIntFromXML(node, "a:DisplayWidth", 0);
                colSetting.VisibleCondition = XmlHelper.ReadStrFromXML(node, "a:VisibleCondition", null);
                // Files older than 1.0.11 keep the visibility condition in a:Expr. That value
                // replaces the one read a line earlier.
                if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.11"))
                {
                    colSetting.VisibleCondition = XmlHelper.ReadStrFromXML(node, "a:Expr", null);
                }
                // Before 1.0.8 visibility was a plain boolean. A false or absent a:Visible becomes
                // the condition "=False", which overrides any a:Expr value. For a 1.0.5 file
                // without a:Visible, VisibleCondition ends as "=False".
                if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.8"))
                {
                    bool flag = XmlHelper.ReadBoolFromXML(node, "a:Visible", false);
                    if (!flag)
                    {
                        colSetting.VisibleCondition = "=False";
                    }
                }
                // The old format stores the suit type as its integer value, cast here without a
                // range check. The newer format stores the member's name, parsed by
                // ConfigurationHelper with "cstFixed" as the fallback.
                colSetting.CellSuitType = (BRITETIXCellSuitType) XmlHelper.ReadIntFromXML(node, "a:AutoWrapType", 0);
                colSetting.Identity = XmlHelper.ReadStrFromXML(node, "a:Identity", null);
                // Before 1.0.19, fixed columns were flagged per column. Each flagged column adds
                // one to the owning grid's FixedCols, on top of the value Read already loaded.
                if ((BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.19")) && XmlHelper.ReadBoolFromXML(node, "a:IsFixedCol", false))
                {
                    colSetting.Owner.GridSetting.FixedCols++;
                }
                colSetting.ExtData = XmlHelper.ReadStrFromXML(node, "a:ExtData", null);
            }
            else
            {
                colSetting.DisplayWidth = XmlHelper.ReadIntFromXMLAttr(node, "DisplayWidth", 0);
                colSetting.CellSuitType = ConfigurationHelper.StrToCellSuitType(XmlHelper.ReadStrFromXMLAttr(node, "AutoWrapType", "cstFixed"));
                colSetting.Identity = XmlHelper.ReadStrFromXMLAttr(node, "Identity", null);
                colSetting.ExtData = XmlHelper.ReadStrFromXMLAttr(node, "ExtData", null);
                colSetting.VisibleCondition = XmlHelper.ReadStrFromXMLAttr(node, "VisibleCondition", null);
                IXMLNode node2 = node.FindSingleChildByName("c:ExtPropDefs");
                if (node2 != null)
                {
                    GSPDBGridSettingXMLBuilder.ReadExtPropDefs(node2, colSetting.ExtPropDefs);
                }
            }
        }

        public static void ReadColSettings(IXMLNode node, GSPDBColSettings colSettings)
        {
            // Clearing happens even when node is null, so a missing c:ColSettings leaves no
            // columns.
            colSettings.Clear();
            if (node != null)
            {
                for (int i = 0; i < node.Childs.Count; i++)
                {
                    // Only o:ColSetting children create columns, so other child elements are
                    // skipped without leaving gaps. Columns are filled in document order.
                    if (node.Childs[i].Name.ToLower().Equals("o:ColSetting".ToLower()))
                    {
                        ReadColSetting(node.Childs[i], colSettings.Insert(-1));
                    }
                }
            }
        }

        public static void ReadGridRules(IXMLNode node, GSPDBGridRules gridRules)
        {
            gridRules.Clear();
            if (node != null)
            {
                for (int i = 0; i < node.Childs.Count; i++)
                {
                    IXMLNode node2 = node.Childs[i];
                    if (node2.Name.ToLower().Equals("o:GridRule".ToLower()))
                    {
                        // The rule type is read before the entry is created because Insert needs
                        // it to build the rule. GSPDBGridSettingXMLBuilder then fills in the
                        // remaining rule content.
                        BRITETIXGridRuleType type = ConfigurationHelper.StrToGridRuleType(XmlHelper.ReadStrFromXMLAttr(node2, "RuleType", null));
                        GSPDBGridSettingXMLBuilder.ReadGridRule(node2, gridRules.Insert(-1, type));
                    }
                }
            }
        }

        public static void ReadHeaderRowFieldSetting(IXMLNode node, GSPDBHeaderRowFieldSetting AHeaderRowFieldSetting)
        {
            // Before 2.2.3 MergeID and Value are child elements. From then on they are attributes.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.3"))
            {
                AHeaderRowFieldSetting.MergeID = XmlHelper.ReadIntFromXML(node, "a:MergeID", 0);
                AHeaderRowFieldSetting.Value = XmlHelper.ReadStrFromXML(node, "a:Value", null);
            }
            else
            {
                AHeaderRowFieldSetting.MergeID = XmlHelper.ReadIntFromXMLAttr(node, "MergeID", 0);
                AHeaderRowFieldSetting.Value = XmlHelper.ReadStrFromXMLAttr(node, "Value", null);
            }
            // Header cells default to centred text. With a CellFormat node, centre is the default
            // handed to the format reader. Without one, only cells in fixed columns are centred.
            IXMLNode node2 = node.FindSingleChildByName("o:CellFormat");
            if (node2 != null)
            {
                GSPDBGridSettingXMLBuilder.ReadCellFormat(node2, AHeaderRowFieldSetting.CellFormat, BRITETIXHorzAlignment.haCenter);
            }
            else if (AHeaderRowFieldSetting.IsFixedCol)
            {
                AHeaderRowFieldSetting.CellFormat.HorzAlignment = BRITETIXHorzAlignment.haCenter;
            }
        }

        public static void ReadHeaderRowFieldSettings(IXMLNode node, GSPDBHeaderRowFieldSettings AHeaderRowFieldSettings)
        {
            if (node != null)
            {
                // Files older than 1.0.18 ignore the stored height and take GDefHeaderRowHeight,
                // which ReadTableSetting sets for the current table before it reads header rows.
                AHeaderRowFieldSettings.RowHeight = XmlHelper.ReadIntFromXML(node, "a:RowHeight", 0);
                if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.18"))
                {
                    AHeaderRowFieldSettings.RowHeight = GSPDBGridSettingXMLBuilder.GDefHeaderRowHeight;
                }
                int num = 0;
                // Before 2.2.2 field settings sit directly under the row and are matched to
                // entries by counting matching children, so the third o:HeaderRowFieldSetting
                // fills entry 2. Entries are looked up, not added, so the row must already hold
                // that many.
                if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.2"))
                {
                    for (int k = 0; k < node.Childs.Count; k++)
                    {
                        if (node.Childs[k].Name.ToLower().Equals("o:HeaderRowFieldSetting".ToLower()))
                        {
                            ReadHeaderRowFieldSetting(node.Childs[k], AHeaderRowFieldSettings[num]);
                            num++;
                        }
                    }
                }
                else
                {
                    IXMLNode node2 = node.FindSingleChildByName("c:FieldSettings");
                    if (node2 != null)
                    {
                        for (int j = 0; j < node2.Childs.Count; j++)
                        {
                            if (node2.Childs[j].Name.ToLower().Equals("o:FieldSetting".ToLower()))
                            {
                                // From 2.2.2 each o:FieldSetting names its target entry with an
                                // Index attribute. A missing Index falls back to 0, so several
                                // such children would all write to entry 0 in turn.
                                int index = XmlHelper.ReadIntFromXMLAttr(node2.Childs[j], "Index", 0);
                                ReadHeaderRowFieldSetting(node2.Childs[j], AHeaderRowFieldSettings[index]);
                            }
                        }
                    }
                }
            }
        }

        public static void ReadFieldSetting(IXMLNode node, GSPDBFieldSetting fieldSetting)
        {
            // Before 2.2.3 field properties are child elements. From then on they are attributes,
            // and only the attribute form carries EditorName, which otherwise keeps its current
            // value.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.3"))
            {
                fieldSetting.MergeID = XmlHelper.ReadIntFromXML(node, "a:MergeID", 0);
                fieldSetting.EditFieldName = XmlHelper.ReadStrFromXML(node, "a:EditFieldName", null);
                fieldSetting.DisplayExpr = XmlHelper.ReadStrFromXML(node, "a:DisplayExpr", null);
                fieldSetting.SaveFieldName = XmlHelper.ReadStrFromXML(node, "a:SaveFieldName", null);
                fieldSetting.SaveRule = XmlHelper.ReadStrFromXML(node, "a:SaveRule", null);
                fieldSetting.NullValDisplayStr = XmlHelper.ReadStrFromXML(node, "a:NullValDisplayStr", null);
                fieldSetting.ExtData = XmlHelper.ReadStrFromXML(node, "a:ExtData", null);
                fieldSetting.EditTextIsDisplayText = XmlHelper.ReadBoolFromXML(node, "a:EditTextIsDisplayText", true);
                fieldSetting.CellIdentity = XmlHelper.ReadStrFromXML(node, "a:CellIdentity", null);
            }
            else
            {
                fieldSetting.MergeID = XmlHelper.ReadIntFromXMLAttr(node, "MergeID", 0);
                fieldSetting.EditFieldName = XmlHelper.ReadStrFromXMLAttr(node, "EditFieldName", null);
                fieldSetting.DisplayExpr = XmlHelper.ReadStrFromXMLAttr(node, "DisplayExpr", null);
                fieldSetting.SaveFieldName = XmlHelper.ReadStrFromXMLAttr(node, "SaveFieldName", null);
                fieldSetting.SaveRule = XmlHelper.ReadStrFromXMLAttr(node, "SaveRule", null);
                fieldSetting.NullValDisplayStr = XmlHelper.ReadStrFromXMLAttr(node, "NullValDisplayStr", null);
                fieldSetting.ExtData = XmlHelper.ReadStrFromXMLAttr(node, "ExtData", null);
                fieldSetting.EditTextIsDisplayText = XmlHelper.ReadBoolFromXMLAttr(node, "EditTextIsDisplayText", true);
                fieldSetting.EditorName = XmlHelper.ReadStrFromXMLAttr(node, "EditorName", null);
                fieldSetting.CellIdentity = XmlHelper.ReadStrFromXMLAttr(node, "CellIdentity", null);
            }
            // Fixed-column fields default to centred text, both when their CellFormat is read and
            // when no CellFormat exists. Other fields use the format reader's own default
            // alignment.
            IXMLNode node2 = node.FindSingleChildByName("o:CellFormat");
            if (node2 != null)
            {
                if (fieldSetting.IsFixedCol)
                {
                    GSPDBGridSettingXMLBuilder.ReadCellFormat(node2, fieldSetting.CellFormat, BRITETIXHorzAlignment.haCenter);
                }
                else
                {
                    GSPDBGridSettingXMLBuilder.ReadCellFormat(node2, fieldSetting.CellFormat);
                }
            }
            else if (fieldSetting.IsFixedCol)
            {
                fieldSetting.CellFormat.HorzAlignment = BRITETIXHorzAlignment.haCenter;
            }
            // Files older than 1.0.7 stored display expressions without the leading '=' that later
            // versions use. A stored "Amount" becomes "=Amount", while an empty expression is left
            // empty.
            if ((BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.7")) && (fieldSetting.DisplayExpr != ""))
            {
                fieldSetting.DisplayExpr = '=' + fieldSetting.DisplayExpr;
            }
            node2 = node.FindSingleChildByName("c:ExtPropDefs");
            if (node2 != null)
            {
                GSPDBGridSettingXMLBuilder.ReadExtPropDefs(node2, fieldSetting.ExtPropDefs);
            }
        }

        public static void ReadFieldSettings(IXMLNode node, GSPDBFieldSettings fieldSettings)
        {
            if (node != null)
            {
                // Before 2.2.2 a field's entry is the child's position among all children of the
                // node, non-matching ones included. From 2.2.2 the Index attribute picks it,
                // defaulting to 0. In both forms entries are looked up, not created.
                if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.2"))
                {
                    for (int i = 0; i < node.Childs.Count; i++)
                    {
                        if (node.Childs[i].Name.ToLower().Equals("o:FieldSetting".ToLower()))
                        {
                            ReadFieldSetting(node.Childs[i], fieldSettings[i]);
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < node.Childs.Count; j++)
                    {
                        if (node.Childs[j].Name.ToLower().Equals("o:FieldSetting".ToLower()))
                        {
                            int index = XmlHelper.ReadIntFromXMLAttr(node.Childs[j], "Index", 0);
                            ReadFieldSetting(node.Childs[j], fieldSettings[index]);
                        }
                    }
                }
            }
        }

        public static void ReadFilterCell(IXMLNode node, GSPDBFilterCell filterCell)
        {
            // Filter cells have only the attribute form, with no version branch.
            filterCell.Caption = XmlHelper.ReadStrFromXMLAttr(node, "Caption", null);
            filterCell.EditorName = XmlHelper.ReadStrFromXMLAttr(node, "EditorName", null);
            filterCell.MergeID = XmlHelper.ReadIntFromXMLAttr(node, "MergeID", 0);
            IXMLNode node2 = node.FindSingleChildByName("o:CellFormat");
            // Same alignment rule as field settings: fixed-column cells are centred whether or not
            // a CellFormat node is present.
            if (node2 != null)
            {
                if (filterCell.IsFixedCol)
                {
                    GSPDBGridSettingXMLBuilder.ReadCellFormat(node2, filterCell.CellFormat, BRITETIXHorzAlignment.haCenter);
                }
                else
                {
                    GSPDBGridSettingXMLBuilder.ReadCellFormat(node2, filterCell.CellFormat);
                }
            }
            else if (filterCell.IsFixedCol)
            {
                filterCell.CellFormat.HorzAlignment = BRITETIXHorzAlignment.haCenter;
            }
        }

        public static void ReadFilterCells(IXMLNode node, GSPDBFilterRow filterRow)
        {
            for (int i = 0; i < node.Childs.Count; i++)
            {
                if (node.Childs[i].Name.ToLower().Equals("o:FilterCell".ToLower()))
                {
                    // A missing Index attribute falls back to 0, so a child without it fills the
                    // row's first cell.
                    int index = XmlHelper.ReadIntFromXMLAttr(node.Childs[i], "Index", 0);
                    ReadFilterCell(node.Childs[i], filterRow[index]);
                }
            }
        }

        public static void ReadFilterRow(IXMLNode node, GSPDBFilterRow AFilterRow)
        {
            if (node != null)
            {
                // The row height is always read from a child element, and 0 is used when it is
                // absent.
                AFilterRow.RowHeight = XmlHelper.ReadIntFromXML(node, "a:RowHeight", 0);
                IXMLNode node2 = node.FindSingleChildByName("c:FilterCells");
                if (node2 != null)
                {
                    ReadFilterCells(node2, AFilterRow);
                }
            }
        }

        public static void ReadFilterRows(IXMLNode node, GSPDBFilterRows AFilterRows)
        {
            // Clears before reading, so a missing c:FilterRows leaves the grid with no filter
            // rows.
            AFilterRows.Clear();
            if (node != null)
            {
                for (int i = 0; i < node.Childs.Count; i++)
                {
                    if (node.Childs[i].Name.ToLower().Equals("o:FilterRow".ToLower()))
                    {
                        // Each new row is built against the collection's grid setting before it is
                        // filled. The row that gets filled is the one at the child's position i.
                        AFilterRows.Add(new GSPDBFilterRow(AFilterRows.GridSetting));
                        ReadFilterRow(node.Childs[i], AFilterRows[i]);
                    }
                }
            }
        }

        public static void ReadTableSetting(IXMLNode node, GSPDBTableSetting tableSetting)
        {
            // Files older than 1.0.20 had no data-source linkage. These fields are blanked rather
            // than read, so leftover values from a reused object are not kept.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.20"))
            {
                tableSetting.CustomDataSource = false;
                tableSetting.MasterViewName = "";
                tableSetting.SelfFieldName = "";
                tableSetting.MasterFieldName = "";
                tableSetting.PrimaryKeyFieldName = "";
                tableSetting.ParentKeyFieldName = "";
            }
            else
            {
                tableSetting.CustomDataSource = XmlHelper.ReadBoolFromXML(node, "a:CustomDataSource", false);
                tableSetting.MasterViewName = XmlHelper.ReadStrFromXML(node, "a:MasterViewName", null);
                tableSetting.SelfFieldName = XmlHelper.ReadStrFromXML(node, "a:SelfFieldName", null);
                tableSetting.MasterFieldName = XmlHelper.ReadStrFromXML(node, "a:MasterFieldName", null);
                tableSetting.PrimaryKeyFieldName = XmlHelper.ReadStrFromXML(node, "a:PrimaryKeyFieldName", null);
                tableSetting.ParentKeyFieldName = XmlHelper.ReadStrFromXML(node, "a:ParentKeyFieldName", null);
            }
            tableSetting.IsTree = XmlHelper.ReadBoolFromXML(node, "a:IsTree", false);
            tableSetting.IsTreeWithMasterView = XmlHelper.ReadBoolFromXML(node, "a:IsTreeWithMasterView", false);
            tableSetting.TotalStyle = (GSPDBTotalStyle) XmlHelper.ReadIntFromXML(node, "a:TotalStyle", 0);
            tableSetting.RefTableName = XmlHelper.ReadStrFromXML(node, "a:RefTableName", null);
            tableSetting.RefDatabaseName = XmlHelper.ReadStrFromXML(node, "a:RefDatabaseName", null);
            tableSetting.DefRowHeight = XmlHelper.ReadIntFromXML(node, "a:DefRowHeight", 0);
            // The default header and total row heights go into static fields, not the table. A
            // stored 0 or an absent value becomes 0x12. They must be set before the header and
            // total rows below are read, because rows from files older than 1.0.18 take their
            // height from these fields.
            GSPDBGridSettingXMLBuilder.GDefHeaderRowHeight = XmlHelper.ReadIntFromXML(node, "a:DefHeaderRowHeight", 0);
            if (GSPDBGridSettingXMLBuilder.GDefHeaderRowHeight == 0)
            {
                GSPDBGridSettingXMLBuilder.GDefHeaderRowHeight = 0x12;
            }
            GSPDBGridSettingXMLBuilder.GDefTotalRowHeight = XmlHelper.ReadIntFromXML(node, "a:DefTotalRowHeight", 0);
            if (GSPDBGridSettingXMLBuilder.GDefTotalRowHeight == 0)
            {
                GSPDBGridSettingXMLBuilder.GDefTotalRowHeight = 0x12;
            }
            IXMLNode node2 = node.FindSingleChildByName("c:FieldSettings");
            if (node2 != null)
            {
                ReadFieldSettings(node2, tableSetting.FieldSettings);
            }
            node2 = node.FindSingleChildByName("c:Rules");
            if (node2 != null)
            {
                ReadGridRules(node2, tableSetting.Rules);
            }
            node2 = node.FindSingleChildByName("c:HeaderRows");
            if (node2 != null)
            {
                // Before 2.2.2 each header row is a c:HeaderRowFieldSettings child. From 2.2.2 it
                // is an o:HeaderRow. In both forms a new row is added and the row at the child's
                // position is filled.
                if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.2"))
                {
                    for (int i = 0; i < node2.Childs.Count; i++)
                    {
                        if (node2.Childs[i].Name.ToLower().Equals("c:HeaderRowFieldSettings".ToLower()))
                        {
                            tableSetting.HeaderRows.Add(new GSPDBHeaderRowFieldSettings(tableSetting));
                            ReadHeaderRowFieldSettings(node2.Childs[i], tableSetting.HeaderRows[i]);
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < node2.Childs.Count; j++)
                    {
                        if (node2.Childs[j].Name.ToLower().Equals("o:HeaderRow".ToLower()))
                        {
                            tableSetting.HeaderRows.Add(new GSPDBHeaderRowFieldSettings(tableSetting));
                            ReadHeaderRowFieldSettings(node2.Childs[j], tableSetting.HeaderRows[j]);
                        }
                    }
                }
            }
            node2 = node.FindSingleChildByName("c:TotalRows");
            if (node2 != null)
            {
                // Total rows follow the same version split as header rows: c:TotalRowFieldSettings
                // before 2.2.2, o:TotalRow afterwards.
                if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.2"))
                {
                    for (int k = 0; k < node2.Childs.Count; k++)
                    {
                        if (node2.Childs[k].Name.ToLower().Equals("c:TotalRowFieldSettings".ToLower()))
                        {
                            tableSetting.TotalRows.Add(new GSPDBTotalRowFieldSettings(tableSetting));
                            ReadTotalRowFieldSettings(node2.Childs[k], tableSetting.TotalRows[k]);
                        }
                    }
                }
                else
                {
                    for (int m = 0; m < node2.Childs.Count; m++)
                    {
                        if (node2.Childs[m].Name.ToLower().Equals("o:TotalRow".ToLower()))
                        {
                            tableSetting.TotalRows.Add(new GSPDBTotalRowFieldSettings(tableSetting));
                            ReadTotalRowFieldSettings(node2.Childs[m], tableSetting.TotalRows[m]);
                        }
                    }
                }
            }
            node2 = node.FindSingleChildByName("c:ExtPropDefs");
            if (node2 != null)
            {
                GSPDBGridSettingXMLBuilder.ReadExtPropDefs(node2, tableSetting.ExtPropDefs);
            }
        }

        public static void ReadTableSettings(IXMLNode node, GSPDBTableSettings ATableSettings)
        {
            // Clears first, so the table list always reflects only this file. A missing
            // c:TableSettings leaves it empty.
            ATableSettings.Clear();
            if (node != null)
            {
                for (int i = 0; i < node.Childs.Count; i++)
                {
                    if (node.Childs[i].Name.ToLower().Equals("o:TableSetting".ToLower()))
                    {
                        // Each table is created with the collection as its owner before being
                        // filled. Its field settings, rules and rows are read inside
                        // ReadTableSetting.
                        ATableSettings.Add(new GSPDBTableSetting(ATableSettings));
                        ReadTableSetting(node.Childs[i], ATableSettings[i]);
                    }
                }
            }
        }

        public static void ReadTitleCell(IXMLNode node, GSPDBTitleCell ATitleCell)
        {
            // Before 2.2.3 caption and merge id are child elements. From then on they are
            // attributes.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.3"))
            {
                ATitleCell.Caption = XmlHelper.ReadStrFromXML(node, "a:Caption", null);
                ATitleCell.MergeID = XmlHelper.ReadIntFromXML(node, "a:MergeID", 0);
            }
            else
            {
                ATitleCell.Caption = XmlHelper.ReadStrFromXMLAttr(node, "Caption", null);
                ATitleCell.MergeID = XmlHelper.ReadIntFromXMLAttr(node, "MergeID", 0);
            }
            // Title cells are always centred by default, fixed column or not. With a CellFormat
            // node, centre is the format reader's default. Without one, centre is set directly.
            IXMLNode node2 = node.FindSingleChildByName("o:CellFormat");
            if (node2 != null)
            {
                GSPDBGridSettingXMLBuilder.ReadCellFormat(node2, ATitleCell.CellFormat, BRITETIXHorzAlignment.haCenter);
            }
            else
            {
                ATitleCell.CellFormat.HorzAlignment = BRITETIXHorzAlignment.haCenter;
            }
        }

        public static void ReadTitleCells(IXMLNode node, GSPDBTitleRow ATitleRow)
        {
            // Before 2.2.2 a title cell's slot is the child's position among all children. From
            // 2.2.2 it is the Index attribute, defaulting to 0. The row must already contain the
            // slot either way.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.2"))
            {
                for (int i = 0; i < node.Childs.Count; i++)
                {
                    if (node.Childs[i].Name.ToLower().Equals("o:TitleCell".ToLower()))
                    {
                        ReadTitleCell(node.Childs[i], ATitleRow[i]);
                    }
                }
            }
            else
            {
                for (int j = 0; j < node.Childs.Count; j++)
                {
                    if (node.Childs[j].Name.ToLower().Equals("o:TitleCell".ToLower()))
                    {
                        int index = XmlHelper.ReadIntFromXMLAttr(node.Childs[j], "Index", 0);
                        ReadTitleCell(node.Childs[j], ATitleRow[index]);
                    }
                }
            }
        }

        public static void ReadTitleRow(IXMLNode node, GSPDBTitleRow ATitleRow)
        {
            if (node != null)
            {
                // The row height is read from a child element, with 0 used when it is absent.
                // Cells are read only if a c:TitleCells container exists.
                ATitleRow.RowHeight = XmlHelper.ReadIntFromXML(node, "a:RowHeight", 0);
                IXMLNode node2 = node.FindSingleChildByName("c:TitleCells");
                if (node2 != null)
                {
                    ReadTitleCells(node2, ATitleRow);
                }
            }
        }

        public static void ReadTitleRows(IXMLNode node, GSPDBTitleRows ATitleRows)
        {
            // Clears first, so a missing c:TitleRows leaves no title rows.
            ATitleRows.Clear();
            if (node != null)
            {
                for (int i = 0; i < node.Childs.Count; i++)
                {
                    if (node.Childs[i].Name.ToLower().Equals("o:TitleRow".ToLower()))
                    {
                        ATitleRows.Add(new GSPDBTitleRow(ATitleRows));
                        ReadTitleRow(node.Childs[i], ATitleRows[i]);
                    }
                }
            }
        }

        public static void ReadTotalRowFieldSetting(IXMLNode node, GSPDBTotalRowFieldSetting ATotalRowFieldSetting)
        {
            // Before 2.2.3 MergeID and Value are child elements. From then on they are attributes.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.3"))
            {
                ATotalRowFieldSetting.MergeID = XmlHelper.ReadIntFromXML(node, "a:MergeID", 0);
                ATotalRowFieldSetting.Value = XmlHelper.ReadStrFromXML(node, "a:Value", null);
            }
            else
            {
                ATotalRowFieldSetting.MergeID = XmlHelper.ReadIntFromXMLAttr(node, "MergeID", 0);
                ATotalRowFieldSetting.Value = XmlHelper.ReadStrFromXMLAttr(node, "Value", null);
            }
            // Fixed-column total cells are centred, whether by the format reader's default or
            // directly when no CellFormat node is present.
            IXMLNode node2 = node.FindSingleChildByName("o:CellFormat");
            if (node2 != null)
            {
                if (ATotalRowFieldSetting.IsFixedCol)
                {
                    GSPDBGridSettingXMLBuilder.ReadCellFormat(node2, ATotalRowFieldSetting.CellFormat, BRITETIXHorzAlignment.haCenter);
                }
                else
                {
                    GSPDBGridSettingXMLBuilder.ReadCellFormat(node2, ATotalRowFieldSetting.CellFormat);
                }
            }
            else if (ATotalRowFieldSetting.IsFixedCol)
            {
                ATotalRowFieldSetting.CellFormat.HorzAlignment = BRITETIXHorzAlignment.haCenter;
            }
        }

        public static void ReadTotalRowFieldSettings(IXMLNode node, GSPDBTotalRowFieldSettings ATotalRowFieldSettings)
        {
            if (node != null)
            {
                ATotalRowFieldSettings.RowHeight = XmlHelper.ReadIntFromXML(node, "a:RowHeight", 0);
                // Files older than 1.0.18 use GDefTotalRowHeight, set by ReadTableSetting for the
                // current table, instead of the stored height.
                if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.18"))
                {
                    ATotalRowFieldSettings.RowHeight = GSPDBGridSettingXMLBuilder.GDefTotalRowHeight;
                }
                int num3 = 0;
                // Before 2.2.2 this path adds a new entry for every o:TotalRowFieldSetting child.
                // It then fills the entry numbered by num3, which counts matching children only,
                // so non-matching children leave no gaps.
                if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.2"))
                {
                    int num = 0;
                    while (num < node.Childs.Count)
                    {
                        if (node.Childs[num].Name.ToLower().Equals("o:TotalRowFieldSetting".ToLower()))
                        {
                            ATotalRowFieldSettings.Add(new GSPDBTotalRowFieldSetting(ATotalRowFieldSettings));
                            ReadTotalRowFieldSetting(node.Childs[num], ATotalRowFieldSettings[num3]);
                            num3++;
                        }
                        num++;
                    }
                }
                else
                {
                    IXMLNode node2 = node.FindSingleChildByName("c:FieldSettings");
                    if (node2 != null)
                    {
                        int num2 = 0;
                        while (num2 < node2.Childs.Count)
                        {
                            if (node2.Childs[num2].Name.ToLower().Equals("o:FieldSetting".ToLower()))
                            {
                                // Unlike the other Index lookups in this reader, this one reads
                                // the attribute directly and has no fallback value. The entry must
                                // already exist, because nothing is added on this path.
                                int index = node2.Childs[num2].Attributes["Index"].AsInteger;
                                ReadTotalRowFieldSetting(node2.Childs[num2], ATotalRowFieldSettings[index]);
                            }
                            num2++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads a layout file. A missing file throws BRITETIXConfigurationException with the file name
        /// before any parsing starts.
        /// </summary>
        public static void Read(string AFileName, GSPDBGridSetting gridSetting)
        {
            // The document object is created before the existence check, but it is loaded only
            // when the file exists.
            IXMLDocument aXMLDoc = XMLUtils.Create();
            if (!File.Exists(AFileName))
            {
                throw new BRITETIXConfigurationException(string.Format(Strings.SFileNotExist, AFileName));
            }
            aXMLDoc.LoadFromFile(AFileName);
            // Passes the document on for root checks, so the same unwrapping rules apply to file
            // and document input.
            Read(aXMLDoc, gridSetting);
        }

        public static void Read(IXMLDocument AXMLDoc, GSPDBGridSetting gridSetting)
        {
            // A null document and a document without a root element both throw the same
            // SNeedXMLNode error.
            if ((AXMLDoc == null) || (AXMLDoc.DocumentElement == null))
            {
                throw new BRITETIXConfigurationException(Strings.SNeedXMLNode);
            }
            // A wrapper root with a null first child throws SInvalidXMLNode here, whereas the node
            // overload reports the same case as SNeedXMLNode.
            if (AXMLDoc.DocumentElement.Name.ToLower().Equals("c:GridSettings".ToLower()))
            {
                if (AXMLDoc.DocumentElement.Childs[0] == null)
                {
                    throw new BRITETIXConfigurationException(Strings.SInvalidXMLNode);
                }
                Read(AXMLDoc.DocumentElement.Childs[0], gridSetting);
            }
            else
            {
                // Any other root is passed on unchanged. Read(node) then rejects it unless it is
                // o:GridSetting.
                Read(AXMLDoc.DocumentElement, gridSetting);
            }
        }
    }
}
