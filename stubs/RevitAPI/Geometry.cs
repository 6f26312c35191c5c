// Stand-in for the Revit host API (Autodesk.Revit.DB geometry): points, vectors and transforms;
// lines and arcs; solids bounded by planar faces, with their edges, volume and surface area computed
// from the faces; face triangulation into meshes; geometry elements and instances. There is no
// geometry kernel: a boolean union is computed only for solids that do not overlap, and a solid is cut
// by a plane face by face.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// An immutable point or vector (feet).
    /// </summary>
    public class XYZ
    {
        private const double Tolerance = 1e-9;

        public static readonly XYZ Zero = new XYZ(0, 0, 0);

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public double GetLength() => Math.Sqrt(DotProduct(this));

        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;

        public XYZ CrossProduct(XYZ source) => new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);

        /// <summary>
        /// The unit vector of this direction, as a new value.
        /// </summary>
        public XYZ Normalize() => this / GetLength();

        public bool IsAlmostEqualTo(XYZ source) => (this - source).GetLength() <= Tolerance;

        public static XYZ operator +(XYZ left, XYZ right) => new XYZ(left.X + right.X, left.Y + right.Y, left.Z + right.Z);

        public static XYZ operator -(XYZ left, XYZ right) => new XYZ(left.X - right.X, left.Y - right.Y, left.Z - right.Z);

        public static XYZ operator -(XYZ source) => new XYZ(-source.X, -source.Y, -source.Z);

        public static XYZ operator *(XYZ left, double value) => new XYZ(left.X * value, left.Y * value, left.Z * value);

        public static XYZ operator *(double value, XYZ right) => right * value;

        public static XYZ operator /(XYZ left, double value) => new XYZ(left.X / value, left.Y / value, left.Z / value);
    }

    public class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }

        public double V { get; }
    }

    /// <summary>
    /// A frame: a point is mapped to Origin + x BasisX + y BasisY + z BasisZ.
    /// </summary>
    public class Transform
    {
        private Transform() { }

        public static Transform Identity => new Transform { Origin = XYZ.Zero, BasisX = new XYZ(1, 0, 0), BasisY = new XYZ(0, 1, 0), BasisZ = new XYZ(0, 0, 1) };

        public XYZ Origin { get; set; }

        public XYZ BasisX { get; set; }

        public XYZ BasisY { get; set; }

        public XYZ BasisZ { get; set; }

        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);

        public XYZ OfVector(XYZ vec) => BasisX * vec.X + BasisY * vec.Y + BasisZ * vec.Z;
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }

        public XYZ Max { get; set; }
    }

    public class BoundingBoxUV
    {
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV)
        {
            Min = new UV(minU, minV);
            Max = new UV(maxU, maxV);
        }

        public UV Min { get; }

        public UV Max { get; }
    }

    public abstract class GeometryObject
    {
        /// <summary>The points that bound the object (for bounding boxes).</summary>
        internal virtual IEnumerable<XYZ> GetPoints() => Enumerable.Empty<XYZ>();
    }

    public abstract class Curve : GeometryObject
    {
        public XYZ GetEndPoint(int index) => Evaluate(index == 0 ? 0 : 1);

        public abstract IList<XYZ> Tessellate();

        /// <summary>The point at the normalized parameter (0 start, 1 end).</summary>
        internal abstract XYZ Evaluate(double t);

        internal abstract Curve CreateReversed();

        internal override IEnumerable<XYZ> GetPoints() => Tessellate();
    }

    public class Line : Curve
    {
        private readonly XYZ m_start;
        private readonly XYZ m_end;

        private Line(XYZ start, XYZ end)
        {
            m_start = start;
            m_end = end;
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line(endpoint1, endpoint2);

        public override IList<XYZ> Tessellate() => new List<XYZ> { m_start, m_end };

        internal override XYZ Evaluate(double t) => m_start + (m_end - m_start) * t;

        internal override Curve CreateReversed() => new Line(m_end, m_start);
    }

    /// <summary>
    /// A circular arc from startAngle to endAngle (radians) in the plane of xAxis and yAxis.
    /// </summary>
    public class Arc : Curve
    {
        private readonly XYZ m_xAxis;
        private readonly XYZ m_yAxis;
        private readonly double m_startAngle;
        private readonly double m_endAngle;

        private Arc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            Center = center;
            Radius = radius;
            m_startAngle = startAngle;
            m_endAngle = endAngle;
            m_xAxis = xAxis;
            m_yAxis = yAxis;
        }

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis) => new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);

        public XYZ Center { get; }

        public double Radius { get; }

        /// <summary>One point every 10 degrees at most, both ends included.</summary>
        public override IList<XYZ> Tessellate()
        {
            int n = Math.Max(2, (int)Math.Ceiling(Math.Abs(m_endAngle - m_startAngle) / (Math.PI / 18)));
            return Enumerable.Range(0, n + 1).Select(i => Evaluate((double)i / n)).ToList();
        }

        internal override XYZ Evaluate(double t)
        {
            double angle = m_startAngle + (m_endAngle - m_startAngle) * t;
            return Center + (m_xAxis * Math.Cos(angle) + m_yAxis * Math.Sin(angle)) * Radius;
        }

        internal override Curve CreateReversed() => new Arc(Center, Radius, m_endAngle, m_startAngle, m_xAxis, m_yAxis);
    }

    /// <summary>
    /// An edge between two faces of a solid; its curve runs as the loop of face 0 runs.
    /// </summary>
    public class Edge : GeometryObject
    {
        private readonly Curve m_curve;
        internal readonly Face[] m_faces = new Face[2];

        internal Edge(Curve curve) => m_curve = curve;

        public Curve AsCurve() => m_curve;

        public Curve AsCurveFollowingFace(Face faceForDir) => faceForDir == m_faces[1] ? m_curve.CreateReversed() : m_curve;

        public Face GetFace(int index) => m_faces[index];

        public IList<XYZ> Tessellate() => m_curve.Tessellate();
    }

    public class EdgeArray : ItemSet<Edge> { }

    public class EdgeArrayArray : ItemSet<EdgeArray> { }

    public class FaceArray : ItemSet<Face> { }

    public abstract class Face : GeometryObject
    {
        public EdgeArrayArray EdgeLoops { get; } = new EdgeArrayArray();

        public abstract XYZ Evaluate(UV @params);

        public abstract BoundingBoxUV GetBoundingBox();

        public abstract Mesh Triangulate();

        internal double GetArea()
        {
            Mesh mesh = Triangulate();
            return mesh.Triangles().Sum(t => (t[1] - t[0]).CrossProduct(t[2] - t[0]).GetLength() / 2);
        }
    }

    /// <summary>
    /// A plane face bounded by loops of points: the outer loop runs counter-clockwise seen from
    /// outside the solid (along Normal), the holes run the other way.
    /// </summary>
    public class PlanarFace : Face
    {
        internal readonly List<List<XYZ>> m_loops;
        private readonly XYZ m_origin;
        private readonly XYZ m_xVec;
        private readonly XYZ m_yVec;

        internal PlanarFace(IList<IList<XYZ>> loops)
        {
            m_loops = loops.Select(l => new List<XYZ>(l)).ToList();
            List<XYZ> outer = m_loops[0];
            // Newell's normal of the outer loop
            XYZ normal = XYZ.Zero;
            for (int i = 0; i < outer.Count; i++)
                normal = normal + outer[i].CrossProduct(outer[(i + 1) % outer.Count]);
            Normal = normal.Normalize();
            m_origin = outer[0];
            m_xVec = outer.Select(p => p - m_origin).First(v => v.GetLength() > 1e-9).Normalize();
            m_yVec = Normal.CrossProduct(m_xVec);
        }

        public XYZ Normal { get; }

        public override XYZ Evaluate(UV @params) => m_origin + m_xVec * @params.U + m_yVec * @params.V;

        public override BoundingBoxUV GetBoundingBox()
        {
            List<UV> uvs = m_loops.SelectMany(l => l).Select(Project).ToList();
            return new BoundingBoxUV(uvs.Min(p => p.U), uvs.Min(p => p.V), uvs.Max(p => p.U), uvs.Max(p => p.V));
        }

        /// <summary>
        /// Ear clipping of the outer loop, with each hole first joined to it by a bridge; the
        /// triangles run counter-clockwise about Normal.
        /// </summary>
        public override Mesh Triangulate()
        {
            List<XYZ> vertices = m_loops.SelectMany(l => l).ToList();
            List<UV> uv = vertices.Select(Project).ToList();
            List<List<int>> loops = new List<List<int>>();
            int start = 0;
            foreach (List<XYZ> loop in m_loops)
            {
                List<int> indices = Enumerable.Range(start, loop.Count).ToList();
                // outer loop counter-clockwise, holes clockwise
                if ((SignedArea(indices, uv) > 0) != (loops.Count == 0))
                    indices.Reverse();
                loops.Add(indices);
                start += loop.Count;
            }

            List<int> polygon = loops[0];
            List<List<int>> holes = loops.Skip(1).OrderByDescending(h => h.Max(i => uv[i].U)).ToList();
            for (int h = 0; h < holes.Count; h++)
            {
                List<int> hole = holes[h];
                int m = hole.IndexOf(hole.OrderByDescending(i => uv[i].U).First());
                int best = -1;
                double bestDistance = double.MaxValue;
                for (int p = 0; p < polygon.Count; p++)
                {
                    double distance = Distance(uv[polygon[p]], uv[hole[m]]);
                    if (distance < bestDistance && !CrossesAny(uv[polygon[p]], uv[hole[m]], polygon, holes.Skip(h), uv))
                    {
                        best = p;
                        bestDistance = distance;
                    }
                }
                List<int> bridged = polygon.Take(best + 1).ToList();
                bridged.AddRange(hole.Skip(m));
                bridged.AddRange(hole.Take(m + 1));
                bridged.AddRange(polygon.Skip(best));
                polygon = bridged;
            }

            List<int> triangles = new List<int>();
            while (polygon.Count > 3)
            {
                int n = polygon.Count;
                int ear = Enumerable.Range(0, n).FirstOrDefault(i => IsEar(polygon, i, uv));
                triangles.AddRange(new[] { polygon[(ear + n - 1) % n], polygon[ear], polygon[(ear + 1) % n] });
                polygon.RemoveAt(ear);
            }
            triangles.AddRange(polygon);
            return new Mesh(vertices, triangles);
        }

        private UV Project(XYZ point)
        {
            XYZ v = point - m_origin;
            return new UV(v.DotProduct(m_xVec), v.DotProduct(m_yVec));
        }

        private static double SignedArea(List<int> loop, List<UV> uv)
        {
            double area = 0;
            for (int i = 0; i < loop.Count; i++)
            {
                UV a = uv[loop[i]], b = uv[loop[(i + 1) % loop.Count]];
                area += a.U * b.V - b.U * a.V;
            }
            return area / 2;
        }

        private static double Cross(UV o, UV a, UV b) => (a.U - o.U) * (b.V - o.V) - (a.V - o.V) * (b.U - o.U);

        private static double Distance(UV a, UV b) => Math.Sqrt((a.U - b.U) * (a.U - b.U) + (a.V - b.V) * (a.V - b.V));

        private static bool CrossesAny(UV a, UV b, List<int> polygon, IEnumerable<List<int>> holes, List<UV> uv)
        {
            foreach (List<int> loop in new[] { polygon }.Concat(holes))
            {
                for (int i = 0; i < loop.Count; i++)
                {
                    UV c = uv[loop[i]], d = uv[loop[(i + 1) % loop.Count]];
                    double d1 = Cross(a, b, c), d2 = Cross(a, b, d), d3 = Cross(c, d, a), d4 = Cross(c, d, b);
                    if (d1 * d2 < -1e-12 && d3 * d4 < -1e-12)
                        return true;
                }
            }
            return false;
        }

        private static bool IsEar(List<int> polygon, int i, List<UV> uv)
        {
            int n = polygon.Count;
            UV a = uv[polygon[(i + n - 1) % n]], b = uv[polygon[i]], c = uv[polygon[(i + 1) % n]];
            if (Cross(a, b, c) <= 1e-12)
                return false;
            for (int j = 0; j < n; j++)
            {
                UV p = uv[polygon[j]];
                // the corners themselves, and their copies made by a hole bridge
                if (Distance(p, a) < 1e-9 || Distance(p, b) < 1e-9 || Distance(p, c) < 1e-9)
                    continue;
                if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// The face swept by a line joining two curves at the same normalized parameter.
    /// </summary>
    public class RuledFace : Face
    {
        private const int Segments = 16;
        private readonly Curve[] m_curves;

        /// <summary>Stand-in's own.</summary>
        public RuledFace(Curve curve0, Curve curve1) => m_curves = new[] { curve0, curve1 };

        public Curve get_Curve(int index) => m_curves[index];

        /// <summary>The point a side shrinks to; both sides are curves here.</summary>
        public XYZ get_Point(int index) => null;

        public override XYZ Evaluate(UV @params)
        {
            XYZ a = m_curves[0].Evaluate(@params.U), b = m_curves[1].Evaluate(@params.U);
            return a + (b - a) * @params.V;
        }

        public override BoundingBoxUV GetBoundingBox() => new BoundingBoxUV(0, 0, 1, 1);

        public override Mesh Triangulate()
        {
            List<XYZ> vertices = new List<XYZ>();
            List<int> triangles = new List<int>();
            for (int i = 0; i <= Segments; i++)
            {
                vertices.Add(Evaluate(new UV((double)i / Segments, 0)));
                vertices.Add(Evaluate(new UV((double)i / Segments, 1)));
                if (i > 0)
                    triangles.AddRange(new[] { 2 * i - 2, 2 * i, 2 * i - 1, 2 * i - 1, 2 * i, 2 * i + 1 });
            }
            return new Mesh(vertices, triangles);
        }
    }

    public class Mesh : GeometryObject
    {
        private readonly List<XYZ> m_vertices;
        private readonly List<int> m_indices;

        /// <summary>Stand-in's own: the vertices and three vertex indices per triangle.</summary>
        public Mesh(IList<XYZ> vertices, IList<int> triangleIndices)
        {
            m_vertices = new List<XYZ>(vertices);
            m_indices = new List<int>(triangleIndices);
        }

        public IList<XYZ> Vertices => m_vertices;

        public int NumTriangles => m_indices.Count / 3;

        public MeshTriangle get_Triangle(int idx) => new MeshTriangle(m_indices[3 * idx], m_indices[3 * idx + 1], m_indices[3 * idx + 2]);

        internal IEnumerable<XYZ[]> Triangles()
        {
            for (int i = 0; i < NumTriangles; i++)
                yield return new[] { m_vertices[m_indices[3 * i]], m_vertices[m_indices[3 * i + 1]], m_vertices[m_indices[3 * i + 2]] };
        }

        internal override IEnumerable<XYZ> GetPoints() => m_vertices;
    }

    public class MeshTriangle
    {
        private readonly uint[] m_indices;

        internal MeshTriangle(int a, int b, int c) => m_indices = new[] { (uint)a, (uint)b, (uint)c };

        public uint get_Index(int idx) => m_indices[idx];
    }

    /// <summary>
    /// A solid bounded by planar faces. Faces that share an edge (the same two end points) are
    /// joined through it.
    /// </summary>
    public class Solid : GeometryObject
    {
        /// <summary>
        /// Stand-in's own: each face is its loops of points, the outer loop first and running
        /// counter-clockwise seen from outside.
        /// </summary>
        public Solid(IEnumerable<IList<IList<XYZ>>> faces)
        {
            foreach (IList<IList<XYZ>> loops in faces)
            {
                PlanarFace face = new PlanarFace(loops);
                Faces.Insert(face);
                foreach (List<XYZ> loop in face.m_loops)
                {
                    EdgeArray edgeLoop = new EdgeArray();
                    for (int i = 0; i < loop.Count; i++)
                        edgeLoop.Insert(JoinEdge(face, loop[i], loop[(i + 1) % loop.Count]));
                    face.EdgeLoops.Insert(edgeLoop);
                }
            }
        }

        /// <summary>
        /// Stand-in's own: the prism swept by a closed profile moved by the offset; the profile
        /// runs counter-clockwise seen from the side the offset points to.
        /// </summary>
        public static Solid CreateExtrusion(IList<XYZ> profile, XYZ offset)
        {
            List<IList<IList<XYZ>>> faces = new List<IList<IList<XYZ>>>();
            faces.Add(new IList<XYZ>[] { profile.Reverse().ToList() });
            faces.Add(new IList<XYZ>[] { profile.Select(p => p + offset).ToList() });
            for (int i = 0; i < profile.Count; i++)
            {
                XYZ a = profile[i], b = profile[(i + 1) % profile.Count];
                faces.Add(new IList<XYZ>[] { new List<XYZ> { a, b, b + offset, a + offset } });
            }
            return new Solid(faces);
        }

        public FaceArray Faces { get; } = new FaceArray();

        public EdgeArray Edges { get; } = new EdgeArray();

        /// <summary>By the divergence theorem over the faces' triangles (cubic feet).</summary>
        public double Volume => Faces.Sum(f => f.Triangulate().Triangles().Sum(t => t[0].DotProduct(t[1].CrossProduct(t[2])))) / 6;

        public double SurfaceArea => Faces.Sum(f => f.GetArea());

        internal static IEnumerable<IList<IList<XYZ>>> FaceLoops(IEnumerable<Face> faces) => faces.Cast<PlanarFace>().Select(f => (IList<IList<XYZ>>)f.m_loops.Cast<IList<XYZ>>().ToList());

        internal override IEnumerable<XYZ> GetPoints() => Faces.Cast<PlanarFace>().SelectMany(f => f.m_loops.SelectMany(l => l));

        private Edge JoinEdge(Face face, XYZ start, XYZ end)
        {
            Edge edge = Edges.FirstOrDefault(e => e.m_faces[1] == null && e.AsCurve().GetEndPoint(0).IsAlmostEqualTo(end) && e.AsCurve().GetEndPoint(1).IsAlmostEqualTo(start));
            if (edge != null)
            {
                edge.m_faces[1] = face;
                return edge;
            }
            edge = new Edge(Line.CreateBound(start, end));
            edge.m_faces[0] = face;
            Edges.Insert(edge);
            return edge;
        }
    }

    public class SolidOrShellTessellationControls
    {
        public double LevelOfDetail { get; set; }
    }

    /// <summary>
    /// The triangulation of a solid's faces.
    /// </summary>
    public class TriangulatedSolidOrShell
    {
        internal readonly List<Mesh> m_faces;

        internal TriangulatedSolidOrShell(IEnumerable<Mesh> faces) => m_faces = faces.ToList();
    }

    public static class SolidUtils
    {
        /// <summary>
        /// The connected parts of the solid: faces joined through shared edges.
        /// </summary>
        public static IList<Solid> SplitVolumes(Solid solid)
        {
            List<Face> faces = solid.Faces.ToList();
            int[] part = Enumerable.Range(0, faces.Count).ToArray();
            Func<int, int> find = null;
            find = i => part[i] == i ? i : (part[i] = find(part[i]));
            foreach (Edge edge in solid.Edges)
            {
                if (edge.m_faces[1] != null)
                    part[find(faces.IndexOf(edge.m_faces[0]))] = find(faces.IndexOf(edge.m_faces[1]));
            }
            return Enumerable.Range(0, faces.Count).GroupBy(find).Select(g => new Solid(Solid.FaceLoops(g.Select(i => faces[i])))).ToList();
        }

        public static TriangulatedSolidOrShell TessellateSolidOrShell(Solid solid, SolidOrShellTessellationControls tessellationControls) => new TriangulatedSolidOrShell(solid.Faces.Select(f => f.Triangulate()));
    }

    public enum BooleanOperationsType { Union }

    public static class BooleanOperationsUtils
    {
        /// <summary>
        /// The union of two solids whose bounding boxes do not overlap: the faces of both. Solids
        /// that overlap need a geometry kernel, which the stand-in has not; that throws.
        /// </summary>
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
        {
            BoundingBoxXYZ a = BoundingBox(solid0.GetPoints()), b = BoundingBox(solid1.GetPoints());
            bool apart = a.Max.X <= b.Min.X + 1e-9 || b.Max.X <= a.Min.X + 1e-9 || a.Max.Y <= b.Min.Y + 1e-9
                || b.Max.Y <= a.Min.Y + 1e-9 || a.Max.Z <= b.Min.Z + 1e-9 || b.Max.Z <= a.Min.Z + 1e-9;
            if (!apart)
                throw new InvalidOperationException("Failed to perform the Boolean operation for the two solids.");
            return new Solid(Solid.FaceLoops(solid0.Faces).Concat(Solid.FaceLoops(solid1.Faces)));
        }

        /// <summary>
        /// The part of the solid on the side of the plane that its normal points to: every face
        /// loop clipped by the plane, and the cut closed by a face through the segments the plane
        /// leaves on the faces. Null when nothing of the solid lies on that side. The plane should
        /// not pass through a vertex of the solid.
        /// </summary>
        public static Solid CutWithHalfSpace(Solid solid, Plane plane)
        {
            Func<XYZ, double> dist = p => (p - plane.Origin).DotProduct(plane.Normal);
            List<IList<IList<XYZ>>> faces = new List<IList<IList<XYZ>>>();
            // the segments on the plane, each running as the closing face runs (against its face)
            List<XYZ[]> cuts = new List<XYZ[]>();
            foreach (PlanarFace face in solid.Faces)
            {
                List<IList<XYZ>> loops = new List<IList<XYZ>>();
                foreach (List<XYZ> loop in face.m_loops)
                {
                    List<XYZ> kept = new List<XYZ>();
                    List<KeyValuePair<XYZ, bool>> crossings = new List<KeyValuePair<XYZ, bool>>();
                    for (int i = 0; i < loop.Count; i++)
                    {
                        XYZ a = loop[i], b = loop[(i + 1) % loop.Count];
                        double da = dist(a), db = dist(b);
                        if (da >= 0)
                            kept.Add(a);
                        if ((da >= 0) != (db >= 0))
                        {
                            XYZ p = a + (b - a) * (da / (da - db));
                            kept.Add(p);
                            crossings.Add(new KeyValuePair<XYZ, bool>(p, da >= 0));
                        }
                    }
                    // the face runs from each exit along the plane to the next entry
                    for (int k = 0; k < crossings.Count; k++)
                    {
                        if (crossings[k].Value)
                            cuts.Add(new[] { crossings[(k + 1) % crossings.Count].Key, crossings[k].Key });
                    }
                    if (kept.Count >= 3)
                        loops.Add(kept);
                    else if (loops.Count == 0)
                        break;
                }
                if (loops.Count > 0)
                    faces.Add(loops);
            }
            while (cuts.Count > 0)
            {
                List<XYZ> loop = new List<XYZ> { cuts[0][0] };
                XYZ end = cuts[0][1];
                cuts.RemoveAt(0);
                int next;
                while (!end.IsAlmostEqualTo(loop[0]) && (next = cuts.FindIndex(c => c[0].IsAlmostEqualTo(end))) >= 0)
                {
                    loop.Add(end);
                    end = cuts[next][1];
                    cuts.RemoveAt(next);
                }
                if (loop.Count >= 3)
                    faces.Add(new IList<XYZ>[] { loop });
            }
            return faces.Count == 0 ? null : new Solid(faces);
        }

        internal static BoundingBoxXYZ BoundingBox(IEnumerable<XYZ> points)
        {
            List<XYZ> list = points.ToList();
            if (list.Count == 0)
                return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
                Max = new XYZ(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)),
            };
        }
    }

    public class Plane
    {
        private Plane(XYZ normal, XYZ origin)
        {
            Normal = normal.Normalize();
            Origin = origin;
        }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane(normal, origin);

        public XYZ Normal { get; }

        public XYZ Origin { get; }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> m_objects;

        /// <summary>Stand-in's own.</summary>
        public GeometryElement(IEnumerable<GeometryObject> objects) => m_objects = new List<GeometryObject>(objects);

        public IEnumerator<GeometryObject> GetEnumerator() => m_objects.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        internal BoundingBoxXYZ GetBoundingBox() => BooleanOperationsUtils.BoundingBox(GetPoints());

        internal override IEnumerable<XYZ> GetPoints() => m_objects.SelectMany(o => o.GetPoints());
    }

    /// <summary>
    /// A symbol's geometry placed by a transform.
    /// </summary>
    public class GeometryInstance : GeometryObject
    {
        /// <summary>Stand-in's own: the symbol's geometry is what the symbol element holds.</summary>
        public GeometryInstance(Element symbol, Transform transform)
        {
            Symbol = symbol;
            Transform = transform;
        }

        public Element Symbol { get; }

        public Transform Transform { get; }

        public GeometryElement GetSymbolGeometry() => Symbol.get_Geometry(null);

        internal override IEnumerable<XYZ> GetPoints()
        {
            GeometryElement geometry = GetSymbolGeometry();
            return geometry == null ? Enumerable.Empty<XYZ>() : geometry.GetPoints().Select(Transform.OfPoint);
        }
    }
}
