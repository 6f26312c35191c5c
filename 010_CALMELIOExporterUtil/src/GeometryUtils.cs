/*
 * Turns Revit elements into exportable geometry and data, with most lengths converted from the
 * API's feet to millimetres through FT2MM. Geometry is gathered recursively. Groups, assemblies,
 * family sub-components, extrusion combinations and railing top rails are walked, and solids,
 * meshes and geometry instances go into one shared list. Per-element-kind Options decide how
 * geometry is read. Other helpers derive layer splitting planes for walls, floors and window-like
 * families, pipe centrelines and radii, curtain wall outlines and grids, and face, loop and coedge
 * indices. GetEdge3DInfo expects loop lists built in face.EdgeLoops order, as GetLoopsEx builds
 * them. String data is read from and written to extensible storage on elements or on the project
 * information, each write inside its own transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CALMELIOExporterUtil
{
    /// <summary>
    /// 几何相关工具类
    /// </summary>
    public class GeometryUtils
    {
        /// <remarks>英尺转毫米的转换比例，固定为304.8</remarks>
        public const double FT2MM = 304.8;

        #region 提取几何图形

        /// <summary>
        /// 获取Options，用来提取单元的几何图形
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static Options GetOptions(Element element)
        {
            // 管和电缆桥架，如果不指定视图，桥架不会有几何图形
            // 而其它单元，如果指定视图，提取出来的结果又是空的
            if (element.GetType() == typeof(Autodesk.Revit.DB.Electrical.CableTray) ||
                element.GetType() == typeof(Autodesk.Revit.DB.Plumbing.Pipe))
            {
                // The match is on the exact runtime type, so subclasses of these two types take
                // the other branch. These Options are bound to the document's active view, so
                // their geometry depends on which view is active when the export runs.
                Options opt = new Options();

                opt.View = element.Document.ActiveView;
                return opt;
            }
            else
            {
                // RoomSeparator的ComputeReferences需要设置为true
                return new Options { ComputeReferences = true, DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine };
            }
        }
        
        /// <summary>
        /// 获取要导出的所有图元
        /// </summary>
        /// <param name="doc">该项目的文档</param>
        /// <param name="levels">该项目的所有层</param>
        /// <returns>所有导出的图元的集合</returns>
        public FilteredElementCollector GetElements(Document doc, ref List<Level> levels)
        {
            return null;
        }

        /// <summary>
        /// 提取边线uv平面上的点
        /// </summary>
        /// <param name="face"></param>
        /// <param name="loop"></param>
        /// <returns></returns>
        public static List<XYZ> GetLoopVertex(PlanarFace face, List<Edge> loop)
        {
            // Builds one polygon from a face loop. Each edge is turned into a curve oriented the
            // way the face walks the loop, then tessellated. All of its points except the last are
            // kept, because that last point is the first point of the next edge.
            List<Autodesk.Revit.DB.XYZ> pList = new List<Autodesk.Revit.DB.XYZ>();

            foreach (var ge in loop)
            {
                // AsCurveFollowingFace gives the edge curve in the direction the face traverses
                // it, so consecutive edges join end to start and the vertex order follows the
                // loop.
                Autodesk.Revit.DB.Curve curve = ge.AsCurveFollowingFace(face);

                // An edge without a curve adds no points; an empty loop gives an empty list.
                if (null != curve)
                {
                    var ptList = curve.Tessellate();

                    int count = ptList.Count;
                    // Example: a square loop of four straight edges, each tessellating to two
                    // points, yields four vertices rather than eight, with no repeated corners.
                    for (int i = 0; i < count - 1; i++)
                    {
                        pList.Add(ptList[i]);
                    }
                }
            }

            return pList;
        }

        /// <summary>
        /// 在2维vector里查找一个点的下标
        /// </summary>
        /// <param name="vecPts">点集</param>
        /// <param name="ptFind">点</param>
        /// <returns>下标,找不到返回-1</returns>
        public static int FindIndexOfVertex(List<Autodesk.Revit.DB.XYZ> vecPts, Autodesk.Revit.DB.XYZ ptFind)
        {
            // Linear scan using IsAlmostEqualTo's tolerance. The first index within tolerance is
            // returned, so among near-duplicates the earliest wins. An empty list or no match
            // leaves the result at -1.
            int nRet = -1;
            int count = vecPts.Count;
            for (int i = 0; i < vecPts.Count; i++)
            {
                Autodesk.Revit.DB.XYZ vecDest = vecPts[i];

                if (vecDest.IsAlmostEqualTo(ptFind))
                {
                    nRet = i;
                    break;
                }
            }
            return nRet;
        }

        /// <summary>
        /// 尝试根据指定类型获取matrix，暂时只针对柱类型
        /// </summary>
        /// <param name="element">构件</param>
        /// <param name="matrix">变换矩阵</param>
        /// <param name="symbolid"></param>
        /// <returns></returns>
        public static bool ExtractSymbol(Element element, out Transform matrix, out ulong symbolid)
        {
            // Both outputs get defined values first, so callers receive the identity transform and
            // id 0 whenever false is returned.
            matrix = Transform.Identity;
            symbolid = 0;

            // Only FamilyInstance elements are examined; any other element returns false straight
            // away.
            FamilyInstance fi = element as FamilyInstance;
            if (fi != null)
            {
                GeometryElement gElement = element.get_Geometry(GetOptions(element));
                if (null == gElement)
                {
                    return false;
                }

                // Count enumerates the whole geometry. The element qualifies only when its
                // geometry is exactly one object and that object is a GeometryInstance; a single
                // solid instead falls through to false.
                if (gElement.Count<GeometryObject>() == 1)
                {
                    foreach (GeometryObject gObject in gElement)
                    {
                        GeometryInstance instance = gObject as GeometryInstance;
                        if (null != instance)
                        {
                            // The instance transform places the shared symbol geometry in the
                            // model, and the symbol id lets instances of the same type be grouped.
                            matrix = instance.Transform;
                            symbolid = (ulong)instance.Symbol.Id.IntegerValue;

                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public static bool CollectMullion(Wall mullion, out List<XYZ> loop, out XYZ dir, out double thickness, out List<Panel> panels, out List<CurtainGridLine> ulines, out List<CurtainGridLine> vlines)
        {
            // All outputs are reset first, so a null wall returns false with null lists, a zero
            // direction and zero thickness.
            loop = null;
            dir = XYZ.Zero;
            thickness = 0;
            panels = null;
            ulines = null;
            vlines = null;
            if (mullion != null)
            {
                LocationCurve location = mullion.Location as LocationCurve;

                // Orientation and Width come straight from the API, so thickness stays in feet
                // while the loop coordinates below are in millimetres.
                dir = mullion.Orientation;
                thickness = mullion.Width;

                // The bottom is the level's project elevation plus the base offset, and the top
                // adds the unconnected height. Both parameters are found by the exact names
                // written here. Example: level at 10 ft, offset 1 ft and height 3 ft give bottom
                // 11 ft = 3352.8 mm and top 14 ft = 4267.2 mm.
                Level level = mullion.Document.GetElement(mullion.LevelId) as Level;
                Parameter baseOffsetParam = mullion.get_Parameter("底部偏移");
                Parameter unconnectedHeightParam = mullion.get_Parameter("无连接高度");

                double bottom = level.ProjectElevation + baseOffsetParam.AsDouble();
                double top = level.ProjectElevation + baseOffsetParam.AsDouble() + unconnectedHeightParam.AsDouble();

                //层标高也需要乘以FT2MM
                bottom *= FT2MM;
                top *= FT2MM;

                // Only the first two tessellation points of the location curve are used. The loop
                // is a vertical quadrilateral ordered start-bottom, end-bottom, end-top,
                // start-top, with X and Y scaled to millimetres.
                IList<XYZ> pts = location.Curve.Tessellate();
                loop = new List<XYZ>();

                loop.Add(new XYZ(pts[0].X * FT2MM, pts[0].Y * FT2MM, bottom));
                loop.Add(new XYZ(pts[1].X * FT2MM, pts[1].Y * FT2MM, bottom));
                loop.Add(new XYZ(pts[1].X * FT2MM, pts[1].Y * FT2MM, top));
                loop.Add(new XYZ(pts[0].X * FT2MM, pts[0].Y * FT2MM, top));

                // The curtain grid supplies panel and grid line ids. Ids that do not resolve to
                // the expected element type are skipped, so each list holds only elements that
                // were found.
                CurtainGrid grid = mullion.CurtainGrid;
                panels = new List<Panel>();
                ICollection<ElementId> panelIds = grid.GetPanelIds();
                foreach (ElementId id in panelIds)
                {
                    Panel panel = mullion.Document.GetElement(id) as Panel;
                    if (panel != null)
                    {
                        panels.Add(panel);
                    }
                }

                // U and V grid lines are gathered into separate lists in the order the grid
                // returns their ids.
                ulines = new List<CurtainGridLine>();
                foreach (ElementId id in grid.GetUGridLineIds())
                {
                    CurtainGridLine line = mullion.Document.GetElement(id) as CurtainGridLine;
                    if (line != null)
                    {
                        ulines.Add(line);
                    }
                }

                vlines = new List<CurtainGridLine>();
                foreach (ElementId id in grid.GetVGridLineIds())
                {
                    CurtainGridLine line = mullion.Document.GetElement(id) as CurtainGridLine;
                    if (line != null)
                    {
                        vlines.Add(line);
                    }
                }

                thickness = mullion.Width;
                return true;
            }

            return false;
        }

        #endregion

        #region 拆分Sloid多面体

        /// <summary>
        /// 提取实体所有面上不重复的边
        /// </summary>
        /// <param name="solid"></param>
        /// <returns></returns>
        public static List<Edge> ExtractSolidEdges(Solid solid)
        {
            // Collects edges face by face and loop by loop, keeping the order of first appearance.
            // Duplicates are filtered with List.Contains, so an edge shared by two faces appears
            // once only if its two Edge objects compare equal. The check is a linear search per
            // edge.
            List<Edge> pEdges = new List<Edge>();

            foreach (Face pf in solid.Faces)
            {
                foreach (EdgeArray pLoop in pf.EdgeLoops)
                {
                    //一个单面上的所有线都添加进去
                    foreach (Edge pEdge in pLoop)
                    {
                        if (!pEdges.Contains(pEdge))
                        {
                            pEdges.Add(pEdge);
                        }
                    }
                }
            }

            return pEdges;
        }

        /// <summary>
        /// 线性积分
        /// </summary>
        /// <param name="p1">A</param>
        /// <param name="p2">B</param>
        /// <returns>线段和y轴围成的面积</returns>
        private static double LinearIntegration(UV p1, UV p2)
        {
            // Signed area of the trapezoid between the segment and the U axis: the width along U
            // times the mean V. Example: (0,1) to (2,1) gives 0.5 * 2 * 2 = 2, and walking it the
            // other way gives -2.
            return 0.5 * (p2.U - p1.U) * (p2.V + p1.V);
        }

        /// <summary>
        /// 计算多边形的面积（不含edge环洞）
        /// </summary>
        /// <param name="points">根据一定的顺序依次排列的多边形顶点, 必须是顺时针或逆时针的顺序</param>
        /// <returns>多边形的面积</returns>
        private static double ComputePolygonArea(List<UV> points)
        {
            // Shoelace-style sum of trapezoids over every edge, including the closing edge from
            // the last point back to the first. Null or empty input gives 0. Example: the unit
            // square (0,0),(1,0),(1,1),(0,1) sums to -1, and the absolute value 1 is returned.
            if (points == null || points.Count <= 0) return 0;
            double area = 0;
            int count = points.Count;
            for (int i = 0; i < count - 1; i++)
            {
                area += LinearIntegration(points[i], points[i + 1]);
            }

            //环回到第一个点
            area += LinearIntegration(points[count - 1], points[0]);

            //最终可能为负，这和点的顺序有关系，可能为负
            return area >= 0 ? area : -area;
        }

        /// <summary>
        /// 获取面的所有环
        /// </summary>
        /// <param name="face"></param>
        /// <returns>每个环的边集合</returns>
        public static List<List<Edge>> GetLoopsEx(Face face)
        {
            // Returns one list per entry of face.EdgeLoops, with edges in loop order. The outer
            // and inner index positions are therefore the loop and coedge numbers that
            // FillEdge3DInfo reports.
            List<List<Edge>> loops = new List<List<Edge>>();
            foreach (var edgeArray in face.EdgeLoops)
            {
                List<Edge> loop = new List<Edge>();
                foreach (Autodesk.Revit.DB.Edge edge in edgeArray as EdgeArray)
                {
                    Autodesk.Revit.DB.Curve start_curve = edge.AsCurveFollowingFace(face);
                    XYZ start = start_curve.GetEndPoint(0);

                    loop.Add(edge);
                }
                loops.Add(loop);
            }
            return loops;
        }

        /// <summary>
        /// 获取RuledFace的参数
        /// </summary>
        /// <param name="ruledFace"></param>
        /// <param name="curves"></param>
        /// <param name="points"></param>
        public static void GetRuledFaceParameter(Autodesk.Revit.DB.RuledFace ruledFace,
            out List<Autodesk.Revit.DB.Curve> curves,
            out List<XYZ> points)
        {
            curves = new List<Autodesk.Revit.DB.Curve>();
            points = new List<XYZ>();

            //分段份数
            int STEP = 100;

            Autodesk.Revit.DB.Curve c1 = ruledFace.get_Curve(0);
            Autodesk.Revit.DB.Curve c2 = ruledFace.get_Curve(1);

            XYZ p1 = ruledFace.get_Point(0);
            XYZ p2 = ruledFace.get_Point(1);

            // Sampling runs along U at the lowest V of the face's UV bounding box, using STEP + 1
            // = 101 parameters from uMin to uMax inclusive.
            Autodesk.Revit.DB.BoundingBoxUV bb = ruledFace.GetBoundingBox();
            double uMin = bb.Min.U;
            double vMin = bb.Min.V;
            double uMax = bb.Max.U;
            double vMax = bb.Max.V;

            if (c1 != null)
            {
                for (int i = 0; i <= STEP; i++)
                {
                    // Example: i = 50 gives part 0.5, so the sample sits halfway between uMin and
                    // uMax.
                    double part = (double)i / STEP;
                    Autodesk.Revit.DB.UV uv = new Autodesk.Revit.DB.UV(uMin + (uMax - uMin) * part, vMin);
                    XYZ xyz = ruledFace.Evaluate(uv);
                }
            }
        }

        /// <summary>
        /// 提取环上的曲线，并标定是否和环同方向
        /// </summary>
        /// <param name="loop"></param>
        /// <param name="face"></param>
        /// <param name="bSameDirArray"></param>
        /// <returns></returns>
        public static List<Autodesk.Revit.DB.Curve> ExtractTopologyRing(Autodesk.Revit.DB.EdgeArray loop, Autodesk.Revit.DB.Face face, out List<bool> bSameDirArray)
        {
            // Produces two parallel lists of the same length as the loop. One holds each edge's
            // curve oriented along the face. The other holds a flag that is true when that curve
            // runs the same way as the edge's own curve.
            List<Autodesk.Revit.DB.Curve> vecRing = new List<Autodesk.Revit.DB.Curve>();
            bSameDirArray = new List<bool>();

            bool bSameDir = false;
            foreach (Autodesk.Revit.DB.Edge topoEdge in loop)
            {
                Autodesk.Revit.DB.Curve shareCurve = topoEdge.AsCurve();

                //构件会导出结构一样但方向相反的
                Autodesk.Revit.DB.Curve E = topoEdge.AsCurveFollowingFace(face as Autodesk.Revit.DB.Face);

                XYZ s = E.GetEndPoint(0);
                XYZ e = E.GetEndPoint(1);

                bool bSamePnt1 = s.IsAlmostEqualTo(shareCurve.GetEndPoint(0));
                bool bSamePnt2 = e.IsAlmostEqualTo(shareCurve.GetEndPoint(1));

                // Both endpoints must match for true. Example: an edge from A to B that the face
                // walks from B to A gives s = B against A, so the flag is false and the curve is
                // stored reversed relative to the edge.
                bSameDir = bSamePnt1 && bSamePnt2 ? true : false;

                vecRing.Add(E);
                bSameDirArray.Add(bSameDir);
            }

            return vecRing;
        }

        /// <summary>
        /// 获取边在面上的拓扑顺序
        /// </summary>
        /// <param name="edge">图元的边</param>
        /// <param name="faceLoops">图元某个面的边界集合</param>
        /// <param name="iLoop">拓扑顺序(边界集合、边)</param>
        /// <param name="iCoedge"></param>
        private static void FillEdge3DInfo(Edge edge, List<List<Edge>> faceLoops, ref int iLoop, ref int iCoedge)
        {
            // Searches loop by loop with ==, so the edge must be equal under that operator to an
            // entry in faceLoops. The coedge counter restarts for each loop. Example: if the edge
            // is the third entry of the second loop, the result is iLoop = 1 and iCoedge = 2. Not
            // found gives -1 for both.
            iLoop = 0;
            foreach (List<Edge> loop in faceLoops)
            {
                iCoedge = 0;
                foreach (Edge subEdge in loop)
                {
                    //找到edge所在的边集合的拓扑顺序
                    if (edge == subEdge)
                    {
                        return;
                    }
                    iCoedge++;
                }
                iLoop++;
            }

            iLoop = -1;
            iCoedge = -1;
        }

        /// <summary>
        /// 获取边在两个面上的不同的拓扑顺序
        /// </summary>
        /// <param name="edge"></param>
        /// <param name="face0Loops"></param>
        /// <param name="face1Loops"></param>
        /// <param name="solid"></param>
        /// <param name="nFaceIndex0"></param>
        /// <param name="nLoopIndex0"></param>
        /// <param name="nCoedgeIndex0"></param>
        /// <param name="nFaceIndex1"></param>
        /// <param name="nLoopIndex1"></param>
        /// <param name="nCoedgeIndex1"></param>
        public static void GetEdge3DInfo(Autodesk.Revit.DB.Edge edge,
            List<List<Autodesk.Revit.DB.Edge>> face0Loops,
            List<List<Autodesk.Revit.DB.Edge>> face1Loops,
            Autodesk.Revit.DB.Solid solid,
            ref int nFaceIndex0, ref int nLoopIndex0, ref int nCoedgeIndex0,
            ref int nFaceIndex1, ref int nLoopIndex1, ref int nCoedgeIndex1)
        {
            // All six indices start at -1, so a face that is not found in the solid, or an edge
            // missing from its loop lists, leaves -1 in the matching outputs.
            nFaceIndex0 = -1;
            nLoopIndex0 = -1;
            nCoedgeIndex0 = -1;

            nFaceIndex1 = -1;
            nLoopIndex1 = -1;
            nCoedgeIndex1 = -1;

            // GetFace(0) and GetFace(1) are the two faces that share the edge. face0Loops must be
            // the loops of the first face and face1Loops those of the second.
            Face face0 = edge.GetFace(0);
            Face face1 = edge.GetFace(1);

            //边线所在面的拓扑顺序
            int iFace = 0;
            // The face index is the position in solid.Faces enumeration order. Both checks run for
            // every face, so a face equal to both fills both index sets with the same number.
            foreach (Face face in solid.Faces)
            {
                if (face == face0)
                {
                    nFaceIndex0 = iFace;
                    FillEdge3DInfo(edge, face0Loops, ref nLoopIndex0, ref nCoedgeIndex0);
                }

                if (face == face1)
                {
                    nFaceIndex1 = iFace;
                    FillEdge3DInfo(edge, face1Loops, ref nLoopIndex1, ref nCoedgeIndex1);
                }
                iFace++;
            }
        }

        /// <summary>
        /// 对模型进行三角化
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="factor">三角化精度</param>
        /// <returns></returns>
        public static TriangulatedSolidOrShell MeshTrianglate(Solid solid, double factor)
        {
            // factor is passed unchanged as LevelOfDetail, and every other tessellation control
            // keeps its default.
            SolidOrShellTessellationControls ctrlParam = new SolidOrShellTessellationControls();

            ctrlParam.LevelOfDetail = factor;

            TriangulatedSolidOrShell mesh = SolidUtils.TessellateSolidOrShell(solid, ctrlParam);

            return mesh;
        }

        #endregion

        #region 拆分构件的Solid

        /// <summary>
        /// 收集元素的Geometry，包括父类和子类
        /// </summary>
        /// <param name="geomElem"></param>
        /// <param name="solids"></param>
        private static void CollectGeometry(GeometryElement geomElem, List<GeometryObject> solids)
        {
            // A null geometry element adds nothing. Results are appended, so anything already in
            // the list is kept.
            if (geomElem == null)
            {
                return;
            }

            foreach (GeometryObject gObject in geomElem)
            {
                if (gObject == null)
                {
                    continue;
                }
                // Exact type matching is used. Solids count only when they have faces, non-zero
                // surface area and positive volume, which drops empty solids. Meshes and
                // GeometryInstances are added as they are, without expanding the instance. Every
                // other geometry kind is ignored.
                Type type = gObject.GetType();
                if (type == typeof(Solid))
                {
                    Solid solid = gObject as Solid;
                    if (solid.Faces.Size > 0 && Math.Abs(solid.SurfaceArea) > 0 && solid.Volume > 0)
                    {
                        solids.Add(solid);
                    }
                }
                else if (type == typeof(Mesh))
                {
                    Mesh mesh = gObject as Mesh;
                    solids.Add(mesh);
                }
                else if (type == typeof(GeometryInstance))
                {
                    GeometryInstance instance = null;
                    try
                    {
                        instance = gObject as GeometryInstance;
                        solids.Add(instance);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 根据视图收集构件的形体，用于创建单元
        /// </summary>
        /// <param name="element"></param>
        /// <param name="solids"></param>
        public static void CollectGeometry(Element element, List<GeometryObject> solids)
        {
            // Appends to the caller's list. Every solids.Count == 0 check below counts whatever
            // the list already held, so a non-empty list passed in turns off both fallbacks.
            if (element == null)
            {
                return;
            }

            if (element is Autodesk.Revit.DB.Extrusion)
            {
                // 不需要对Extrusion特殊处理也会有几何，但是她们合在一起了；用Combinations可以获得单个的实体
                var extrusion = element as Autodesk.Revit.DB.Extrusion;
                // The extrusion's own geometry is tried first. The combination path runs only when
                // nothing has been collected.
                CollectGeometry(extrusion.get_Geometry(GetOptions(extrusion)), solids);
                if (solids.Count == 0)
                {
                    var combinations = extrusion.Combinations;
                    foreach (GeomCombination combination in combinations)
                    {
                        var combininators = combination.AllMembers;

                        var subSolids = new List<GeometryObject>();
                        // The first object of the combination's geometry is taken as the combined
                        // solid and split into separate volumes. The volume at the same position
                        // as this extrusion within AllMembers is added. Example: if the extrusion
                        // is the third member, subSolids[2] is used.
                        CollectGeometry(combination.get_Geometry(GetOptions(combination)), subSolids);
                        var solid = subSolids[0] as Solid;
                        subSolids.Clear();
                        subSolids.AddRange(SolidUtils.SplitVolumes(solid));

                        //假设subSolids和combininators的顺序一致
                        int solidIndex = 0;
                        foreach (CombinableElement cbe in combininators)
                        {
                            if (cbe.Id == element.Id)
                            {
                                solids.Add(subSolids[solidIndex]);
                                break;
                            }
                            solidIndex++;
                        }
                    }
                }
            }
            else if (element is Autodesk.Revit.DB.Group)
            {
                // Each group member is collected recursively into the same list, so nested groups
                // and assemblies are expanded at any depth.
                var group = element as Autodesk.Revit.DB.Group;
                var groupMemberIds = group.GetMemberIds();
                foreach (var eid in groupMemberIds)
                {
                    var e = element.Document.GetElement(eid);
                    CollectGeometry(e, solids);
                }
            }
            else if (element is Autodesk.Revit.DB.AssemblyInstance)
            {
                // Assembly members are handled the same way as group members, each through the
                // element overload.
                var assembly = element as Autodesk.Revit.DB.AssemblyInstance;
                var assemblyMemberIds = assembly.GetMemberIds();
                foreach (var eid in assemblyMemberIds)
                {
                    var e = element.Document.GetElement(eid);
                    CollectGeometry(e, solids);
                }
            }
            else
            {
                // Only elements whose exact type is FamilyInstance reach this check. Their
                // sub-components are collected recursively first, unless the family name contains
                // "桩基承台" or the type name contains "承台" or "zct". For those families only the
                // instance's own geometry below is used.
                if (element.GetType() == typeof(FamilyInstance))
                {
                    if (((FamilyInstance)element).Symbol != null)
                    {
                        bool useSubComponent = ((FamilyInstance)element).Symbol.Family.Name.Contains("桩基承台") ||
                            ((FamilyInstance)element).Symbol.Name.Contains("承台") || ((FamilyInstance)element).Symbol.Name.Contains("zct");
                        if (!useSubComponent)
                        {
                            foreach (var item in ((FamilyInstance)element).GetSubComponentIds())
                            {
                                var subElement = element.Document.GetElement(item);
                                CollectGeometry(subElement, solids);
                            }
                        }
                    }
                }
                // The element's own geometry is always collected, after any sub-components.
                CollectGeometry(element.get_Geometry(GetOptions(element)), solids);
                // 栏杆需要同时导出顶部扶栏
                if (element is Autodesk.Revit.DB.Architecture.Railing)
                {
                    var railing = element as Autodesk.Revit.DB.Architecture.Railing;
                    // A railing's top rail is a separate element. Its geometry is read with the
                    // Options chosen for the railing and added to the same list.
                    var topRail = railing.Document.GetElement(railing.TopRail) as Autodesk.Revit.DB.Architecture.TopRail;
                    if (topRail != null)
                    {
                        CollectGeometry(topRail.get_Geometry(GetOptions(element)), solids);
                    }
                }
                // This fallback runs only if the list is still empty. It rereads with fine detail,
                // no view and no ComputeReferences.
                if (solids.Count == 0)
                {
                    // 没有提取到几何时，不指定视图用精细程度重新提取
                    var op = new Options();
                    op.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
                    CollectGeometry(element.get_Geometry(op), solids);
                }
            }
        }

        /// <summary>
        /// 根据外法线获取一个面
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="normal"></param>
        /// <returns></returns>
        private static PlanarFace GetFace(Solid solid, XYZ normal)
        {
            // Returns the first planar face whose normal is within IsAlmostEqualTo tolerance of
            // the given vector. Non-planar faces are skipped, and null means no match. Face
            // normals are unit length, so the vector passed in needs to be unit length as well.
            PlanarFace findFace = null;
            foreach (Autodesk.Revit.DB.Face face in solid.Faces)
            {
                var pFace = face as PlanarFace;
                if (pFace == null)
                {
                    continue;
                }
                if (pFace.Normal.IsAlmostEqualTo(normal))
                {
                    findFace = pFace;
                    break;
                }
            }
            return findFace;
        }

        /// <summary>
        /// 将一组实体依次合并为一个实体
        /// </summary>
        /// <param name="splitted"></param>
        /// <returns></returns>
        public static Solid Merge(List<Solid> splitted)
        {
            // Unions the solids left to right. An empty list throws on index 0, a single solid is
            // returned as it is, and any failing union throws out of the method.
            Solid ret = splitted[0];
            for (int i = 1; i < splitted.Count; i++)
            {
                // 只对两两进行合并
                ret = Autodesk.Revit.DB.BooleanOperationsUtils.ExecuteBooleanOperation(ret, splitted[i], BooleanOperationsType.Union);
            }
            return ret;
        }

        /// <summary>
        /// 根据复合结构的层信息生成楼板、墙的拆分器；窗类构件根据族参数生成
        /// </summary>
        /// <param name="floorOrWall"></param>
        /// <returns></returns>
        public static List<GeometrySplitter> TrySplitCompondStucture(Element floorOrWall,
            out SplitType st,
            out Autodesk.Revit.DB.Curve curve,
            out double totalThicknessMM,
            out double height)
        {
            // 根据层信息拆分楼板、墙
            totalThicknessMM = 0;
            // Outputs are preset so that every early null return reports ST_None, a null curve and
            // zero thickness. height is always assigned before any return.
            curve = null;
            st = SplitType.ST_None;

            var box = floorOrWall.get_BoundingBox(null);
            var min = box.Min;
            var max = box.Max;
            // The bounding box has no view, so it is the model extent. Example: Z from 0 to 10 ft
            // gives a height of 3048 mm.
            height = (max.Z - min.Z) * FT2MM;

            // Wall and floor types resolve to HostObjAttributes. Any other type goes to the
            // family-symbol path, which builds splitters from named family parameters.
            HostObjAttributes type = floorOrWall.Document.GetElement(floorOrWall.GetTypeId()) as HostObjAttributes;
            // 厚度方向
            XYZ normal;

            if (type == null)
            {
                FamilySymbol symbol = floorOrWall.Document.GetElement(floorOrWall.GetTypeId()) as FamilySymbol;
                if (symbol == null)
                {
                    return null;
                }
                var param_1 = symbol.get_Parameter("顶板厚度");
                var param_2 = symbol.get_Parameter("高度");
                var param_3 = symbol.get_Parameter("底板厚度");
                var param_1_Ft = floorOrWall.get_Parameter("顶高度");
                var param_3_Ft = floorOrWall.get_Parameter("底高度");

                Level level = floorOrWall.Document.GetElement((floorOrWall.LevelId)) as Level;

                // All five named parameters must exist; otherwise null is returned with st still
                // ST_None.
                if (param_1 != null && param_2 != null && param_3 != null && param_1_Ft != null && param_3_Ft != null)
                {
                    // Absolute top in millimetres = (the instance's "顶高度" value + the level's
                    // project elevation) * FT2MM.
                    var abs_z_0 = (param_1_Ft.AsDouble() + level.ProjectElevation) * FT2MM;

                    var rel_z_0 = param_3_Ft.AsDouble();
                    var rel_z_1 = level.ProjectElevation;

                    var width_0 = param_1.AsDouble() * FT2MM;
                    var width_1 = (param_1.AsDouble() * FT2MM + param_2.AsDouble() * FT2MM);
                    var dir = new XYZ(0, 0, 1);

                    // Both planes face straight down. The first sits one top-slab thickness below
                    // the top and carries that thickness. The second sits a further "高度" below and
                    // carries that height. Example: top 3000 mm, slab 200 mm, height 1000 mm give
                    // planes at Z 2800 (thickness 200) and Z 1800 (thickness 1000).
                    var vecWindowSplitter = new List<GeometrySplitter> { new GeometrySplitter(new XYZ(0, 0, abs_z_0 - width_0), -dir, width_0), new GeometrySplitter(new XYZ(0, 0, abs_z_0 - width_1), -dir, width_1 - width_0) };

                    st = SplitType.ST_Window;

                    return vecWindowSplitter;
                }

                return null;
            }

            // A host type without a compound structure gives null, with st still ST_None.
            Autodesk.Revit.DB.CompoundStructure structure = type.GetCompoundStructure();
            if (structure == null)
            {
                return null;
            }
            XYZ center_normal;

            if (floorOrWall is Autodesk.Revit.DB.Floor)
            {
                // For floors the thickness direction is straight up, and the reference point is
                // the bounding box centre in feet.
                normal = new XYZ(0, 0, 1);
                st = SplitType.ST_Floor;

                center_normal = (min + max) / 2;
            }
            else if (floorOrWall is Autodesk.Revit.DB.Wall)
            {
                // For walls the thickness direction is the wall orientation, and the reference
                // point is the start of the location curve.
                normal = ((Wall)floorOrWall).Orientation;
                st = SplitType.ST_Wall;

                var wall = floorOrWall as Wall;
                var lc = wall.Location as LocationCurve;
                if (lc != null)
                {
                    curve = lc.Curve;
                }

                center_normal = curve.GetEndPoint(0);
            }
            //屋顶未知
            else if (floorOrWall is Autodesk.Revit.DB.FootPrintRoof)
            {
                // Roofs and all other host elements return null before st is changed.
                return null;
            }
            else
            {
                return null;
            }

            // Layer widths are summed in feet and converted once. Example: layers of 0.1, 0.5 and
            // 0.1 ft total 0.7 ft = 213.36 mm.
            for (int i = 0; i < structure.LayerCount; i++)
            {
                // 累加所有层的厚度
                totalThicknessMM += structure.GetLayerWidth(i);
            }
            totalThicknessMM *= FT2MM;

            //计算墙的厚度方向
            if (curve is Autodesk.Revit.DB.Arc)
            {
                // On arc walls the orientation is replaced by the unit vector from the arc centre
                // to the curve's start point, giving a radial thickness direction.
                var arc = curve as Autodesk.Revit.DB.Arc;
                normal = center_normal - arc.Center;
                normal = normal.Normalize();
            }
            var vecSplitter = new List<GeometrySplitter>();
            // 由外边界依次减去层厚得到各层的分界面
            XYZ faceInAt = new XYZ(center_normal.X * FT2MM, center_normal.Y * FT2MM, center_normal.Z * FT2MM) + (normal * totalThicknessMM / 2.0);
            // The first boundary is the reference point in millimetres moved half the total
            // thickness along the normal. Each splitter lies the cumulative layer width inward
            // from there, faces -normal, and carries the width of the layer it closes. Example:
            // layers 50, 200 and 30 mm (total 280) give planes at +90 and -110 mm along the normal
            // from the reference point.
            double offset = 0;
            // 最后一层不需要分界面
            for (int i = 0; i < structure.LayerCount - 1; i++)
            {
                // 毫米， 层信息的厚度均为英尺，导出统一为毫米
                double width = (structure.GetLayerWidth(i)) * FT2MM;
                offset += width;

                vecSplitter.Add(new GeometrySplitter(faceInAt - offset * normal, -normal, width));
            }

            return vecSplitter;
        }

        /// <summary>
        /// 依次合并实体，合并失败的实体稍后重试
        /// </summary>
        /// <param name="solids">要合并的实体</param>
        public static Solid ExecuteSolidCombine(List<Solid> solids)
        {
            // The first solid is the seed and the rest wait in a pending list. An empty list
            // throws on index 0, and a single solid is returned unchanged.
            Solid ret = solids[0];
            var syncSolids = new List<Solid>();
            for (int i = 1; i < solids.Count; i++)
            {
                syncSolids.Add(solids[i]);
            }

            // Each pass unions the seed with the first pending solid whose union does not throw,
            // then starts the next pass. A solid that fails early can succeed later once the seed
            // has grown. Example: for [A, B, C] where A∪B throws, pass one gives A∪C and pass two
            // retries B. Solids that never unite are left out of the result.
            for (int i = 0; i < solids.Count - 1; i++)
            {
                // 尝试次数为实际个数的平方
                for (int syncIndex = 0; syncIndex < syncSolids.Count; syncIndex++)
                {
                    Solid intersected = null;
                    try
                    {
                        intersected = Autodesk.Revit.DB.BooleanOperationsUtils.ExecuteBooleanOperation(ret, syncSolids[syncIndex], BooleanOperationsType.Union);
                    }
                    catch (System.Exception)
                    {
                        // A failed union leaves ret unchanged and moves on to the next pending
                        // solid in the same pass.
                        continue;
                    }
                    ret = intersected;
                    // Removing inside the for loop is harmless here because the break follows at
                    // once.
                    syncSolids.RemoveAt(syncIndex);

                    break;
                }
            }
            return ret;
        }

        #endregion

        #region 拆分专业的几何特征

        /// <summary>
        /// 获取管道数据集
        /// </summary>
        /// <param name="element"></param>
        /// <param name="innerRad"></param>
        /// <param name="outterRad"></param>
        /// <param name="vetexList"></param>
        /// <returns></returns>
        public static bool ExtractPipe(Element element, out double innerRad, out double outterRad, out List<XYZ> vetexList)
        {
            // Outputs are preset so that every false return gives zero radii and a null vertex
            // list.
            innerRad = 0;
            outterRad = 0;
            vetexList = null;

            // Any MEPCurve passes this cast. Elements without both pipe diameter parameters still
            // end in false below.
            MEPCurve pipe = element as MEPCurve;
            if (pipe == null)
            {
                return false;
            }

            Parameter cParam = pipe.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM);
            Parameter dParam = pipe.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_PIPE_OUTER_DIAMETER);

            // 获得中心线端点和半径即可画出

            Autodesk.Revit.DB.Line line = null;

            GeometryElement geomElem = pipe.get_Geometry(GetOptions(pipe));
            // Only top-level Line objects are considered, and if there are several, the last one
            // enumerated is kept as the centreline.
            foreach (GeometryObject gObject in geomElem)
            {
                if (gObject == null)
                {
                    continue;
                }

                Type type = gObject.GetType();
                if (type == typeof(Autodesk.Revit.DB.Line))
                {
                    line = gObject as Autodesk.Revit.DB.Line;
                }
            }

            if (cParam != null && dParam != null && line != null)
            {
                // Radii are half the diameters, in millimetres. Example: an outer diameter of 0.5
                // ft gives 0.25 * 304.8 = 76.2 mm.
                innerRad = cParam.AsDouble() / 2 * FT2MM;
                outterRad = dParam.AsDouble() / 2 * FT2MM;

                vetexList = new List<XYZ>();
                // Both endpoints are scaled to millimetres by multiplying the whole XYZ.
                vetexList.Add(line.GetEndPoint(0) * FT2MM);
                vetexList.Add(line.GetEndPoint(1) * FT2MM);

                return true;
            }

            return false;
        }

        #endregion

        #region 板和墙的结构层

        /// <summary>
        /// 获取结构层
        /// 屋顶层未知
        /// </summary>
        /// <param name="floorOrWall">图元</param>
        /// <returns></returns>
        public static List<int> GeStructrualLayers(Element floorOrWall)
        {
            // Returns the indices of the layers whose function is Structure, in layer order. The
            // list is empty when the type has no compound structure or no structural layer, and
            // null is returned when the type is not a host type. Example: layer functions Finish,
            // Structure, Structure, Finish give [1, 2].
            Autodesk.Revit.DB.HostObjAttributes type = floorOrWall.Document.GetElement(floorOrWall.GetTypeId()) as Autodesk.Revit.DB.HostObjAttributes;
            if (type != null)
            {
                // 获取结构层
                Autodesk.Revit.DB.CompoundStructure structure = type.GetCompoundStructure();
                List<int> structruralLayers = new List<int>();

                for (int i = 0; structure != null && i < structure.LayerCount; i++)
                {
                    if (structure.GetLayerFunction(i) == Autodesk.Revit.DB.MaterialFunctionAssignment.Structure)
                    {
                        structruralLayers.Add(i);
                    }
                }
                return structruralLayers;
            }

            return null;
        }

        /// <summary>
        /// 获取图元的厚度
        /// </summary>
        /// <param name="floorOrWall"></param>
        /// <param name="layers"></param>
        /// <param name="onlyStructruerLayer"></param>
        /// <returns></returns>
        public static double GetLayerThickness(Element floorOrWall, int[] layers, bool onlyStructruerLayer)
        {
            // Host types sum the widths of the listed layers in millimetres; listing an index
            // twice counts it twice. With onlyStructruerLayer true only Structure layers count;
            // otherwise every listed layer counts. The width lookup wraps the index with %
            // LayerCount.
            Autodesk.Revit.DB.HostObjAttributes type = floorOrWall.Document.GetElement(floorOrWall.GetTypeId()) as Autodesk.Revit.DB.HostObjAttributes;
            if (type != null && type.GetCompoundStructure() != null)
            {
                Autodesk.Revit.DB.CompoundStructure structure = type.GetCompoundStructure();

                double thickness = 0;
                foreach (int layer in layers)
                {
                    if (onlyStructruerLayer && structure.GetLayerFunction(layer) == Autodesk.Revit.DB.MaterialFunctionAssignment.Structure || !onlyStructruerLayer)
                    {
                        thickness += structure.GetLayerWidth(layer % structure.LayerCount) * FT2MM;
                    }
                }
                return thickness;
            }
            else
            {
                // Family types map layers[0] to a named parameter: 0 is the top slab thickness, 1
                // is the height and any other value is the bottom slab thickness, each in
                // millimetres. Missing parameters or a non-family type give 0.
                FamilySymbol symbol = floorOrWall.Document.GetElement((floorOrWall.GetTypeId())) as FamilySymbol;
                if (symbol != null)
                {
                    var param_1 = symbol.get_Parameter("顶板厚度");
                    var param_2 = symbol.get_Parameter("高度");
                    var param_3 = symbol.get_Parameter("底板厚度");
                    if (param_1 != null && param_2 != null && param_3 != null)
                    {
                        if (layers[0] == 0)
                        {
                            return param_1.AsDouble() * FT2MM;
                        }
                        else if (layers[0] == 1)
                        {
                            return param_2.AsDouble() * FT2MM;
                        }
                        else
                        {
                            return param_3.AsDouble() * FT2MM;
                        }
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// 获取图元的材料名
        /// </summary>
        /// <param name="floorOrWall"></param>
        /// <param name="layers"></param>
        /// <param name="onlyStructruerLayer"></param>
        /// <returns></returns>
        public static string GetLayerMaterial(Element floorOrWall, int[] layers, bool onlyStructruerLayer)
        {
            // Material names of the selected layers are joined with "|". Layers whose material
            // element is not found add neither a name nor a separator. Non-host types give an
            // empty string. Example: layers 0 and 2 with materials "Concrete" and "Insulation"
            // give "Concrete|Insulation".
            Autodesk.Revit.DB.HostObjAttributes type = floorOrWall.Document.GetElement(floorOrWall.GetTypeId()) as Autodesk.Revit.DB.HostObjAttributes;

            string strMaterial = "";
            // On an exception the names gathered so far are still returned, because strMaterial is
            // built up in place.
            try
            {
                if (type != null)
                {
                    Autodesk.Revit.DB.CompoundStructure structure = type.GetCompoundStructure();

                    // 获取材料信息，多个材料以|分隔
                    var iBase = 0;
                    foreach (int layer in layers)
                    {
                        if (onlyStructruerLayer && structure.GetLayerFunction(layer) == Autodesk.Revit.DB.MaterialFunctionAssignment.Structure || !onlyStructruerLayer)
                        {
                            Material struMeterial = floorOrWall.Document.GetElement(structure.GetLayers()[layer].MaterialId) as Material;
                            if (struMeterial != null)
                            {
                                if (iBase == 0)
                                    strMaterial = struMeterial.Name;
                                else
                                    strMaterial = (strMaterial + "|") + struMeterial.Name;
                                iBase++;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return strMaterial;
        }

        #endregion

        #region 扩展数据

        /// <summary>
        /// 为构件设置扩展数据
        /// </summary>
        /// <param name="ele">构件的Element对象</param>
        /// <param name="expData">要添加的扩展数据</param>
        /// <param name="doc">Document</param>
        public static bool SetExpandData(Element ele, string expData, Document doc)
        {
            // The transaction is opened on the element's own document, and every change below
            // happens inside it.
            Autodesk.Revit.DB.Transaction trans = null;
            try
            {
                trans = new Autodesk.Revit.DB.Transaction(ele.Document, "tCreateAndStore");
                trans.Start();

                var schema = default(Autodesk.Revit.DB.ExtensibleStorage.Schema);
                var entity = default(Autodesk.Revit.DB.ExtensibleStorage.Entity);
                // Looks through every schema listed in the session for the first one for which the
                // element holds a valid entity and which has a field named "data".
                foreach (Autodesk.Revit.DB.ExtensibleStorage.Schema iter in Autodesk.Revit.DB.ExtensibleStorage.Schema.ListSchemas())
                {
                    if (iter != null)
                    {
                        entity = ele.GetEntity(iter);
                        if (entity == null || entity.Schema == null)
                        {
                            entity = null;
                            schema = null;
                        }
                        else
                        {
                            var field = iter.GetField("data");
                            if (field == null)
                            {
                                entity = null;
                                schema = null;
                            }
                            else
                            {
                                schema = iter;
                                break;
                            }
                        }
                    }
                }
                
                // When no such entity exists, a new schema is built under a freshly generated
                // GUID. It has public read and write access and one string field "data", so each
                // such call registers another schema.
                if (entity == null)
                {
                    var sb = new Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder(new Guid(System.Guid.NewGuid().ToString()));
                    sb.SetReadAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
                    sb.SetWriteAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
                    sb.SetVendorId("data");

                    var fieldBuilder = sb.AddSimpleField("data", typeof(String));
                    fieldBuilder.SetDocumentation("data");
                    sb.SetSchemaName("data");

                    schema = sb.Finish();

                    entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);
                }

                // The value is written into the "data" field, and SetEntity stores the entity on
                // the element, replacing any earlier entity of that schema.
                var field_1 = schema.GetField("data");

                entity.Set<String>(field_1, expData);
                ele.SetEntity(entity);

                trans.Commit();

                return true;
            }
            catch (System.Exception)
            {
                // On failure whatever the transaction changed is rolled back, and false is
                // returned; a transaction that never started is left alone.
                if (trans != null && trans.HasStarted() && !trans.HasEnded())
                    trans.RollBack();
                return false;
            }
        }

        /// <summary>
        /// 获取构件的扩展数据
        /// </summary>
        /// <param name="ele">构件的Element对象</param>
        /// <returns></returns>
        public static string GetExpandData(Element ele)
        {
            // Uses the same search as SetExpandData and returns the "data" string from the first
            // matching schema. null comes back when no schema matches or when any call throws.
            try
            {
                var entity = default(Autodesk.Revit.DB.ExtensibleStorage.Entity);

                var schema = default(Autodesk.Revit.DB.ExtensibleStorage.Schema);
                foreach (Autodesk.Revit.DB.ExtensibleStorage.Schema iterSchema in Autodesk.Revit.DB.ExtensibleStorage.Schema.ListSchemas())
                {
                    if (iterSchema == null)
                    {
                        continue;
                    }

                    entity = ele.GetEntity(iterSchema);
                    if (entity == null || entity.Schema == null)
                    {
                        entity = null;
                        schema = null;
                    }
                    else
                    {
                        var field = iterSchema.GetField("data");
                        if (field == null)
                        {
                            entity = null;
                            schema = null;
                        }
                        else
                        {
                            schema = iterSchema;
                            break;
                        }
                    }
                }

                if (entity == null || schema == null)
                {
                    return null;
                }

                string ret = entity.Get<String>(schema.GetField("data"));

                return ret;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 为项目设置扩展数据
        /// </summary>
        /// <param name="doc">项目的Document对象</param>
        /// <param name="expFild">要添加的字段名</param>
        /// <param name="expData">要添加的扩展数据</param>
        /// <returns></returns>
        public static bool SetDocExpandData(Document doc, string expFild, string expData)
        {
            // A null document, field name or value returns true without opening a transaction or
            // writing anything.
            if (expFild == null || expData == null || doc == null) return true;

            Autodesk.Revit.DB.Transaction trans = null;
            try
            {
                // Data for the whole project lives on the ProjectInformation element. The field
                // name chosen by the caller picks which schema is reused.
                trans = new Autodesk.Revit.DB.Transaction(doc, "tCreateAndStore");
                trans.Start();

                Autodesk.Revit.DB.ExtensibleStorage.Schema schema = null;

                Autodesk.Revit.DB.ExtensibleStorage.Entity entity = null;
                foreach (Autodesk.Revit.DB.ExtensibleStorage.Schema iter in Autodesk.Revit.DB.ExtensibleStorage.Schema.ListSchemas())
                {
                    if (iter != null)
                    {
                        entity = doc.ProjectInformation.GetEntity(iter);
                        if (entity == null || entity.Schema == null)
                        {
                            entity = null;
                            schema = null;
                        }
                        else
                        {
                            var field = iter.GetField(expFild);
                            if (field == null)
                            {
                                entity = null;
                                schema = null;
                            }
                            else
                            {
                                schema = iter;
                                break;
                            }
                        }
                    }
                }

                // With no schema holding this field on the project information, a new one is built
                // under a fresh GUID. Its field name, documentation and schema name are all taken
                // from expFild.
                if (entity == null)
                {
                    var sb = new Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder(new Guid(System.Guid.NewGuid().ToString()));
                    sb.SetReadAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
                    sb.SetWriteAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
                    sb.SetVendorId("data");

                    var fieldBuilder = sb.AddSimpleField(expFild, typeof(String));
                    fieldBuilder.SetDocumentation(expFild);
                    sb.SetSchemaName(expFild);

                    schema = sb.Finish();

                    entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);
                }

                var field_1 = schema.GetField(expFild);

                entity.Set<String>(field_1, expData);
                doc.ProjectInformation.SetEntity(entity);

                trans.Commit();

                return true;
            }
            catch (System.Exception)
            {
                // As with element data, the transaction is rolled back on failure, and false is
                // returned.
                if (trans != null && trans.HasStarted() && !trans.HasEnded())
                    trans.RollBack();
                return false;
            }
        }

        /// <summary>
        /// 获取项目的扩展数据
        /// </summary>
        /// <param name="doc">项目的Document对象</param>
        /// <param name="expFild">字段名</param>
        /// <returns></returns>
        public static string GetDocExpandData(Document doc, string expFild)
        {
            // Finds the first listed schema that has a valid entity on the project information and
            // a field named expFild, then returns that field's string. null is returned when
            // nothing matches or on any exception.
            try
            {
                Autodesk.Revit.DB.ExtensibleStorage.Entity entity = null;

                Autodesk.Revit.DB.ExtensibleStorage.Schema schema = null;

                foreach (Autodesk.Revit.DB.ExtensibleStorage.Schema iter in Autodesk.Revit.DB.ExtensibleStorage.Schema.ListSchemas())
                {
                    if (iter == null)
                    {
                        continue;
                    }

                    entity = doc.ProjectInformation.GetEntity(iter);
                    if (entity == null || entity.Schema == null)
                    {
                        entity = null;
                        schema = null;
                    }
                    else
                    {
                        var field = iter.GetField(expFild);
                        if (field == null)
                        {
                            entity = null;
                            schema = null;
                        }
                        else
                        {
                            schema = iter;
                            break;
                        }
                    }
                }

                if (entity == null || schema == null)
                {
                    return null;
                }

                string ret = entity.Get<String>(schema.GetField(expFild));

                return ret;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// 拆分器
        /// </summary>
        public class GeometrySplitter
        {
            /// <summary>
            /// 初始化拆分器
            /// </summary>
            /// <param name="pt"></param>
            /// <param name="n"></param>
            /// <param name="thickness"></param>
            public GeometrySplitter(XYZ pt, XYZ n, double thickness)
            {
                // As built by TrySplitCompondStucture, Pnt is a point on a splitting plane in
                // millimetres and Normal is the plane's direction. Thickness is the width of the
                // layer on the side opposite Normal.
                Pnt = pt;
                Normal = n;
                Thickness = thickness;
            }

            public XYZ Pnt { get; set; }

            public XYZ Normal { get; set; }

            public double Thickness { get; set; }
        }

        /// <summary>
        /// 拆分类型
        /// </summary>
        public enum SplitType
        {
            /// <summary>
            /// ST_None is what TrySplitCompondStucture reports whenever it returns null.
            /// </summary>
            ST_None,

            /// <summary>
            /// Set when splitters come from the named family parameters rather than from a compound
            /// structure.
            /// </summary>
            ST_Window,
            
            /// <summary>
            /// Set for floors, whose splitting planes are horizontal and stacked downward from the
            /// top face.
            /// </summary>
            ST_Floor,

            /// <summary>
            /// Set for walls, whose splitting planes follow the wall orientation, or a radial
            /// direction on arc walls.
            /// </summary>
            ST_Wall,
        }
    }
}
