/*
 * Loads and saves grid rule settings, extension property lists and cell formats to and from an XML
 * node tree. Reading depends on the version string stored by SetDataVersion. That version picks
 * between older layouts and the current one. Older layouts keep values in child elements,
 * sometimes under other names. The current layout keeps most scalar values in attributes. Writers
 * always produce the current layout, and pass as defaults the same values the current-layout
 * readers fall back to. Because of this, a saved setting reads back intact only when the stored
 * version is at or above the newest threshold checked here, which is 2.2.3.
 */
namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    using Braletor.Common.Xml;
    using Braletor.BRITETIX.Core;
    using System;
    using System.Collections;
    using System.Drawing;

    /// <summary>
    /// Stateless apart from the static fields below, so every call shares one version setting
    /// across the whole process.
    /// </summary>
    public class GSPDBGridSettingXMLBuilder
    {
        /// <summary>
        /// Every Read method compares this value with fixed version thresholds. It must be set
        /// through SetDataVersion before reading a document, because a stale value from an earlier
        /// load would send the readers down the wrong layout branch.
        /// </summary>
        public static string GOldVersion = string.Empty;
        public static int GDefHeaderRowHeight = 0;
        public static int GDefTotalRowHeight = 0;

        /// <summary>
        /// Stores the version of the data about to be read. It affects only the Read methods, since
        /// the Write methods never consult it.
        /// </summary>
        public static void SetDataVersion(string AVersion)
        {
            GSPDBGridSettingXMLBuilder.GOldVersion = AVersion;
        }

        /// <summary>
        /// Fills an existing rule object from a node. The common fields come first, then the fields
        /// specific to the rule's RuleType. RuleType must match the concrete class, because each
        /// case casts directly and a mismatched object raises InvalidCastException. Rule types
        /// without a case keep only the common fields.
        /// </summary>
        public static void ReadGridRule(IXMLNode node, GSPDBGridRule rule)
        {
            // Before 2.2.3 the name and enabled flag were child elements. From 2.2.3 they are
            // attributes on the node itself, which is the form WriteGridRule produces.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.3"))
            {
                rule.RuleName = XmlHelper.ReadStrFromXML(node, "a:RuleName", null);
                rule.Enable = XmlHelper.ReadBoolFromXML(node, "a:Enable", false);
            }
            else
            {
                rule.RuleName = XmlHelper.ReadStrFromXMLAttr(node, "Name", null);
                rule.Enable = XmlHelper.ReadBoolFromXMLAttr(node, "Enable", false);
            }

            // These two conditions are child elements in every version. They are read before the
            // switch so that a type-specific case, such as the old reject-delete layout, can still
            // overwrite them afterwards.
            rule.RecordCondition = XmlHelper.ReadStrFromXML(node, "a:RecordCondition", null);
            rule.FieldCondition = XmlHelper.ReadStrFromXML(node, "a:FieldCondition", null);
            switch (rule.RuleType)
            {
                // The fallback here is true, unlike the other boolean flags. WriteGridRule passes
                // true as its default for AllowClear to match.
                case BRITETIXGridRuleType.grtClearCell:
                    ((GSPDBClearCellRule)rule).AllowClear = XmlHelper.ReadBoolFromXML(node, "a:AllowClear", true);
                    return;

                case BRITETIXGridRuleType.grtFont:
                    {
                        // FontColor falls back to black when absent. FontStyles goes through a
                        // byte, which keeps the low eight bits of the stored number. For example,
                        // a stored 5 becomes Bold | Underline.
                        GSPDBFontRule rule24 = (GSPDBFontRule)rule;
                        rule24.FontName = XmlHelper.ReadStrFromXML(node, "a:FontName", null);
                        rule24.FontSize = XmlHelper.ReadIntFromXML(node, "a:FontSize", 0);
                        rule24.FontColor = XmlHelper.ReadOleColorFromXML(node, "a:FontColor", Color.Black);
                        rule24.FontStyles = (FontStyle)((byte)XmlHelper.ReadIntFromXML(node, "a:FontStyles", 0));
                        return;
                    }
                case BRITETIXGridRuleType.grtBackColor:
                    {
                        GSPDBBackColorRule rule11 = (GSPDBBackColorRule)rule;
                        // Passing the rule's current BackColor as the fallback means a missing
                        // element leaves the colour the object already had.
                        rule11.BackColor = XmlHelper.ReadOleColorFromXML(node, "a:BackColor", rule11.BackColor);
                        return;
                    }
                case BRITETIXGridRuleType.grtEditStyle:
                    ((GSPDBEditStyleRule)rule).EditStyle = (BRITETIXEditStyle)XmlHelper.ReadIntFromXML(node, "a:EditStyle", 0);
                    return;

                case BRITETIXGridRuleType.grtBoundLine:
                    {
                        GSPDBBoundLineRule rule9 = (GSPDBBoundLineRule)rule;
                        rule9.RightLine = XmlHelper.ReadIntFromXML(node, "a:RightLine", 0);
                        rule9.BottomLine = XmlHelper.ReadIntFromXML(node, "a:BottomLine", 0);
                        rule9.Diagonal = XmlHelper.ReadIntFromXML(node, "a:Diagonal", 0);
                        rule9.AntiDiagonal = XmlHelper.ReadIntFromXML(node, "a:AntiDiagonal", 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtAlignment:
                    {
                        GSPDBAlignRule rule10 = (GSPDBAlignRule)rule;
                        rule10.HorzAlignment = (BRITETIXHorzAlignment)XmlHelper.ReadIntFromXML(node, "a:HorzAlignment", 0);
                        rule10.VertAlignment = (BRITETIXVertAlignment)XmlHelper.ReadIntFromXML(node, "a:VertAlignment", 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtMargin:
                    {
                        GSPDBMarginRule rule13 = (GSPDBMarginRule)rule;
                        // Before 2.1.2 there was one horizontal and one vertical margin. Each is
                        // copied to both sides. For example, HorzMargin 3 and VertMargin 1 give
                        // left 3, right 3, top 1 and bottom 1.
                        if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.1.2"))
                        {
                            rule13.LeftMargin = XmlHelper.ReadIntFromXML(node, "a:HorzMargin", 0);
                            rule13.RightMargin = XmlHelper.ReadIntFromXML(node, "a:HorzMargin", 0);
                            rule13.TopMargin = XmlHelper.ReadIntFromXML(node, "a:VertMargin", 0);
                            rule13.BottomMargin = XmlHelper.ReadIntFromXML(node, "a:VertMargin", 0);
                            return;
                        }
                        rule13.LeftMargin = XmlHelper.ReadIntFromXML(node, "a:LeftMargin", 0);
                        rule13.RightMargin = XmlHelper.ReadIntFromXML(node, "a:RightMargin", 0);
                        rule13.TopMargin = XmlHelper.ReadIntFromXML(node, "a:TopMargin", 0);
                        rule13.BottomMargin = XmlHelper.ReadIntFromXML(node, "a:BottomMargin", 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtReadonly:
                    ((GSPDBReadonlyRule)rule).Readonly = XmlHelper.ReadBoolFromXML(node, "a:Readonly", false);
                    return;

                case BRITETIXGridRuleType.grtCanFocus:
                    {
                        GSPDBCanFocusRule rule18 = (GSPDBCanFocusRule)rule;
                        rule18.CanFocus = XmlHelper.ReadBoolFromXML(node, "a:CanFocus", false);
                        return;
                    }
                case BRITETIXGridRuleType.grtHandleSymbol:
                    {
                        GSPDBHandleSymbolRule rule19 = (GSPDBHandleSymbolRule)rule;
                        rule19.HandleSymbol = XmlHelper.ReadBoolFromXML(node, "a:HandleSymbol", false);
                        return;
                    }
                case BRITETIXGridRuleType.grtImage:
                    {
                        GSPDBImageRule rule21 = (GSPDBImageRule)rule;
                        rule21.ImageIndex = XmlHelper.ReadIntFromXML(node, "a:ImageIndex", 0);
                        rule21.ImageLayout = (TCellImageLayout)XmlHelper.ReadIntFromXML(node, "a:ImageLayout", 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtComment:
                    {
                        GSPDBCommentRule rule22 = (GSPDBCommentRule)rule;
                        rule22.ShowComment = XmlHelper.ReadBoolFromXML(node, "a:ShowComment", false);
                        rule22.Comment = XmlHelper.ReadStrFromXML(node, "a:Comment", null);
                        return;
                    }
                case BRITETIXGridRuleType.grtVisible:
                    {
                        GSPDBVisibleRule rule23 = (GSPDBVisibleRule)rule;
                        rule23.InVisibleText = XmlHelper.ReadStrFromXML(node, "a:InVisibleText", null);
                        return;
                    }
                case BRITETIXGridRuleType.grtMerge:
                    {
                        GSPDBMergeRule rule26 = (GSPDBMergeRule)rule;
                        // Before 1.0.13 a merge was stored as an integer MergeID, which is turned
                        // into its decimal text. For example, 7 becomes "7". Later data stores the
                        // expression string directly.
                        if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.13"))
                        {
                            rule26.MergeExpr = XmlHelper.ReadIntFromXML(node, "a:MergeID", 0).ToString();
                            return;
                        }
                        rule26.MergeExpr = XmlHelper.ReadStrFromXML(node, "a:MergeExpr", null);
                        return;
                    }
                case BRITETIXGridRuleType.grtRejectDelete:
                    {
                        GSPDBRejectDeleteRule rule27 = (GSPDBRejectDeleteRule)rule;
                        if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.12"))
                        {
                            // Before 1.0.12 the delete condition had its own element. This
                            // replaces the RecordCondition read above the switch, so that line
                            // must stay before this one.
                            rule.RecordCondition = XmlHelper.ReadStrFromXML(node, "a:RejectDeleteCondition", null);
                        }
                        // IsTree is read for every version. Only the condition source depends on
                        // the version.
                        rule27.IsTree = XmlHelper.ReadIntFromXML(node, "a:IsTree", 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtRejectInsert:
                    {
                        GSPDBRejectInsertRule rule6 = (GSPDBRejectInsertRule)rule;
                        rule6.IsTree = XmlHelper.ReadIntFromXML(node, "a:IsTree", 0);
                        rule6.IsBefore = XmlHelper.ReadIntFromXML(node, "a:IsBefore", 0);
                        rule6.TableNames = XmlHelper.ReadStrFromXML(node, "a:TableNames", null);
                        rule6.Level = XmlHelper.ReadIntFromXML(node, "a:Level", 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtRejectInsertChild:
                    {
                        GSPDBRejectInsertChildRule rule7 = (GSPDBRejectInsertChildRule)rule;
                        rule7.IsTree = XmlHelper.ReadIntFromXML(node, "a:IsTree", 0);
                        rule7.IsBefore = XmlHelper.ReadIntFromXML(node, "a:IsBefore", 0);
                        rule7.TableNames = XmlHelper.ReadStrFromXML(node, "a:TableNames", null);
                        return;
                    }
                case BRITETIXGridRuleType.grtRejectMove:
                    {
                        GSPDBRejectMoveRule rule8 = (GSPDBRejectMoveRule)rule;
                        rule8.IsTree = XmlHelper.ReadIntFromXML(node, "a:IsTree", 0);
                        rule8.IsMoveUp = XmlHelper.ReadIntFromXML(node, "a:IsMoveUp", 0);
                        rule8.IncludeChild = XmlHelper.ReadIntFromXML(node, "a:IncludeChild", 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtRejectLevel:
                    {
                        GSPDBRejectLevelRule rule28 = (GSPDBRejectLevelRule)rule;
                        rule28.IsTree = XmlHelper.ReadIntFromXML(node, "a:IsTree", 0);
                        rule28.IsLevelUp = XmlHelper.ReadIntFromXML(node, "a:IsLevelUp", 0);
                        rule28.IsFixPos = XmlHelper.ReadIntFromXML(node, "a:IsFixPos", 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtEditForm:
                    {
                        GSPDBEditFormRule rule12 = (GSPDBEditFormRule)rule;
                        // The EditForm flag is read from the Enable child element, which
                        // WriteGridRule writes for this rule type in every version.
                        rule12.Enable = XmlHelper.ReadBoolFromXML(node, "a:Enable", false);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes a rule in the current layout only: name and enabled flag as attributes, and
        /// everything else as child elements. The field set for each RuleType mirrors the newest
        /// branch of ReadGridRule. A field added to one method needs the same element name and
        /// default in the other.
        /// </summary>
        public static void WriteGridRule(IXMLNode node, GSPDBGridRule rule)
        {
            // These attribute names are the ones ReadGridRule expects from 2.2.3 onward. Older
            // readers looked for child elements instead.
            XmlHelper.WriteStrToXMLAttr(node, "Name", rule.RuleName, null);
            XmlHelper.WriteBoolToXMLAttr(node, "Enable", rule.Enable, false);

            XmlHelper.WriteStrToXML(node, "a:RecordCondition", rule.RecordCondition, null);
            XmlHelper.WriteStrToXML(node, "a:FieldCondition", rule.FieldCondition, null);
            switch (rule.RuleType)
            {
                case BRITETIXGridRuleType.grtClearCell:
                    {
                        GSPDBClearCellRule rule24 = (GSPDBClearCellRule)rule;
                        // The default of true here matches the fallback ReadGridRule uses for
                        // AllowClear.
                        XmlHelper.WriteBoolToXML(node, "a:AllowClear", rule24.AllowClear, true);
                        return;
                    }
                case BRITETIXGridRuleType.grtFont:
                    {
                        GSPDBFontRule rule2 = (GSPDBFontRule)rule;
                        XmlHelper.WriteStrToXML(node, "a:FontName", rule2.FontName, null);
                        XmlHelper.WriteIntToXML(node, "a:FontSize", rule2.FontSize, 0);
                        // No default is passed for colours, unlike the other fields. ReadGridRule
                        // falls back to black for FontColor and to the rule's existing colour for
                        // BackColor.
                        XmlHelper.WriteOleColorToXML(node, "a:FontColor", rule2.FontColor);
                        // Flags are narrowed to a byte, matching the byte cast in ReadGridRule.
                        // For example, Bold | Italic is written as 3.
                        XmlHelper.WriteIntToXML(node, "a:FontStyles", (byte)rule2.FontStyles, 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtBackColor:
                    {
                        GSPDBBackColorRule rule25 = (GSPDBBackColorRule)rule;
                        XmlHelper.WriteOleColorToXML(node, "a:BackColor", rule25.BackColor);
                        return;
                    }
                case BRITETIXGridRuleType.grtEditStyle:
                    {
                        GSPDBEditStyleRule rule3 = (GSPDBEditStyleRule)rule;
                        XmlHelper.WriteIntToXML(node, "a:EditStyle", (int)rule3.EditStyle, 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtBoundLine:
                    {
                        GSPDBBoundLineRule rule4 = (GSPDBBoundLineRule)rule;
                        XmlHelper.WriteIntToXML(node, "a:RightLine", rule4.RightLine, 0);
                        XmlHelper.WriteIntToXML(node, "a:BottomLine", rule4.BottomLine, 0);
                        XmlHelper.WriteIntToXML(node, "a:Diagonal", rule4.Diagonal, 0);
                        XmlHelper.WriteIntToXML(node, "a:AntiDiagonal", rule4.AntiDiagonal, 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtAlignment:
                    {
                        GSPDBAlignRule rule5 = (GSPDBAlignRule)rule;
                        XmlHelper.WriteIntToXML(node, "a:HorzAlignment", (int)rule5.HorzAlignment, 0);
                        XmlHelper.WriteIntToXML(node, "a:VertAlignment", (int)rule5.VertAlignment, 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtMargin:
                    {
                        GSPDBMarginRule rule6 = (GSPDBMarginRule)rule;
                        XmlHelper.WriteIntToXML(node, "a:LeftMargin", rule6.LeftMargin, 0);
                        XmlHelper.WriteIntToXML(node, "a:RightMargin", rule6.RightMargin, 0);
                        XmlHelper.WriteIntToXML(node, "a:TopMargin", rule6.TopMargin, 0);
                        XmlHelper.WriteIntToXML(node, "a:BottomMargin", rule6.BottomMargin, 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtReadonly:
                    {
                        GSPDBReadonlyRule rule7 = (GSPDBReadonlyRule)rule;
                        XmlHelper.WriteBoolToXML(node, "a:Readonly", rule7.Readonly, false);
                        return;
                    }
                case BRITETIXGridRuleType.grtCanFocus:
                    {
                        GSPDBCanFocusRule rule8 = (GSPDBCanFocusRule)rule;
                        XmlHelper.WriteBoolToXML(node, "a:CanFocus", rule8.CanFocus, false);
                        return;
                    }
                case BRITETIXGridRuleType.grtHandleSymbol:
                    {
                        GSPDBHandleSymbolRule rule9 = (GSPDBHandleSymbolRule)rule;
                        XmlHelper.WriteBoolToXML(node, "a:HandleSymbol", rule9.HandleSymbol, false);
                        return;
                    }
                case BRITETIXGridRuleType.grtImage:
                    {
                        GSPDBImageRule rule10 = (GSPDBImageRule)rule;
                        XmlHelper.WriteIntToXML(node, "a:ImageIndex", rule10.ImageIndex, 0);
                        XmlHelper.WriteIntToXML(node, "a:ImageLayout", (int)rule10.ImageLayout, 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtComment:
                    {
                        GSPDBCommentRule rule11 = (GSPDBCommentRule)rule;
                        XmlHelper.WriteBoolToXML(node, "a:ShowComment", rule11.ShowComment, false);
                        XmlHelper.WriteStrToXML(node, "a:Comment", rule11.Comment, null);
                        return;
                    }
                case BRITETIXGridRuleType.grtVisible:
                    {
                        GSPDBVisibleRule rule12 = (GSPDBVisibleRule)rule;
                        XmlHelper.WriteStrToXML(node, "a:InVisibleText", rule12.InVisibleText, null);
                        return;
                    }
                case BRITETIXGridRuleType.grtMerge:
                    {
                        GSPDBMergeRule rule13 = (GSPDBMergeRule)rule;
                        // Only the expression form is written. The older integer MergeID element
                        // is never produced.
                        XmlHelper.WriteStrToXML(node, "a:MergeExpr", rule13.MergeExpr, null);
                        return;
                    }
                case BRITETIXGridRuleType.grtRejectDelete:
                    {
                        GSPDBRejectDeleteRule rule14 = (GSPDBRejectDeleteRule)rule;
                        // The delete condition is carried by the shared RecordCondition element
                        // written above, so only IsTree is written here.
                        XmlHelper.WriteIntToXML(node, "a:IsTree", rule14.IsTree, 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtRejectInsert:
                    {
                        GSPDBRejectInsertRule rule15 = (GSPDBRejectInsertRule)rule;
                        XmlHelper.WriteIntToXML(node, "a:IsTree", rule15.IsTree, 0);
                        XmlHelper.WriteIntToXML(node, "a:IsBefore", rule15.IsBefore, 0);
                        XmlHelper.WriteStrToXML(node, "a:TableNames", rule15.TableNames, null);
                        XmlHelper.WriteIntToXML(node, "a:Level", rule15.Level, 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtRejectInsertChild:
                    {
                        GSPDBRejectInsertChildRule rule16 = (GSPDBRejectInsertChildRule)rule;
                        XmlHelper.WriteIntToXML(node, "a:IsTree", rule16.IsTree, 0);
                        XmlHelper.WriteIntToXML(node, "a:IsBefore", rule16.IsBefore, 0);
                        XmlHelper.WriteStrToXML(node, "a:TableNames", rule16.TableNames, null);
                        return;
                    }
                case BRITETIXGridRuleType.grtRejectMove:
                    {
                        GSPDBRejectMoveRule rule17 = (GSPDBRejectMoveRule)rule;
                        XmlHelper.WriteIntToXML(node, "a:IsTree", rule17.IsTree, 0);
                        XmlHelper.WriteIntToXML(node, "a:IsMoveUp", rule17.IsMoveUp, 0);
                        XmlHelper.WriteIntToXML(node, "a:IncludeChild", rule17.IncludeChild, 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtRejectLevel:
                    {
                        GSPDBRejectLevelRule rule18 = (GSPDBRejectLevelRule)rule;
                        XmlHelper.WriteIntToXML(node, "a:IsTree", rule18.IsTree, 0);
                        XmlHelper.WriteIntToXML(node, "a:IsLevelUp", rule18.IsLevelUp, 0);
                        XmlHelper.WriteIntToXML(node, "a:IsFixPos", rule18.IsFixPos, 0);
                        return;
                    }
                case BRITETIXGridRuleType.grtEditForm:
                    {
                        GSPDBEditFormRule rule19 = (GSPDBEditFormRule)rule;
                        // This Enable element is what the grtEditForm case of ReadGridRule reads
                        // back. It is separate from the Enable attribute written at the top.
                        XmlHelper.WriteBoolToXML(node, "a:Enable", rule19.Enable, false);
                        break;
                    }
                default:
                    return;
            }
        }

        /// <summary>
        /// Rebuilds the collection from the node's children. Entries are cleared first, so a null
        /// node, or one with no matching children, leaves the collection empty. Otherwise each
        /// o:ExtPropDef child produces one new entry, in document order.
        /// </summary>
        public static void ReadExtPropDefs(IXMLNode node, BRITETIXExtPropDefs extPropDefs)
        {
            // Clearing happens before the null check, so a null node still empties the collection
            // rather than leaving entries from an earlier load.
            extPropDefs.Clear();
            if (node == null)
            {
                return;
            }

            IXMLNode node2;
            // Both branches walk the same children. They differ only in where Code and Value live:
            // child elements before 2.2.3, attributes afterwards.
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.3"))
            {
                for (int i = 0; i < node.Childs.Count; i++)
                {
                    node2 = node.Childs[i];
                    // Both sides are lower-cased, so the tag is matched without regard to case.
                    // Children with any other name are skipped.
                    if (node2.Name.ToLower().Equals("o:ExtPropDef".ToLower()))
                    {
                        // Insert(-1) supplies the new entry that is then filled in. Its Code and
                        // Value fall back to null when absent.
                        IGSPExtPropDef definition = extPropDefs.Insert(-1);
                        definition.Code = XmlHelper.ReadStrFromXML(node2, "a:Code", null);
                        definition.Value = XmlHelper.ReadStrFromXML(node2, "a:Value", null);
                    }
                }
                return;
            }
            for (int i = 0; i < node.Childs.Count; i++)
            {
                node2 = node.Childs[i];
                if (node2.Name.ToLower().Equals("o:ExtPropDef".ToLower()))
                {
                    IGSPExtPropDef iextPropDef = extPropDefs.Insert(-1);
                    iextPropDef.Code = XmlHelper.ReadStrFromXMLAttr(node2, "Code", null);
                    iextPropDef.Value = XmlHelper.ReadStrFromXMLAttr(node2, "Value", null);
                }
            }
        }

        /// <summary>
        /// Adds one o:ExtPropDef child per entry, in index order, with Code and Value as
        /// attributes. This is the layout the 2.2.3-and-later branch of ReadExtPropDefs reads.
        /// </summary>
        public static void WriteExtPropDefs(IXMLNode node, BRITETIXExtPropDefs extPropDefs)
        {
            for (int i = 0; i < extPropDefs.Count; i++)
            {
                IXMLNode node2 = node.AddChild("o:ExtPropDef");
                XmlHelper.WriteStrToXMLAttr(node2, "Code", extPropDefs[i].Code, null);
                XmlHelper.WriteStrToXMLAttr(node2, "Value", extPropDefs[i].Value, null);
            }
        }
        /// <summary>
        /// Fills a cell format from a node. Data older than 2.2.3 uses child elements and sets only
        /// the fields whose element is present, so absent ones keep their current values. Newer
        /// data uses attributes and assigns every field, substituting the same defaults
        /// WriteCellFormat passes. defHorzAlignment is used only in the newer branch.
        /// </summary>
        public static void ReadCellFormat(IXMLNode node, GSPDBCellFormat cellFormat, BRITETIXHorzAlignment defHorzAlignment)
        {
            if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.2.3"))
            {
                // In this branch, presence is tested on the first child of node while the value is
                // read through node itself. The node must therefore have at least one child, or
                // indexing Childs[0] throws.
                if (node.Childs[0].FindSingleChildByName("a:FontName") != null)
                {
                    cellFormat.FontName = XmlHelper.ReadStrFromXML(node, "a:FontName", null);
                }
                if (node.Childs[0].FindSingleChildByName("a:FontSize") != null)
                {
                    cellFormat.FontSize = XmlHelper.ReadIntFromXML(node, "a:FontSize", 0);
                }
                if (node.Childs[0].FindSingleChildByName("a:ForeColor") != null)
                {
                    cellFormat.ForeColor = XmlHelper.ReadOleColorFromXML(node, "a:ForeColor", Color.Black);
                }
                if (node.Childs[0].FindSingleChildByName("a:BackColor") != null)
                {
                    cellFormat.BackColor = XmlHelper.ReadOleColorFromXML(node, "a:BackColor", SystemColors.Window);
                    //版本号大于2.0.3的背景信息读取没有问题
                    if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.0.3"))
                    {
                        // Only an exact White value is replaced. Any other colour read from
                        // pre-2.0.3 data is kept as stored.
                        if (cellFormat.BackColor == Color.White)
                        {
                            cellFormat.BackColor = SystemColors.Window;
                        }
                    }
                }
                if (node.Childs[0].FindSingleChildByName("a:FontStyle") != null)
                {
                    cellFormat.FontStyle = (FontStyle)XmlHelper.ReadIntFromXML(node, "a:FontStyle", 0);
                }
                // Before 1.0.18 font style was stored as four separate booleans. The combined
                // result replaces any FontStyle read just above, even when no flag is set. For
                // example, IsBold and IsUnderLine true give Regular | Bold | Underline, which is
                // 5.
                if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.18"))
                {
                    ArrayList styleList = new ArrayList();
                    if (node.Childs[0].FindSingleChildByName("a:IsBold") != null && XmlHelper.ReadBoolFromXML(node, "a:IsBold", false))
                    {
                        styleList.Add(FontStyle.Bold);
                    }
                    if (node.Childs[0].FindSingleChildByName("a:IsItalic") != null && XmlHelper.ReadBoolFromXML(node, "a:IsItalic", false))
                    {
                        styleList.Add(FontStyle.Italic);
                    }
                    if (node.Childs[0].FindSingleChildByName("a:IsUnderLine") != null && XmlHelper.ReadBoolFromXML(node, "a:IsUnderLine", false))
                    {
                        styleList.Add(FontStyle.Underline);
                    }
                    if (node.Childs[0].FindSingleChildByName("a:IsStrikeOut") != null && XmlHelper.ReadBoolFromXML(node, "a:IsStrikeOut", false))
                    {
                        styleList.Add(FontStyle.Strikeout);
                    }

                    // Regular is zero, so OR-ing starts from no flags. An empty list yields
                    // Regular.
                    FontStyle fontStyle = FontStyle.Regular;
                    foreach (FontStyle style in styleList)
                    {
                        fontStyle |= style;
                    }
                    cellFormat.FontStyle = fontStyle;
                }

                // Data before 1.0.6 had no line widths, so all six are reset to zero rather than
                // left at their prior values.
                if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("1.0.6"))
                {
                    cellFormat.LeftLineWidth = 0;
                    cellFormat.TopLineWidth = 0;
                    cellFormat.RightLineWidth = 0;
                    cellFormat.BottomLineWidth = 0;
                    cellFormat.DiagonalWidth = 0;
                    cellFormat.AntiDiagonalWidth = 0;
                }
                else
                {
                    // From 1.0.6, each width is taken only if its element exists, as with the
                    // other fields in this branch.
                    if (node.Childs[0].FindSingleChildByName("a:LeftLineWidth") != null)
                    {
                        cellFormat.LeftLineWidth = XmlHelper.ReadIntFromXML(node, "a:LeftLineWidth", 0);
                    }
                    if (node.Childs[0].FindSingleChildByName("a:TopLineWidth") != null)
                    {
                        cellFormat.TopLineWidth = XmlHelper.ReadIntFromXML(node, "a:TopLineWidth", 0);
                    }
                    if (node.Childs[0].FindSingleChildByName("a:RightLineWidth") != null)
                    {
                        cellFormat.RightLineWidth = XmlHelper.ReadIntFromXML(node, "a:RightLineWidth", 0);
                    }
                    if (node.Childs[0].FindSingleChildByName("a:BottomLineWidth") != null)
                    {
                        cellFormat.BottomLineWidth = XmlHelper.ReadIntFromXML(node, "a:BottomLineWidth", 0);
                    }
                    if (node.Childs[0].FindSingleChildByName("a:DiagonalWidth") != null)
                    {
                        cellFormat.DiagonalWidth = XmlHelper.ReadIntFromXML(node, "a:DiagonalWidth", 0);
                    }
                    if (node.Childs[0].FindSingleChildByName("a:AntiDiagonalWidth") != null)
                    {
                        cellFormat.AntiDiagonalWidth = XmlHelper.ReadIntFromXML(node, "a:AntiDiagonalWidth", 0);
                    }
                }
                if (node.Childs[0].FindSingleChildByName("a:HorzAlignment") != null)
                {
                    cellFormat.HorzAlignment = (BRITETIXHorzAlignment)XmlHelper.ReadIntFromXML(node, "a:HorzAlignment", 0);
                }
                if (node.Childs[0].FindSingleChildByName("a:VertAlignment") != null)
                {
                    cellFormat.VertAlignment = (BRITETIXVertAlignment)XmlHelper.ReadIntFromXML(node, "a:VertAlignment", 0);
                }
                if (node.Childs[0].FindSingleChildByName("a:FormatStr") != null)
                {
                    cellFormat.FormatStr = XmlHelper.ReadStrFromXML(node, "a:FormatStr", null);
                }
                if (node.Childs[0].FindSingleChildByName("a:NullIsZero") != null)
                {
                    cellFormat.NullIsZero = XmlHelper.ReadBoolFromXML(node, "a:NullIsZero", false);
                }

                // The same margin split as the margin rule. Before 2.1.2 one horizontal and one
                // vertical value each fill two sides. Each pair is set only if its element is
                // present.
                if (BRITETIXHelper.EvaluateVersion(GSPDBGridSettingXMLBuilder.GOldVersion) < BRITETIXHelper.EvaluateVersion("2.1.2"))
                {
                    if (node.Childs[0].FindSingleChildByName("a:HorzMargin") != null)
                    {
                        cellFormat.LeftMargin = XmlHelper.ReadIntFromXML(node, "a:HorzMargin", 0);
                        cellFormat.RightMargin = XmlHelper.ReadIntFromXML(node, "a:HorzMargin", 0);
                    }
                    if (node.Childs[0].FindSingleChildByName("a:VertMargin") != null)
                    {
                        cellFormat.TopMargin = XmlHelper.ReadIntFromXML(node, "a:VertMargin", 0);
                        cellFormat.BottomMargin = XmlHelper.ReadIntFromXML(node, "a:VertMargin", 0);
                    }
                }
                else
                {
                    if (node.Childs[0].FindSingleChildByName("a:LeftMargin") != null)
                    {
                        cellFormat.LeftMargin = XmlHelper.ReadIntFromXML(node, "a:LeftMargin", 0);
                    }
                    if (node.Childs[0].FindSingleChildByName("a:RightMargin") != null)
                    {
                        cellFormat.RightMargin = XmlHelper.ReadIntFromXML(node, "a:RightMargin", 0);
                    }
                    if (node.Childs[0].FindSingleChildByName("a:TopMargin") != null)
                    {
                        cellFormat.TopMargin = XmlHelper.ReadIntFromXML(node, "a:TopMargin", 0);
                    }
                    if (node.Childs[0].FindSingleChildByName("a:BottomMargin") != null)
                    {
                        cellFormat.BottomMargin = XmlHelper.ReadIntFromXML(node, "a:BottomMargin", 0);
                    }
                }

                if (node.Childs[0].FindSingleChildByName("a:ImageIndex") != null)
                {
                    cellFormat.ImageIndex = XmlHelper.ReadIntFromXML(node, "a:ImageIndex", 0);
                }
                if (node.Childs[0].FindSingleChildByName("a:ImageLayout") != null)
                {
                    cellFormat.ImageLayout = (TCellImageLayout)XmlHelper.ReadIntFromXML(node, "a:ImageLayout", 0);
                }
            }
            else
            {
                // Every assignment here supplies a fallback for an absent attribute. These
                // fallbacks equal the defaults passed in WriteCellFormat, so a value that matches
                // its default reads back unchanged.
                cellFormat.FontName = XmlHelper.ReadStrFromXMLAttr(node, "FontName", "宋体");
                cellFormat.FontSize = XmlHelper.ReadIntFromXMLAttr(node, "FontSize", 9);
                cellFormat.ForeColor = XmlHelper.ReadOleColorFromXMLAttr(node, "ForeColor", GSPDBGridSettingConsts.DefForeColor);
                cellFormat.BackColor = XmlHelper.ReadOleColorFromXMLAttr(node, "BackColor", GSPDBGridSettingConsts.DefBackColor);
                // As with rules, the stored number is narrowed to a byte before the FontStyle
                // cast.
                cellFormat.FontStyle = (FontStyle)((byte)XmlHelper.ReadIntFromXMLAttr(node, "FontStyle", 0));
                cellFormat.LeftLineWidth = XmlHelper.ReadIntFromXMLAttr(node, "LeftLineWidth", 0);
                cellFormat.TopLineWidth = XmlHelper.ReadIntFromXMLAttr(node, "TopLineWidth", 0);
                cellFormat.RightLineWidth = XmlHelper.ReadIntFromXMLAttr(node, "RightLineWidth", 0);
                cellFormat.BottomLineWidth = XmlHelper.ReadIntFromXMLAttr(node, "BottomLineWidth", 0);
                cellFormat.DiagonalWidth = XmlHelper.ReadIntFromXMLAttr(node, "DiagonalWidth", 0);
                cellFormat.AntiDiagonalWidth = XmlHelper.ReadIntFromXMLAttr(node, "AntiDiagonalWidth", 0);
                // This is the only field whose fallback comes from the caller. A format written
                // with a given defHorzAlignment needs the same value on reading.
                cellFormat.HorzAlignment = (BRITETIXHorzAlignment)XmlHelper.ReadIntFromXMLAttr(node, "HorzAlignment", (int)defHorzAlignment);
                cellFormat.VertAlignment = (BRITETIXVertAlignment)XmlHelper.ReadIntFromXMLAttr(node, "VertAlignment", 0);
                // FormatStr falls back to the empty string here, unlike the old branch, which
                // passes null.
                cellFormat.FormatStr = XmlHelper.ReadStrFromXMLAttr(node, "FormatStr", "");
                cellFormat.NullIsZero = XmlHelper.ReadBoolFromXMLAttr(node, "NullIsZero", false);
                // Margins fall back to 2 on each side, while line widths and vertical alignment
                // fall back to 0.
                cellFormat.LeftMargin = XmlHelper.ReadIntFromXMLAttr(node, "LeftMargin", 2);
                cellFormat.RightMargin = XmlHelper.ReadIntFromXMLAttr(node, "RightMargin", 2);
                cellFormat.TopMargin = XmlHelper.ReadIntFromXMLAttr(node, "TopMargin", 2);
                cellFormat.BottomMargin = XmlHelper.ReadIntFromXMLAttr(node, "BottomMargin", 2);
                // The fallback of -1 for ImageIndex differs from the 0 used by the image rule
                // reader.
                cellFormat.ImageIndex = XmlHelper.ReadIntFromXMLAttr(node, "ImageIndex", -1);
                cellFormat.ImageLayout = (TCellImageLayout)XmlHelper.ReadIntFromXMLAttr(node, "ImageLayout", 0);
            }
        }

        /// <summary>
        /// Uses haAuto as the horizontal-alignment fallback. It pairs with the two-argument
        /// WriteCellFormat.
        /// </summary>
        public static void ReadCellFormat(IXMLNode node, GSPDBCellFormat cellFormat)
        {
            ReadCellFormat(node, cellFormat, BRITETIXHorzAlignment.haAuto);
        }

        /// <summary>
        /// Writes every field as an attribute in the current layout, whatever version was set for
        /// reading. Each default argument must stay equal to the fallback in the newer branch of
        /// ReadCellFormat, including defHorzAlignment for HorzAlignment.
        /// </summary>
        public static void WriteCellFormat(IXMLNode node, GSPDBCellFormat cellFormat, BRITETIXHorzAlignment defHorzAlignment)
        {
            XmlHelper.WriteStrToXMLAttr(node, "FontName", cellFormat.FontName, "宋体");
            XmlHelper.WriteIntToXMLAttr(node, "FontSize", cellFormat.FontSize, 9);
            XmlHelper.WriteOleColorToXMLAttr(node, "ForeColor", cellFormat.ForeColor, GSPDBGridSettingConsts.DefForeColor);
            XmlHelper.WriteOleColorToXMLAttr(node, "BackColor", cellFormat.BackColor, GSPDBGridSettingConsts.DefBackColor);
            // Narrowed to a byte, matching the byte cast used when reading FontStyle back.
            XmlHelper.WriteIntToXMLAttr(node, "FontStyle", (byte)cellFormat.FontStyle, 0);
            XmlHelper.WriteIntToXMLAttr(node, "LeftLineWidth", cellFormat.LeftLineWidth, 0);
            XmlHelper.WriteIntToXMLAttr(node, "TopLineWidth", cellFormat.TopLineWidth, 0);
            XmlHelper.WriteIntToXMLAttr(node, "RightLineWidth", cellFormat.RightLineWidth, 0);
            XmlHelper.WriteIntToXMLAttr(node, "BottomLineWidth", cellFormat.BottomLineWidth, 0);
            XmlHelper.WriteIntToXMLAttr(node, "DiagonalWidth", cellFormat.DiagonalWidth, 0);
            XmlHelper.WriteIntToXMLAttr(node, "AntiDiagonalWidth", cellFormat.AntiDiagonalWidth, 0);
            // The caller's defHorzAlignment is the default here. Reading must use the same value,
            // or a format that matched it comes back with a different alignment.
            XmlHelper.WriteIntToXMLAttr(node, "HorzAlignment", (int)cellFormat.HorzAlignment, (int)defHorzAlignment);
            XmlHelper.WriteIntToXMLAttr(node, "VertAlignment", (int)cellFormat.VertAlignment, 0);
            XmlHelper.WriteStrToXMLAttr(node, "FormatStr", cellFormat.FormatStr, "");
            XmlHelper.WriteBoolToXMLAttr(node, "NullIsZero", cellFormat.NullIsZero, false);
            XmlHelper.WriteIntToXMLAttr(node, "LeftMargin", cellFormat.LeftMargin, 2);
            XmlHelper.WriteIntToXMLAttr(node, "RightMargin", cellFormat.RightMargin, 2);
            XmlHelper.WriteIntToXMLAttr(node, "TopMargin", cellFormat.TopMargin, 2);
            XmlHelper.WriteIntToXMLAttr(node, "BottomMargin", cellFormat.BottomMargin, 2);
            XmlHelper.WriteIntToXMLAttr(node, "ImageIndex", cellFormat.ImageIndex, -1);
            XmlHelper.WriteIntToXMLAttr(node, "ImageLayout", (int)cellFormat.ImageLayout, 0);
        }

        /// <summary>
        /// Uses haAuto, pairing with the two-argument ReadCellFormat overload.
        /// </summary>
        public static void WriteCellFormat(IXMLNode node, GSPDBCellFormat cellFormat)
        {
            WriteCellFormat(node, cellFormat, BRITETIXHorzAlignment.haAuto);
        }
    }
}
