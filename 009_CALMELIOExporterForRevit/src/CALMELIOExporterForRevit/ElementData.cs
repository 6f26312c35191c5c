/*
 * Holds one Revit element being exported, along with its type element, parameter sets, system
 * classification, candidate matching rules and export state. Callers set Element_D first.
 * InitParmeter or InitMepSystem then load the element's and its type's parameters on demand, and
 * InitMepSystem also classifies the element from named parameters. Matching rules are pushed into
 * a rule vector, and a flag records whether the element is known and how exactly. Handle settles
 * on one rule and lets that rule's handler write the element, reading and storing back the
 * element's cached geometry in GeoBuilder.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using cliext;
namespace CALMELIOExporterForRevit
{
    public partial class ElementData : IDisposable
    {
        private int m_nType;  // 0表示管道， 1 表示风道， 2 表示电缆线， 3 构件
        private string m_systemType;
        /// <summary>
        /// Parameters of the element's type; filled only when the type element exists, so this
        /// stays null for an element without a type.
        /// </summary>
        private ParameterSet m_parametersFamily;
        /// <summary>
        /// Parameters of the element itself; null means not yet read, and InitParmeter and
        /// InitMepSystem use that null as their test for loading.
        /// </summary>
        private ParameterSet m_parameters;
        private string m_typeName;
        private string m_familyName;
        private string m_preSystem;
        private Element m_element;
        private Element m_elementType;
        private PipeInsulation m_elementPipeIns;
      
        /// <summary>
        /// Candidate matching rules, created in the constructor so the rule methods can cast and
        /// use it without a null check; set to null once released.
        /// </summary>
        private cliext.RuleVector m_vecRule;

        /// <summary>
        /// Rule chosen for this element; Handle fills it from the first candidate when it is unset,
        /// and LayersToSplit reads it.
        /// </summary>
        private CALMELIOElementTypeMatchingRule m_resRule;
        /// <summary>
        /// Match flag: -1 (the default) means unknown, 0 or 1 mean exactly known, and any other
        /// non-negative value means known but not exact.
        /// </summary>
        private int m_flagRule;
        private bool m_bIsExport;
        private UInt64 m_hFloor;

        public static int s_nKnowElementCount = 0;
        public static int s_nUnknowElementCount = 0;

        public ElementData()
        {
            this.m_nType = -1;
            m_systemType = "";
            m_parametersFamily = null;
            m_parameters = null;
            m_typeName = "";
            m_familyName = "";
            m_preSystem = "系统族：";
            m_elementType = null;
            m_elementPipeIns = null;
      
            m_resRule = null;
            m_flagRule = -1;
            m_bIsExport = true;
            m_hFloor = 0;

            m_vecRule = new RuleVector();
        }
        /// <summary>
        /// Disposes the rule vector and nulls the field, so a second call does nothing; after this,
        /// VecRule returns null.
        /// </summary>
        private void ReleaseRules()
        {
            if (m_vecRule != null)
            {
                ((IDisposable)(m_vecRule)).Dispose();
                m_vecRule = null;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        ~ElementData()
        {
            Dispose(false);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                ReleaseRules();
            }
        }

        /// <summary>
        /// Reads parameters only when none are loaded yet; later calls keep the sets already read.
        /// Element_D must be set before this is called.
        /// </summary>
        public void InitParmeter()
        {
            if (m_parameters == null)
            {
                getElementParamters();
            }
        }
        // 计算该构件是 系统族 的标注类型。
        public void InitMepSystem()
        {
            // Checks three parameter names in a fixed order and stops at the first one the element
            // has: system type gives type 0, system classification 1, comment 2. If that parameter
            // yields no string, the later names are not tried, and the type keeps its old value
            // (-1 on a new object).
            if (m_element != null && m_element.IsValidObject)
            {
                if (m_parameters == null)
                {
                    getElementParamters();
                }

                // The parameter set can still be null after loading; in that case no
                // classification is made.
                if (m_parameters == null)
                {
                    return;
                }

                String strParam_System_Type = "系统类型";
                String strParam_System_Classify = "系统分类";
                String strParam_Comment = "注释";

                if (m_element != null)
                {
                    Parameter param = m_element.get_Parameter(strParam_System_Type);
                    if (param != null)
                    {
                        // The display string is tried first, and AsString is used when it comes
                        // back null.
                        string strValue = param.AsValueString();
                        if (strValue == null)
                        {
                            strValue = param.AsString();
                        }

                        if (strValue != null)
                        {
                            m_systemType = strValue;
                            this.m_nType = 0;
                        }
                    }
                    else
                    {
                        Parameter param1 = m_element.get_Parameter(strParam_System_Classify);
                        if (param1 != null)
                        {
                            string strValue = param1.AsValueString();
                            if (strValue == null)
                            {
                                strValue = param1.AsString();
                            }

                            if (strValue != null)
                            {
                                m_systemType = strValue;
                                this.m_nType = 1;
                            }
                        }
                        else
                        {
                            Parameter param2 = m_element.get_Parameter(strParam_Comment);
                            if (param2 != null)
                            {
                                string strValue = param2.AsValueString();
                                if (strValue == null)
                                {
                                    strValue = param2.AsString();
                                }

                                if (strValue != null)
                                {
                                    m_systemType = strValue;
                                    this.m_nType = 2;
                                }
                            }
                        }
                    }
                }
            }
        }

        // 取得元素本身的参数和元素类型中的参数
        private void getElementParamters()
        {
            // The type is looked up by the element's type id; if no type element comes back,
            // ElementType_D and FamilyParameters stay null.
            m_parameters = m_element.Parameters;
            m_elementType = m_element.Document.GetElement(m_element.GetTypeId());
            if (m_elementType != null)
            {
                m_parametersFamily = m_elementType.Parameters;
            }
        }

        #region 查询 设置 匹配的规则
        /// <summary>
        /// False when no element is set or when Revit no longer treats the element as a valid
        /// object, for example after deletion.
        /// </summary>
        public bool IsValid()
        {
            if (m_element == null)
                return false;

            return m_element.IsValidObject;
        }

        public int GetType()
        {
            return m_nType;
        }
        public void AddRule(CALMELIOElementTypeMatchingRule rule)
        {
            ((cliext.impl.RuleStorage)m_vecRule).push_back(rule);
        }

        public void ClearRule()    // 清除匹配规则
        {
            if (((cliext.impl.RuleStorage)m_vecRule)._Mysize > 0)
            {
               cliext.impl.RuleStorage vec = m_vecRule;
               vec.erase_n( 0,vec._Mysize);
            }
        }
        
        /// <summary>
        /// Known means the flag was set to zero or more; the default -1 counts as unknown.
        /// </summary>
        public bool IsKnow()
        {
            return (m_flagRule >= 0 ? true : false);
        }
        public bool IsExact()    // 是否精确知道该构件为何种构件  主要是针对 墙面 楼面 等构件
        {
            int flag = m_flagRule;
            switch (flag)
            {
                case 0:
                case 1:
                    return true;
            }
            return false;
        }
        public void SetFlagRule(int flag)
        {
            m_flagRule = flag;
        }
        public int GetFlagRule()
        {
            return m_flagRule;
        }
        /// <summary>
        /// Only the first candidate rule decides; with no rules the element is not treated as MEP.
        /// </summary>
        public bool IsMep()
        {
            if (((cliext.impl.RuleStorage)m_vecRule)._Mysize == 0)
                return false;

            return ((cliext.impl.RuleStorage)m_vecRule)[0].m_isMep;
        }
        public bool IsGrid()  // 是否是标高和网格
        {
            // Compares exact runtime types, so only these three classes match, not classes derived
            // from them.
            if (m_element == null || !m_element.IsValidObject)
                return false;
            if (m_element.GetType() == typeof(Autodesk.Revit.DB.Grid)
                || m_element.GetType() == typeof(Autodesk.Revit.DB.GridType)
                || m_element.GetType() == typeof(Autodesk.Revit.DB.MultiSegmentGrid))
                return true;

            return false;
        }
        
        #endregion

        public cliext.LayerList LayersToSplit()  //  返回楼板 或 屋顶 或 天花 需要 继续分离的 图层号码
        {
            CALMELIOElementTypeMatchingRule rule = m_resRule;
            // No layers are returned while no rule is resolved, for example before Handle has run.
            if (rule != null)
            {
                return rule.GetLayersToSplit(m_element);
            }
            return null;
        }

        /// <summary>
        /// Writes the element through the handler of its rule: the resolved one, else the first
        /// matched one. An element without a rule, or whose rule has no handler, goes to the
        /// registry's default handler, which writes it as unknown. The layered bodies are kept in
        /// GeoBuilder's cache of the element.
        /// </summary>
        public bool Handle(bool isSite, bool isMep)
        {
            if (!IsValid())
                return false;
            // Stores the first candidate as the resolved rule, so later calls and LayersToSplit
            // keep using that same rule.
            if (m_resRule == null && ((cliext.impl.RuleStorage)m_vecRule)._Mysize > 0)
            {
                m_resRule = ((cliext.impl.RuleStorage)m_vecRule)[0];
            }
            ElementHandler handler = m_resRule != null ? m_resRule.Element_Handler : null;
            if (handler == null)
            {
                handler = HandlerRegistry.DefaultCALMELIOHandler;
            }
            // The cache is passed by reference so the handler can replace it; writing it back
            // afterwards keeps GeoBuilder's copy matching what the handler left.
            GeoPool.ElementGeometryCache bodies = GeoPool.GeoBuilder.GetElementGeometryCache(m_element);
            bool handled = handler.Handle(this, ref bodies);
            GeoPool.GeoBuilder.SetElementGeometryCache(m_element, bodies);
            return handled;
        }

        #region access control member variables
        public Element Element_D
        {
            get { return m_element; }
            set { m_element = value; }
        }
        /// <summary>
        /// Read-only; set only when parameters are loaded, and null until then.
        /// </summary>
        public Element ElementType_D { get { return m_elementType; } }
        public PipeInsulation PipeInsulation_D
        {
            get { return m_elementPipeIns; }
            set { m_elementPipeIns = value; }
        }
        public string SystemType
        {
            get { return m_systemType; }
            set { m_systemType = value; }
        }
        public string TypeName
        {
            get { return m_typeName; }
            set { m_typeName = value; }
        }
        public string FamilyName
        {
            get { return m_familyName; }
            set { m_familyName = value; }
        }
        public ParameterSet FamilyParameters { get { return m_parametersFamily; } }
        public ParameterSet Parameters { get { return m_parameters; } }
        /// <summary>
        /// Exposes the live vector, so rules added through it are the same ones IsMep and Handle
        /// read.
        /// </summary>
        public cliext.RuleVector VecRule { get { return m_vecRule; } }
        public CALMELIOElementTypeMatchingRule ResRule
        {
            get { return m_resRule; }
            set { m_resRule = value; }
        }
        public bool IsExport
        {
            get { return m_bIsExport; }
            set { m_bIsExport = value; }
        }
        public UInt64 OwnerFloor
        {
            set { m_hFloor = value; }
            get { return m_hFloor; }
        }
        #endregion

    }
}
