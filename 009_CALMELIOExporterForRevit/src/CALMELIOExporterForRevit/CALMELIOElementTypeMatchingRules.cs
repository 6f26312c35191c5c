/*
 * Loads element-type matching rules from the tables of a GSP model database and matches Revit
 * elements against them during export. Init has to run before any lookup: it binds the table
 * handles through OpenBRITETIX, rebuilds the key-to-rule tree from the model element type records,
 * and fills the specialty dictionaries once. Each rule carries its property and quantity
 * definitions. HandleRule then reads that tree by family key for one element at a time and writes
 * insulation hosts and floors into the shared MatchingResults, which ElementsMatching exposes.
 * ClearTmpData calls Clear on every rule, and Dispose releases the rule tree and the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cliext;
using cliext.impl;
using GeoPool;
using Braletor.BRITETIX.Core;

namespace CALMELIOExporterForRevit
{
    /// <summary>
    /// Owns the rule tree and the result object, and disposes both.
    /// </summary>
    public class CALMELIOElementTypeMatchingRules : IDisposable
    {
        #region 构造

        /// <summary>
        /// Creates empty collections and sets the table names that Init later opens. No database is
        /// read until Init runs.
        /// </summary>
        public CALMELIOElementTypeMatchingRules()
        {
            m_CurrentMatchingResults = new MatchingResults();
            m_rules = new StringRuleMap();
            // 幕墙与其嵌板、竖挺合并为父子构件
            m_listParentElementName = new List<string> { "幕墙" };
            m_listChildElementName = new List<string> { "嵌板", "竖挺" };
            m_specName_ElementName = new Dictionary<string, List<string>>();
            m_specName_ElementNameMep = new Dictionary<string, List<string>>();
            m_element_Name_ID = new Dictionary<string, int>();
            m_elementTypeGroupToRule = new Dictionary<string, string>();
            m_revitKeyToElementID = new Dictionary<string, ElementTypeEnum>();
            m_specToSystem = new Dictionary<string, string>();

            // 图元模型表名
            ptnCategory = "ElementTypeProp";
            ptnCategoryGCL = "ElementTypeQty";
            ptnFamily = "ModelElementType";
            ptnProperty = "ModelProp";
            ptnPropertyGCL = "ModelQty";
            ptnElementType = "ElementType";
            ptnSpecialty = "Specialty";
            ptnSpecToSystem = "SpecToSystem";
        }

        /// <summary>
        /// Rebuilds the rule tree from scratch on every call, because m_rules is cleared first. The
        /// specialty dictionaries are filled only on the first call that finds m_element_Name_ID
        /// empty.
        /// </summary>
        public void Init(IGSPModel model)
        {
            // 打开GSP
            OpenBRITETIX(model);

            // 初始化规则集合 清空所有规则
            m_rules.clear();

            // 读取规则
            // 打开图元模型库表
            IGSPView recordView = m_tabFamily.CreateView("", null);
            // Sorting by ElementTypeID keeps records of one type next to each other. Because of
            // that, the handler lookup below runs only when the type changes.
            recordView.Sort("ElementTypeID");

            // 进度条设置
            using (ProgressWorker progressWorker = new ProgressWorker(null))
            {
                progressWorker.SetCount(recordView.RecordCount, CALMELIOExporterUtil.Properties.Resources.export_initrule);

                // Caches the handler of the previous record. Consecutive records with the same
                // ElementType reuse it instead of querying HandlerRegistry again.
                ElementHandler lastCALMELIOHandler = null;
                for (int recordId = 0; recordId < recordView.RecordCount; ++recordId)
                {
                    progressWorker.UpdateProgressBar();

                    string revitKey = recordView[recordId].GetAsString("ModelType");
                    CALMELIOElementTypeMatchingRule rule = new CALMELIOElementTypeMatchingRule();
                    rule.Condition = recordView[recordId].GetAsString("Condition");
                    rule.m_family = revitKey;
                    rule.ElementType = (ElementTypeEnum)recordView[recordId].GetAsInteger("ElementTypeID");
                    rule.m_isBlur = recordView[recordId].GetAsBoolean("IsBlur");

                    // This is written for every record, even ones later left out of m_rules. When
                    // several records share a key, the last one read wins.
                    m_revitKeyToElementID[revitKey] = rule.ElementType;
                    // Both bounds are inclusive. For example, type 6000 or 11199 marks the rule as
                    // MEP, while 11200 does not.
                    if ((int)rule.ElementType >= MepElementTypeFirst && (int)rule.ElementType <= MepElementTypeLast)
                    {
                        rule.m_isMep = true;
                    }

                    // 构件类型处理方法 处理导出的类型属性等信息
                    if (lastCALMELIOHandler == null || lastCALMELIOHandler.ElementType != rule.ElementType)
                    {
                        lastCALMELIOHandler = HandlerRegistry.Instance.GetCALMELIOHandler(rule.ElementType);
                    }

                    rule.Element_Handler = lastCALMELIOHandler;

                    // 属性映射 从映射表中获取相关信息
                    string sqlClause = string.Format("ElementTypeID = {0}", (int)rule.ElementType);
                    // These are the property definitions of this element type. They are read
                    // before the type record because their count decides whether a rule is kept at
                    // all.
                    IGSPRecordList theRecordList = m_tabCategory.CreateRecordList(sqlClause, null);
                    string strSpecialtyName = null;

                    // 读取族信息
                    IGSPRecord recFamily = m_tabElementType.Locate("ElementTypeID", (int)rule.ElementType);
                    // A rule is inserted only when its type record exists and the type has at
                    // least one property definition. Otherwise the record ends here, although its
                    // handler and key mapping are already set.
                    if (recFamily != null && theRecordList.Count != 0)
                    {
                        string strElementName = recFamily.GetAsString("Name");
                        rule.m_ElementName = strElementName;

                        // A name in neither list leaves m_edoType at its default.
                        if (m_listParentElementName.Contains(strElementName))
                        {
                            rule.m_edoType = EDOElementType.PARENT_ELEMENT;
                        }
                        else if (m_listChildElementName.Contains(rule.m_ElementName))
                        {
                            rule.m_edoType = EDOElementType.CHILE_ELEMENT;
                        }

                        // 读取专业
                        IGSPRecord recSpec = m_tabSpecialty.FindByID(recFamily.GetAsInteger("SpecialtyID"));
                        if (recSpec != null)
                        {
                            strSpecialtyName = recSpec.GetAsString("Name");
                        }

                        if (strSpecialtyName != null)
                        {
                            rule.m_specName = strSpecialtyName;
                        }

                        // 读取属性
                        for (int j = 0; j < theRecordList.Count; ++j)
                        {
                            // Definitions with a null or blank name are skipped but still use up
                            // an index j.
                            string strName = theRecordList[j].GetAsString("Name");
                            if (strName == null)
                            {
                                continue;
                            }

                            strName = strName.Trim();
                            if (strName == "")
                            {
                                continue;
                            }

                            stElementTypeProp rotp = new stElementTypeProp();
                            rotp.name = theRecordList[j].GetAsString("Code");
                            rotp.displayName = strName;
                            rotp.isSystem = true;
                            rotp.valueType = (UInt64)theRecordList[j].GetAsInteger("ValueType");
                            rotp.unit = theRecordList[j].GetAsString("Unit");
                            rotp.isGCL = false;
                            rotp.isGuiGe = theRecordList[j].GetAsBoolean("IsSpec");
                            rotp.isSegmentFilterField = theRecordList[j].GetAsBoolean("IsSegmentFilterField");
                            rotp.isBillFilterField = theRecordList[j].GetAsBoolean("IsBillFilterField");
                            rotp.isEnableSum = false;
                            // The index comes from the raw position, so skipped rows leave gaps.
                            // For example, if row 1 is blank, the kept rows get 1 and 3.
                            rotp.displayIndex = (int)j + 1;

                            // 获取表达式
                            sqlClause = string.Format("(ElementTypePropID = {0}) and (ModelElementTypeID = {1})", theRecordList[j].ID, recordView[recordId].ID);
                            IGSPRecordList theRecordListProp = m_tabProperty.CreateRecordList(sqlClause, null);

                            if (theRecordListProp.Count > 0)
                            {
                                rotp.expression = theRecordListProp[0].GetAsString("ModelProp");
                            }
                            else
                            {
                                // An empty expression marks a property that this model record does
                                // not map.
                                rotp.expression = "";
                            }

                            rule.ElementTypeProps.Add(rotp);
                        }

                        // 读取工程量表达式
                        sqlClause = string.Format("ElementTypeID = {0}", (int)rule.ElementType);
                        // Quantity definitions go into the same ElementTypeProps list after the
                        // properties, flagged by isGCL. Only quantities read IsEnableSum.
                        theRecordList = m_tabCategoryGCL.CreateRecordList(sqlClause, null);

                        if (theRecordList.Count > 0)
                        {
                            for (int j = 0; j < theRecordList.Count; ++j)
                            {
                                string strName = theRecordList[j].GetAsString("Name");
                                if (strName == null)
                                {
                                    continue;
                                }

                                strName = strName.Trim();
                                if (strName == "")
                                {
                                    continue;
                                }

                                stElementTypeProp rotp = new stElementTypeProp();
                                rotp.name = theRecordList[j].GetAsString("Code");
                                rotp.displayName = (strName);
                                rotp.isSystem = true;
                                rotp.valueType = (UInt64)theRecordList[j].GetAsInteger("ValueType");
                                rotp.unit = theRecordList[j].GetAsString("Unit");
                                rotp.isGCL = true;
                                rotp.isGuiGe = false;
                                rotp.isSegmentFilterField = false;
                                rotp.isBillFilterField = false;
                                rotp.isEnableSum = theRecordList[j].GetAsBoolean("IsEnableSum");
                                // The numbering restarts at 1 here, so a property and a quantity
                                // can share a displayIndex.
                                rotp.displayIndex = (int)j + 1;

                                // 获取表达式
                                sqlClause = string.Format("(ElementTypeQtyID = {0}) and (ModelElementTypeID = {1})", theRecordList[j].ID, recordView[recordId].ID);
                                IGSPRecordList theRecordListQty = m_tabPropertyGCL.CreateRecordList(sqlClause, null);

                                if (theRecordListQty.Count > 0)
                                {
                                    rotp.expression = theRecordListQty[0].GetAsString("ModelQty");
                                }
                                else
                                {
                                    rotp.expression = "";
                                }

                                rule.ElementTypeProps.Add(rotp);
                            }
                        }

                        // Records with the same revitKey each add a rule. HandleRule walks the
                        // adjacent nodes that carry one key.
                        m_rules.insert(StringRuleMapTraits.make_value(revitKey, rule));
                    }
                }

                // This runs only while m_element_Name_ID is empty, so later Init calls keep the
                // dictionaries built the first time.
                if (m_element_Name_ID.Count <= 0)
                {
                    // 读取构件类型相关信息
                    for (int nSpecIndex = 0; nSpecIndex < m_tabSpecialty.RecordCount; ++nSpecIndex)
                    {
                        int iSpecID = m_tabSpecialty[nSpecIndex].ID;
                        // Together with the two checks below, this keeps specialty record IDs 1,
                        // 3, 4, 6 to 15 and 20.
                        if (iSpecID == 2) //上下水排除
                        {
                            continue;
                        }
                        if (iSpecID == 5) //弱点排除
                        {
                            continue;
                        }
                        if (iSpecID > 15 && iSpecID != 20) //其他及土建排除
                        {
                            continue;
                        }
                        string strSpecName = m_tabSpecialty[nSpecIndex].GetAsString("Name");
                        List<string> vecElementNameInSpec = new List<string>();

                        // 加载 IGSP
                        // 先打开模型库中的图元模型
                        string query = string.Format("(SpecialtyID = {0}) and (Visible = true) and (NodeType = 2)", m_tabSpecialty[nSpecIndex].GetAsInteger("SpecialtyID"));
                        IGSPRecordList rl = m_tabElementType.CreateRecordList(query, null);

                        for (int nElementIndex = 0; nElementIndex < rl.Count; ++nElementIndex)
                        {
                            string strElementName = rl[nElementIndex].GetAsString("Name");
                            vecElementNameInSpec.Add(strElementName);
                            // The key joins the names as "SpecName_ElementName". A repeated pair
                            // overwrites the earlier ID.
                            query = strSpecName + "_" + strElementName;
                            m_element_Name_ID[query] = rl[nElementIndex].GetAsInteger("ElementTypeID");
                        }

                        // Specialty IDs 6 to 11 go to the MEP dictionary and every other kept ID
                        // goes to the general one. A repeated specialty name replaces the earlier
                        // list.
                        if (iSpecID >= 6 && iSpecID <= 11) //暖电氧阀燃消
                        {
                            m_specName_ElementNameMep[strSpecName] = vecElementNameInSpec;
                        }
                        else
                        {
                            m_specName_ElementName[strSpecName] = vecElementNameInSpec;
                        }
                    }

                    // Maps each specialty name to its SpecList text. A duplicate name keeps the
                    // last row.
                    for (int nSpecIndex = 0; nSpecIndex < m_tabSpecToSystem.RecordCount; ++nSpecIndex)
                    {
                        string strSpec = m_tabSpecToSystem[nSpecIndex].GetAsString("Name");
                        string strSystem = m_tabSpecToSystem[nSpecIndex].GetAsString("SpecList");
                        m_specToSystem[strSpec] = strSystem;
                    }
                }
            }

        }

        #endregion

        #region 公共接口
        /// <summary>
        /// Walks the whole tree from the head's left node until it returns to the head sentinel. It
        /// returns the first rule met whose ElementType matches, or null. The cost is linear in the
        /// number of rules.
        /// </summary>
        public CALMELIOElementTypeMatchingRule GetElementRule(ElementTypeEnum elementID)
        {
            StringRuleNode head = m_rules._Myhead;
            NodeIterator end = new NodeIterator();
            end._Mynode = head;
            NodeIterator iter = new NodeIterator();
            iter._Mynode = head._Left;
            while (!iter.equal_to(ref end))
            {
                StringRuleNode node = iter._Mynode;
                CALMELIOElementTypeMatchingRule rule = node._Value.second;
                if (rule.ElementType == elementID)
                {
                    return rule;
                }

                iter._Mynode = node.next_node();
            }

            return null;
        }

        /// <summary>
        /// Matches one collected element against the rules kept under its family key, the key
        /// MetaConfigForm writes: the type's family name, with the system-family prefix for the
        /// system classes. Flag 0: one rule by its name condition; 1: one rule by a layer
        /// condition; 2: several rules, for the user to choose; 3: one fuzzy rule, tried only when
        /// no other rule matches; -1 (no rule): the element is unknown and still returned. Pipe
        /// insulation is matched and exported as its host pipe, which carries it.
        /// </summary>
        public ElementData HandleRule(Autodesk.Revit.DB.Element element)
        {
            // Returns null for a missing or deleted element, and nothing is written to the
            // results.
            if (element == null || !element.IsValidObject)
                return null;
            ElementData eData = new ElementData();
            Autodesk.Revit.DB.Plumbing.PipeInsulation insulation = element as Autodesk.Revit.DB.Plumbing.PipeInsulation;
            // Only a PipeInsulation whose host can be resolved is redirected. Any other element,
            // or insulation without a host, is matched as itself.
            Autodesk.Revit.DB.Element host = insulation == null ? null : element.Document.GetElement(insulation.HostElementId);
            if (host != null)
            {
                eData.PipeInsulation_D = insulation;
                m_CurrentMatchingResults.ElmentPipeInsulation[host] = (ulong)insulation.Id.IntegerValue;
                // This must run before element is reassigned, because it reads the insulation's
                // own floor entry and copies it to the host.
                m_CurrentMatchingResults.ElementToFloorMap[host] = m_CurrentMatchingResults.ElementToFloorMap[element];
                element = host;
            }
            eData.Element_D = element;
            eData.InitParmeter();
            // 每次导出重新生成构件的形体
            GeoBuilder.SetElementGeometryCache(element, null);

            // An element without a type keeps the empty key, so it can only match rules stored
            // under an empty family key.
            string revitKey = "";
            Autodesk.Revit.DB.Element elementType = element.Document.GetElement(element.GetTypeId());
            if (elementType != null)
            {
                eData.TypeName = elementType.Name;
                Autodesk.Revit.DB.Parameter param = elementType.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME);
                eData.FamilyName = param != null && param.AsString() != null ? param.AsString() : "";
                // Array.IndexOf compares the exact runtime type, not inheritance. Only the listed
                // classes get the prefix. For example, a Wall's key is the prefix followed by its
                // family name.
                revitKey = (Array.IndexOf(s_systemFamilyClasses, element.GetType()) >= 0 ? CALMELIOExporterUtil.Properties.Resources.metaForm_systemfamily : "") + eData.FamilyName;
            }

            List<CALMELIOElementTypeMatchingRule> blurRules = new List<CALMELIOElementTypeMatchingRule>();
            bool isEqual = false;
            // Starts at the first node with this key and stops at the head sentinel or at the
            // first node with a different key. Fuzzy rules are held back, and the others are added
            // directly.
            for (StringRuleNode node = m_rules.find_node(revitKey); node != m_rules._Myhead && node._Value.first == revitKey; node = node.next_node())
            {
                CALMELIOElementTypeMatchingRule rule = node._Value.second;
                if (!rule.IsMatch(element, eData.FamilyName, eData.TypeName, ref isEqual))
                    continue;
                if (rule.m_isBlur)
                    blurRules.Add(rule);
                else
                    eData.AddRule(rule);
            }
            // Fuzzy matches are used only when no exact rule matched. Otherwise they are
            // discarded.
            if (eData.VecRule.size() == 0)
            {
                foreach (CALMELIOElementTypeMatchingRule rule in blurRules)
                    eData.AddRule(rule);
            }

            // With exactly one rule, a fuzzy rule gives 3, a condition starting with "layer" gives
            // 1, and anything else gives 0. With more than one, the flag is 2. With none, the flag
            // is not set here.
            if (eData.VecRule.size() == 1)
            {
                eData.ResRule = eData.VecRule[0];
                eData.SetFlagRule(eData.ResRule.m_isBlur ? 3 : (eData.ResRule.Condition.StartsWith("layer") ? 1 : 0));
            }
            else if (eData.VecRule.size() > 1)
            {
                eData.SetFlagRule(2);
            }
            return eData;
        }

        // 族名称带"系统族:"前缀的系统族类别 (同 MetaConfigForm)
        private static readonly Type[] s_systemFamilyClasses =
        {
            typeof(Autodesk.Revit.DB.Plumbing.Pipe), typeof(Autodesk.Revit.DB.Plumbing.FlexPipe), typeof(Autodesk.Revit.DB.Floor),
            typeof(Autodesk.Revit.DB.FootPrintRoof), typeof(Autodesk.Revit.DB.SlabEdge), typeof(Autodesk.Revit.DB.Wall),
            typeof(Autodesk.Revit.DB.Architecture.BuildingPad), typeof(Autodesk.Revit.DB.AssemblyInstance), typeof(Autodesk.Revit.DB.Mechanical.Duct),
            typeof(Autodesk.Revit.DB.RoofBase), typeof(Autodesk.Revit.DB.ContFooting), typeof(Autodesk.Revit.DB.Mechanical.FlexDuct),
            typeof(Autodesk.Revit.DB.Electrical.CableTray), typeof(Autodesk.Revit.DB.Electrical.Wire), typeof(Autodesk.Revit.DB.Electrical.Conduit),
            typeof(Autodesk.Revit.DB.Architecture.Railing), typeof(Autodesk.Revit.DB.Architecture.Stairs), typeof(Autodesk.Revit.DB.WallSweep),
            typeof(Autodesk.Revit.DB.Group),
        };

        //专业构件字典
        public Dictionary<string, List<string>> GetSpecName_ElementName()
        {
            return m_specName_ElementName;
        }

        /// <summary>
        /// Holds only specialties with IDs 6 to 11. GetSpecName_ElementName holds the other kept
        /// specialties.
        /// </summary>
        public Dictionary<string, List<string>> GetSpecName_ElementNameMep()
        {
            return m_specName_ElementNameMep;
        }

        // 构件名称字典
        public Dictionary<string, int> GetElementName_ID()
        {
            // Returns the live dictionary, not a copy, keyed as "SpecName_ElementName". Changes
            // made by callers are seen by this object.
            return m_element_Name_ID;
        }

        // 构件类型Group 到 Rule的字典
        public Dictionary<string, string> GetElementTypeRule()
        {
            return m_elementTypeGroupToRule;
        }

        //专业构件系统匹配表 外部编码使用
        public Dictionary<string, string> GetSpecToSystem()
        {
            return m_specToSystem;
        }

        // 获取当前已有的匹配信息
        public MatchingResults ElementsMatching
        {
            // Exposes the same instance that HandleRule writes insulation hosts and floors into.
            get { return this.m_CurrentMatchingResults; }
        }

        /// <summary>
        /// Calls Clear on each rule and leaves the tree and its keys in place, so matching can run
        /// again without another Init. Null rules are skipped.
        /// </summary>
        public void ClearTmpData()
        {
            StringRuleNode head = m_rules._Myhead;
            NodeIterator end = new NodeIterator();
            end._Mynode = head;
            NodeIterator iter = new NodeIterator();
            iter._Mynode = head._Left;
            while (!iter.equal_to(ref end))
            {
                StringRuleNode node = iter._Mynode;
                CALMELIOElementTypeMatchingRule rule = node._Value.second;
                if (rule != null)
                {
                    rule.Clear();
                }

                iter._Mynode = node.next_node();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The finally block disposes the matching results even if disposing the rule
                    // tree throws.
                    m_rules.Dispose();
                }
                finally
                {
                    m_CurrentMatchingResults.Dispose();
                }
            }
        }

        public void Dispose()
        {
            // Disposes the managed members and suppresses finalization for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region implementation -- 私有函数接口
        /// <summary>
        /// Binds database 0 of the model and looks up every table by the names set in the
        /// constructor. It returns true unconditionally.
        /// </summary>
        private Boolean OpenBRITETIX(IGSPModel gspmodel)
        {
            m_gspmodel = gspmodel;
            m_db = gspmodel.GetDatabases(0);

            m_tabCategory = m_db.TableByName(ptnCategory);
            m_tabCategoryGCL = m_db.TableByName(ptnCategoryGCL);
            m_tabFamily = m_db.TableByName(ptnFamily);
            m_tabProperty = m_db.TableByName(ptnProperty);
            m_tabPropertyGCL = m_db.TableByName(ptnPropertyGCL);
            m_tabElementType = m_db.TableByName(ptnElementType);
            m_tabSpecialty = m_db.TableByName(ptnSpecialty);
            m_tabSpecToSystem = m_db.TableByName(ptnSpecToSystem);

            return true;
        }
        #endregion

        #region implementation -- 私有数据成员
        // 机电构件类型范围
        private const int MepElementTypeFirst = 6000;
        private const int MepElementTypeLast = 11199;

        // 当前总的匹配信息
        private readonly MatchingResults m_CurrentMatchingResults;

        // Revit Key 到 图元类型规则 的映射
        private readonly StringRuleMap m_rules;

        // 可合并构件名称
        private readonly List<string> m_listParentElementName;

        // 可合并进父构件的子构件
        private readonly List<string> m_listChildElementName;

        // 专业- 构件类型
        private Dictionary<string, List<string>> m_specName_ElementName;
        private Dictionary<string, List<string>> m_specName_ElementNameMep;

        // 构件名称 - ElementTypeID
        private Dictionary<string, int> m_element_Name_ID;

        //外部编码获取Revit Key
        private Dictionary<string, string> m_elementTypeGroupToRule;

        /// <summary>
        /// Written by Init for every ModelElementType record, including records whose rule is not
        /// inserted.
        /// </summary>
        private readonly Dictionary<string, ElementTypeEnum> m_revitKeyToElementID;

        //外部编码专业系统匹配表
        private Dictionary<string, string> m_specToSystem;
        #endregion

        #region implementation -- IGSP 数据成员
        // IGSP Database
        private IGSPModel m_gspmodel;
        private IGSPDatabase m_db;
        /// <summary>
        /// Handles resolved by OpenBRITETIX. Init reads all of them, so they must be bound before
        /// it iterates.
        /// </summary>
        private IGSPTable m_tabCategory;
        private IGSPTable m_tabCategoryGCL;
        private IGSPTable m_tabFamily;
        private IGSPTable m_tabProperty;
        private IGSPTable m_tabPropertyGCL;
        private IGSPTable m_tabElementType;
        private IGSPTable m_tabSpecialty;
        private IGSPTable m_tabSpecToSystem;

        // 图元模型表
        private String ptnCategory;
        /// <summary>
        /// Table names assigned in the constructor and resolved against the database by
        /// OpenBRITETIX.
        /// </summary>
        private String ptnCategoryGCL;
        private String ptnFamily;
        private String ptnProperty;
        private String ptnPropertyGCL;
        private String ptnElementType;
        private String ptnSpecialty;
        private String ptnSpecToSystem;
        #endregion
    }
}
