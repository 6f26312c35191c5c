/*
 * Exports one Revit element: Handle is the entry point, and it builds a geometry cache with
 * MakeBodiesOfLayers when the caller passes none. HandleProperty then resets the rule's property
 * list, collects the element's parameters into the RevitPropertySet singleton and creates the
 * element's EDO in CALMELIOWriter. It also evaluates the rule's expressions and attaches the
 * results to that EDO. Only after that does WriteBody add the chosen layer geometry to the same
 * EdoId. So HandleProperty must run before any WriteBody call. EdoId, m_hFloor and m_listTypeProp
 * carry state between these steps, and m_bodies holds the cache only while Handle runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALMELIOExporterUtil;
using cliext;
using System.Windows;

using GeoPool;

using Autodesk.Revit.DB;


namespace CALMELIOExporterForRevit
{
    public partial class ElementHandler
    {
        /// <summary>
        /// These are running totals of Module1.clock() spans, summed over every handler instance.
        /// HandleProperty adds its span only when it reaches its end, and Handle adds its span only
        /// on its two successful returns.
        /// </summary>
        public static double TickCount_HandleProperty = 0.0;
        public static double TickCount_Handle = 0.0;

        /// <summary>
        /// m_listTypeProp stays null until HandleProperty assigns the rule's list, so
        /// CreateAttribute and the property methods depend on HandleProperty having run first.
        /// </summary>
        public ElementHandler()
        {
            ValueDic_m = new Dictionary<string, object>();
            ValueDic_mm = new Dictionary<string, object>();
            ValueTypeDic = new Dictionary<string, byte>();
            m_listTypeProp = null;
        }
        /// <summary>
        /// Returns false when the element has no owning floor (handle 0), before any EDO is
        /// created. Otherwise it gathers parameters, creates the EDO and attaches the evaluated
        /// properties, then returns true.
        /// </summary>
        virtual protected bool HandleProperty(ElementData eData)
        {
            double tickCount = Module1.clock();

            this.m_listTypeProp = eData.ResRule.ElementTypeProps;
            // The list is the rule's own, shared by its elements: what an earlier element hid is
            // shown again.
            foreach (stElementTypeProp prop in this.m_listTypeProp)
                prop.isExport = true;

            UInt64 hFloor = eData.OwnerFloor;
            this.m_hFloor = hFloor;

            if (hFloor == 0)
                return false;

            // The order matters: CollectionEdoMetadata sets EdoId and fills the property set, and
            // HandleCommonProperty reads both.
            CollectionEdoMetadata(eData);
            this.HandleCommonProperty(eData);

            double span = Module1.clock() - tickCount;
            TickCount_HandleProperty += span;

            return true;
        }

        /// <summary>
        /// Rebuilds the shared RevitPropertySet for this one element. It creates the EDO from the
        /// family name, m_ElementType and the floor stored by HandleProperty.
        /// </summary>
        virtual protected void CollectionEdoMetadata(ElementData eData)
        {
            // The property set is a process-wide singleton, so clearing it here drops whatever the
            // previous element left in it.
            RevitPropertySet.Instance.Clear();

            // 公共属性的收集                
            //--------------------------------------
            string strMaterialExp = "";
            bool hasVolume = false;

            // 从表达式中解析出属性
            stElementTypeProp elementTypeProp;
            foreach (stElementTypeProp elementTypeProp_loopVariable in this.m_listTypeProp)
            {
                elementTypeProp = elementTypeProp_loopVariable;
                // All rule expressions are joined into one string. A parameter is kept when its
                // name occurs anywhere in that string, so a name that is part of a longer
                // identifier also matches, e.g. "Width" inside "WidthTotal".
                strMaterialExp += elementTypeProp.expression;
            }

            // 实例属性
            if (null != eData.Parameters)
            {
                foreach (Parameter parameter in eData.Parameters)
                {
                    InternalDefinition iDifinition = parameter.Definition as InternalDefinition;

                    // Only visible internal definitions are considered; a parameter whose
                    // definition is not an InternalDefinition is skipped.
                    if (iDifinition == null)
                        continue;
                    if (!iDifinition.Visible)
                        continue;

                    string name = parameter.Definition.Name;

                    // hasVolume records whether a volume parameter exists among the instance or
                    // family parameters. The computed host volume is added further down only when
                    // neither had one.
                    if (name == "体积")
                        hasVolume = true;

                    if (strMaterialExp != "" && strMaterialExp.Contains(name))
                    {
                        RevitPropertySet.Instance.AddParameter(parameter);
                    }
                }
            }

            // 系统类型
            RevitPropertySet.Instance.ReplaceParameter("系统分类", eData.SystemType, 12, "");
                        
            // 尺寸标注和元素族属性
            string dimension = "";
            string material = dimension;
            if (null != eData.FamilyParameters)
            {
                foreach(Parameter parameter in eData.FamilyParameters)
                {
                    InternalDefinition iDifinition = parameter.Definition as InternalDefinition;

                    if (iDifinition == null)
                        continue;
                    if (!iDifinition.Visible)
                        continue;

                    string name = parameter.Definition.Name;

                    if (name == "体积")
                        hasVolume = true;

                    if (strMaterialExp != "" && strMaterialExp.Contains(name))
                    {
                        RevitPropertySet.Instance.AddParameter(parameter);
                    }

                    // The material text joins the values of the materials group with "+" and skips
                    // the by-category placeholder. For example, values "Concrete" and "Steel" give
                    // "Concrete+Steel".
                    if (parameter.Definition.ParameterGroup == Autodesk.Revit.DB.BuiltInParameterGroup.PG_MATERIALS)
                    {
                        if (parameter.AsValueString() != "<按类别>")
                        {
                            if (material == "")
                                material = parameter.AsValueString();
                            else
                                material += "+" + parameter.AsValueString();
                        }
                    }
                    else if (parameter.Definition.ParameterGroup == Autodesk.Revit.DB.BuiltInParameterGroup.PG_GEOMETRY)
                    {
                        // Geometry group values become "name:value" items joined by commas, e.g.
                        // "Width:200,Height:3000".
                        string strValue = name + ":" + parameter.AsValueString();
                        if (dimension == "")
                            dimension = strValue;
                        else
                            dimension += "," + strValue;
                    }
                }
            }
            if (false == hasVolume)
            {
                Parameter volume = eData.Element_D.get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED);
                if (volume != null)
                {
                    // Revit reports volume in cubic feet, and 28316846.592 is 304.8³, so the
                    // product is in cubic millimetres to match the "mm3" unit; 1 ft³ becomes about
                    // 2.83e7.
                    double doubleValue = volume.AsDouble() * 2.8316846592e+07;
                    object value = doubleValue;
                    string unit = "mm3";
                    RevitPropertySet.Instance.ReplaceParameter("体积", value, 11, unit);
                }             
            }

            // 类别名称相关               
            this.EdoId = CALMELIOWriter.Instance.CreateEDO(eData.FamilyName, this.m_ElementType, this.m_hFloor, 0);

            // 添加固定的实例属性
            RevitPropertySet.Instance.ReplaceParameter("族名称", eData.FamilyName, 12, "");
            // EdoId has just been assigned by CreateEDO. The fixed family, type, material and
            // dimension entries are written after the collected parameters.
            RevitPropertySet.Instance.ReplaceParameter("类型名称", eData.TypeName, 12, "");
            RevitPropertySet.Instance.ReplaceParameter("材质和装饰", material, 12, "");

            RevitPropertySet.Instance.ReplaceParameter("尺寸标注", dimension, 12, "");

            RevitPropertySet.Instance.ReplaceParameter_Elev("标高");
            RevitPropertySet.Instance.ReplaceParameter_Elev("参照标高");
            RevitPropertySet.Instance.ReplaceParameter_Elev("底部限制条件");
            RevitPropertySet.Instance.ReplaceParameter_Elev("顶部约束");
            RevitPropertySet.Instance.ReplaceParameter_Elev("顶部标高");
            RevitPropertySet.Instance.ReplaceParameter_Elev("底部标高");
        }

        /// <summary>
        /// The height is looked up by level name through App.Manager.
        /// </summary>
        protected double GetDevElev(string name)
        {
            return App.Manager.GetLevelHeight(name);
        }

        /// <summary>
        /// Builds the same "name:value" comma list as the dimension text in CollectionEdoMetadata,
        /// but without the visibility or InternalDefinition filter. A null set yields "".
        /// </summary>
        protected string GetDimension(ParameterSet parametersFamily)
        {
            string dimension = "";

            if (null != parametersFamily)
            {
                foreach (Parameter parameter in parametersFamily)
                {

                    if (parameter.Definition.ParameterGroup == Autodesk.Revit.DB.BuiltInParameterGroup.PG_GEOMETRY)
                    {
                        string strValue = parameter.Definition.Name + ":" + parameter.AsValueString();
                        if (dimension == "")
                            dimension = strValue;
                        else
                            dimension += "," + strValue;
                    }

                }
            }
            return dimension;
        }
        /// <summary>
        /// Appends to the rule's shared list, so the new attribute stays in that list for later
        /// elements of the same rule. The list is null until HandleProperty has run.
        /// </summary>
        protected void CreateAttribute(string name, string displayname, UInt64 valueTypel, int displayIndex, string value)
        {
            stElementTypeProp prop = new stElementTypeProp();
            prop.name = name;
            prop.displayName = displayname;
            prop.valueType = valueTypel;

            prop.displayIndex = displayIndex;

            prop.SetVaule(value);
            this.m_listTypeProp.Add(prop);
        }

        /// <summary>
        /// Evaluates each system or GCL property of the rule against the current element's values.
        /// It then hides either the concrete pair or the mortar pair according to the material, and
        /// writes the whole list onto EdoId.
        /// </summary>
        protected void HandleCommonProperty(ElementData eData)
        {
            stElementTypeProp prop;
            Dictionary<string, string> extraPropDic = new Dictionary<string, string>();

            Dictionary<string, int> extraIndexDic = new Dictionary<string, int>();

            // n tracks the position in m_listTypeProp, so each extraIndexDic value indexes
            // straight into that list. n rises for every property, including those not evaluated;
            // the blank system-type branch increments it itself because its continue skips the
            // increment at the bottom.
            int n = 0;
            // The property set's values become the calculator's expression data, and s_listVar is
            // cleared so that no variables carry over from the previous element.
            ValueDic_mm.Clear();
            RevitPropertySet.Instance.GetValueAndValueTypeDic(ref ValueDic_mm);
            ElementCalculator.SetExpressionData(ValueDic_mm, null);
            ElementCalculator.s_listVar.Clear();

            foreach (stElementTypeProp prop_loopVariable in this.m_listTypeProp)
            {
                prop = prop_loopVariable;

                if (prop.isSystem || prop.isGCL)
                {
                    prop.SetVaule(GetExpressionValue(prop.expression, prop.valueType, prop.unit));

                    // A system-type result that is blank after trimming is hidden rather than
                    // exported.
                    if (prop.displayName == "系统类型")
                    {
                        if ((prop.value != null || prop.value == ""))
                        {
                            string strTmp = prop.value;
                            strTmp = strTmp.Trim();
                            if (strTmp == "")
                            {
                                prop.isExport = false;
                                ++n;
                                continue;
                            }
                        }
                    }

                    // 记录砼类型，砼标号计算结果
                    if (prop.displayName == "砼类型")
                    {
                        // This block records the result and the list position of the concrete type
                        // and grade, the mortar type and grade, and the material; the check below
                        // needs all five.
                        extraPropDic["砼类型"] = prop.value;

                        extraIndexDic["砼类型"] = n;
                    }
                    else if (prop.displayName == "砼标号")
                    {
                        extraPropDic["砼标号"] = prop.value;

                        extraIndexDic["砼标号"] = n;
                    }
                    if (prop.displayName == "砂浆类型")
                    {
                        extraPropDic["砂浆类型"] = prop.value;

                        extraIndexDic["砂浆类型"] = n;
                    }
                    else if (prop.displayName == "砂浆标号")
                    {
                        extraPropDic["砂浆标号"] = prop.value;

                        extraIndexDic["砂浆标号"] = n;
                    }

                    if (prop.displayName == "材质")
                    {
                        extraPropDic["材质"] = prop.value;
                    }
                }
                ++n;
            }


            // The check acts only when all five entries were seen and the material is non-empty.
            // For example, "C30混凝土" names concrete without block wording, so the mortar pair is
            // hidden. "混凝土砌块" names a concrete block, so the concrete pair is hidden, and so is
            // the concrete pair for a material with no concrete word at all.
            if (extraPropDic.Count == 5)
            {
                string materialConcrete = extraPropDic["材质"];

                materialConcrete = materialConcrete.Trim();

                if (materialConcrete != "")
                {
                    //! 材质含砼、混凝土但不是混凝土砌块、砼砌块、混凝土砌体、砼砌体时，去除砂浆参数，否则去除砼参数
                    if ((!materialConcrete.Contains("砼") &&
                        !materialConcrete.Contains("混凝土")) ||
                        (materialConcrete.Contains("混凝土砌块") ||
                        materialConcrete.Contains("砼砌块") ||
                        materialConcrete.Contains("混凝土砌体") ||
                        materialConcrete.Contains("砼砌体")))
                    {
                        m_listTypeProp[extraIndexDic["砼类型"]].isExport = false;
                        m_listTypeProp[extraIndexDic["砼标号"]].isExport = false;
                    }
                    else
                    {
                        m_listTypeProp[extraIndexDic["砂浆类型"]].isExport = false;
                        m_listTypeProp[extraIndexDic["砂浆标号"]].isExport = false;
                    }
                }
            }
            // The full list is passed, with isExport marking the hidden entries.
            CALMELIOWriter.Instance.SetEdoAttribute(EdoId, this.m_listTypeProp);

        }

        //--------------------------------------------------
        // 禁止类直接使用ElementCalculator, ElementCalculator是单例
        //--------------------------------------------------
        protected string GetExpressionValue(string expression, UInt64 valueType, string unit)
        {
            // The unit maps to a calculator code: "m" is 1, "m2" is 2, "m3" is 3 and anything else
            // is 0. An empty expression returns "" without evaluating, and any exception thrown by
            // Evaluator also yields "".
            int utype;
            string result = null;

            if (expression == "")
            {
                return "";
            }
            try
            {
                utype = 0;
                if (unit == "m")
                {
                    utype = 1;
                }
                else if (unit == "m2")
                {
                    utype = 2;
                }
                else if (unit == "m3")
                {
                    utype = 3;
                }
                result = ElementCalculator.Evaluator(expression, valueType, utype).ToString();
            }
            catch (Exception ex)
            {
                ex.ToString();
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Handles one element. If bodies is null, a cache is built and handed back through ref so
        /// the caller can reuse it. Returns false for null or invalid data, for a multi-segment
        /// grid when axis export is on, or when HandleProperty fails.
        /// </summary>
        virtual public bool Handle(ElementData eData, ref GeoPool.ElementGeometryCache bodies)
        {
            if (eData == null || !eData.IsValid())
                return false;

            // 过滤辅助轴网
            if (CALMELIOExporterUtil.UserOptions.ExportAxisGrid)
            {
                Autodesk.Revit.DB.MultiSegmentGrid seg = eData.Element_D as MultiSegmentGrid;
                var gridseg = eData.Element_D as Grid;
                // With axis export on, a plain grid becomes an EDO of category type that carries
                // an auxiliary axis, with no geometry or property pass. Elements that are neither
                // kind of grid fall through to normal handling.
                if (gridseg != null)
                {
                    UInt64 hfloor = eData.OwnerFloor;
                    m_hFloor = hfloor;
                    this.EdoId = CALMELIOWriter.Instance.CreateEDO(eData.FamilyName, ElementTypeEnum.CALMELIO3_Model_Category, hfloor, 0);
                    var axis = GeoPool.GeoBuilder.CreateAuxAxis(gridseg);
                    CALMELIOWriter.Instance.AddAuxAxisEdo(EdoId, gridseg.Name, axis);
                    return true;
                }
                else
                {
                    if (seg != null)
                        return false;
                }
            }


            double countStart = Module1.clock();

            if (null == bodies)
            {
                GeoPool.ElementGeometryCache bc = new GeoPool.ElementGeometryCache();
                bodies = bc;
                MakeBodiesOfLayers(eData, bc);
            }

            // m_bodies holds the cache only during this call; every exit after this point resets
            // it to null.
            this.m_bodies = bodies;

            int id;

            cliext.LayerList layersToSplit = eData.LayersToSplit();
            // The layer path is taken only when the cache has layers and the rule names layers to
            // split; layer ids outside [0, LayerCount) are skipped. For example, the set {0, 2, 5}
            // with LayerCount 3 writes layers 0 and 2.
            if ((bodies.LayerCount > 0))
            {
                if ((layersToSplit != null))
                {
                    if (!this.HandleProperty(eData))
                    {
                        this.m_bodies = null;
                        return false;
                    }
                    // Walks the tree's nodes with next_node, starting at the head's left node and
                    // stopping on return to the head, which serves as the end marker.
                    cliext.IntTreeIterator q = new cliext.IntTreeIterator();
                    q._Mynode = layersToSplit._Myhead._Left;
                    while (true)
                    {
                        cliext.IntTreeIterator end = new cliext.IntTreeIterator() { _Mynode = layersToSplit._Myhead };
                        if (q.equal_to(ref end))
                            break;

                        cliext.impl.IntTreeNode _Pnode = q._Mynode;
                        id = _Pnode._Value;
                        if ((0 <= id && id < bodies.LayerCount))
                        {
                            List<GeoPool.Geo> tb = bodies.GetLayeredGeometries((UInt64)id);
                            foreach (GeoPool.Geo bg in tb)
                            {
                                this.WriteBody(bg);
                            }
                        }
                        q._Mynode = _Pnode.next_node();
                    }
                    this.m_bodies = null;

                    TickCount_Handle += Module1.clock() - countStart;

                    return true;
                }

            }
            // 楼板、楼梯等对象均是单层的，不支持同时输出墙面装饰的功能，忽略所有的层
            if (!this.HandleProperty(eData))
            {
                this.m_bodies = null;
                return false;
            }
            // Only layer 0 is written on this path, even when the cache has more layers. A null
            // list writes nothing, but the method still returns true.
            List<GeoPool.Geo> layeredGeometries = bodies.GetLayeredGeometries(0);
            if (layeredGeometries != null)
            {

                for (int i = 0; i < layeredGeometries.Count; i++)
                {
                    GeoPool.Geo body = layeredGeometries[i];
                    this.WriteBody(body);
                }
            }

            this.m_bodies = null;
            TickCount_Handle += Module1.clock() - countStart;

            return true;
        }
        /// <summary>
        /// Builds a fresh cache and calls HandleProperty before each body, so each body goes to a
        /// newly created EDO. Bodies are skipped when HandleProperty fails, and the method returns
        /// true in all cases.
        /// </summary>
        public bool TestHandSeparate(ElementData eData)
        {
            GeoPool.ElementGeometryCache bodies = new GeoPool.ElementGeometryCache();
            MakeBodiesOfLayers(eData, bodies);

            foreach (UInt64 layer in bodies.GetLayerIds())
            {
                List<Geo> layerBodies = bodies.GetLayeredGeometries(layer);
                if (layerBodies != null)
                {
                    foreach (Geo geo in layerBodies)
                    {

                        if (!this.HandleProperty(eData))
                            continue;

                        WriteBody(geo);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the id of the EDO created most recently by this handler, or 0 before any has
        /// been created.
        /// </summary>
        public UInt64 GetEdo()
        {
            return EdoId;
        }
        /// <summary>
        /// Failures while adding geometry are logged through Module1 and swallowed, so one bad body
        /// does not stop the rest; the new geometry id is discarded.
        /// </summary>
        protected void WriteBody(GeoPool.Geo body)
        {
            try
            {
                ulong geoid = 0;
                CALMELIOWriter.Instance.AddGeometry(this.EdoId, body, out geoid);
            }
            catch (Exception e)
            {
                Module1.PrintException(e);
            }
        }
        /// <summary>
        /// Subclasses can override this to narrow what GeoBuilder converts; the base class asks for
        /// GEO_ALL.
        /// </summary>
        virtual protected int GetGeoMask()
        {
            return GeoPool.GeoBuilder.GEO_ALL;
        }

        /// <summary>
        /// A null element yields an empty list.
        /// </summary>
        virtual protected List<GeometryObject> GetRevitGeometry(Element element)
        {
            List<Autodesk.Revit.DB.GeometryObject> geos = new List<Autodesk.Revit.DB.GeometryObject>();
            if (element != null)
            {
                GeometryUtils.CollectGeometry(element, geos);
            }
            return geos;
        }

        /// <summary>
        /// Fills the cache with the element's bodies, all in layer 0. When the rule picks layers of
        /// a wall, floor or roof, each solid is cut at the compound structure's layer bounds
        /// instead, and layer i holds the part of layer i of the structure (0 is the outer one).
        /// </summary>
        protected void MakeBodiesOfLayers(ElementData eData, GeoPool.ElementGeometryCache bodies)
        {
            Element element = eData.Element_D;
            List<GeometryUtils.GeometrySplitter> splitters = null;
            if (eData.LayersToSplit() != null)
            {
                GeometryUtils.SplitType st;
                Curve curve;
                double thickness, height;
                splitters = GeometryUtils.TrySplitCompondStucture(element, out st, out curve, out thickness, out height);
            }
            foreach (GeometryObject obj in GetRevitGeometry(element))
            {
                List<GeometryObject> pieces = new List<GeometryObject> { obj };
                Solid rest = obj as Solid;
                if (rest != null && splitters != null && splitters.Count > 0)
                {
                    try
                    {
                        // the splitters lie in mm, facing inwards from the outer face of their layer
                        pieces.Clear();
                        // Each splitter peels off one layer. The half-space opposite its Normal
                        // becomes the next piece, and the side along its Normal stays as rest for
                        // the following splitters; the final rest becomes the last piece. So k
                        // splitters give k+1 pieces, e.g. two splitters fill layers 0, 1 and 2.
                        foreach (GeometryUtils.GeometrySplitter splitter in splitters)
                        {
                            // Dividing by FT2MM converts the splitter point from millimetres to
                            // Revit's feet.
                            XYZ origin = splitter.Pnt / GeometryUtils.FT2MM;
                            pieces.Add(BooleanOperationsUtils.CutWithHalfSpace(rest, Plane.CreateByNormalAndOrigin(-splitter.Normal, origin)));
                            rest = BooleanOperationsUtils.CutWithHalfSpace(rest, Plane.CreateByNormalAndOrigin(splitter.Normal, origin));
                        }
                        pieces.Add(rest);
                    }
                    catch (Exception)
                    {
                        // If any cut throws, the failure is logged and the whole object goes to
                        // layer 0 as one piece, and the pieces already cut are dropped.
                        FileLog.Instance.WriteLine(CALMELIOExporterUtil.Properties.Resources.export_cutloss);
                        pieces = new List<GeometryObject> { obj };
                    }
                }
                for (int i = 0; i < pieces.Count; i++)
                {
                    // every layer gets its list, so that LayerCount bounds the layer ids
                    List<GeoPool.Geo> layer = bodies.GetLayeredGeometries((UInt64)i);
                    if (layer == null)
                    {
                        layer = new List<GeoPool.Geo>();
                        bodies.SetLayeredGeometries((UInt64)i, layer);
                    }
                    // A null piece still gets its layer list but adds no geometry.
                    GeoPool.Geo geo = pieces[i] == null ? null : GeoPool.GeoBuilder.CreateGeometry(pieces[i], element, GetGeoMask());
                    if (geo != null)
                        layer.Add(geo);
                }
            }
        }

        protected GeoPool.ElementGeometryCache m_bodies;

        protected readonly List<string> m_listVar = new List<string>();

        /// <summary>
        /// Id returned by CreateEDO; SetEdoAttribute and every WriteBody call target it.
        /// </summary>
        protected UInt64 EdoId;

        /// <summary>
        /// Floor handle passed to CreateEDO; it is set by HandleProperty and by the grid branch of
        /// Handle.
        /// </summary>
        protected UInt64 m_hFloor;

        /// <summary>
        /// Element type passed to CreateEDO on the property path; ElementTypeName returns its enum
        /// name.
        /// </summary>
        protected GeoPool.ElementTypeEnum m_ElementType;

        /// <summary>
        /// The rule's own property list, shared by all elements of that rule and reassigned on each
        /// HandleProperty call.
        /// </summary>
        protected List<GeoPool.stElementTypeProp> m_listTypeProp;




        protected Dictionary<string, object> ValueDic_m;
        /// <summary>
        /// Filled from the property set in HandleCommonProperty and given to ElementCalculator as
        /// expression data.
        /// </summary>
        protected Dictionary<string, object> ValueDic_mm;

        protected Dictionary<string, byte> ValueTypeDic;

        public GeoPool.ElementTypeEnum ElementType
        {
            get
            {
                return this.m_ElementType;
            }
            set
            {
                this.m_ElementType = value;
            }
        }
        public string ElementTypeName
        {
            get
            {
                return this.m_ElementType.ToString();
            }
        }

    }

}
