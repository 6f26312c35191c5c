// RevitHost's model file, read into a stand-in Document. The format is plain text (see sample.model):
// a section "[Class id]" per element, then "key = value" lines; lengths in millimetres (the document
// holds feet, as Revit does). Classes: Level, Material, WallType, FloorType, GridType, PipeType,
// FamilySymbol, Wall, Floor, Grid, Pipe, FamilyInstance.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace RevitHost
{
    internal static class ModelReader
    {
        /// <summary>
        /// This is the number of millimetres in a foot. Dividing by it turns millimetres into feet:
        /// 3000 mm becomes about 9.843 ft.
        /// </summary>
        private const double MM = 304.8;

        /// <summary>
        /// These classes are built with no arguments. FamilySymbol and FamilyInstance are handled
        /// separately in Build, and any other class name throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, Func<Element>> s_classes = new Dictionary<string, Func<Element>>
        {
            { "Level", () => new Level() }, { "Material", () => new Material() },
            { "WallType", () => new WallType() }, { "FloorType", () => new FloorType() },
            { "GridType", () => new GridType() }, { "PipeType", () => new PipeType() },
            { "Wall", () => new Wall() }, { "Floor", () => new Floor() }, { "Grid", () => new Grid() }, { "Pipe", () => new Pipe() },
        };

        public static Document Read(string path)
        {
            Document document = new Document(Path.GetFileNameWithoutExtension(path), Path.GetFullPath(path));
            document.ActiveView = document.AddElement(new View { Name = "{3D}" });
            Dictionary<string, Element> elements = new Dictionary<string, Element>();
            Dictionary<string, Category> categories = new Dictionary<string, Category>();
            string[] header = null;
            List<KeyValuePair<string, string>> keys = new List<KeyValuePair<string, string>>();
            // The appended "[]" acts as a final header, so the last real section is passed to
            // Build. The empty header it leaves behind is never built.
            foreach (string raw in File.ReadAllLines(path).Concat(new[] { "[]" }))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("["))
                {
                    // Nothing is built before the first header. "[Wall w1]" splits into "Wall" and
                    // "w1". A header with no id has no second part, so header[1] throws. A
                    // repeated id replaces the earlier dictionary entry, but both elements stay in
                    // the document.
                    if (header != null)
                        elements[header[1]] = Build(document, header[0], header[1], keys, elements, categories);
                    header = line.Trim('[', ']').Split(new[] { ' ' }, 2);
                    keys.Clear();
                    continue;
                }
                // A non-blank line without '=' gives -1 here, and Substring then throws
                // ArgumentOutOfRangeException.
                int eq = line.IndexOf('=');
                keys.Add(new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim()));
            }
            return document;
        }

        private static Element Build(Document document, string className, string id, List<KeyValuePair<string, string>> keys,
            Dictionary<string, Element> elements, Dictionary<string, Category> categories)
        {
            // Gives the last value written for a key, or null when the key is absent, so a
            // repeated key overrides earlier ones. Only "layer" and "param" keys are read as
            // lists.
            Func<string, string> get = key => keys.LastOrDefault(k => k.Key == key).Value;
            Element type = get("type") == null ? null : elements[get("type")];
            // The host must be defined earlier and must be a Wall, otherwise the cast throws
            // InvalidCastException.
            Wall host = get("host") == null ? null : (Wall)elements[get("host")];
            Element element;
            if (className == "FamilySymbol")
            {
                // A type of a loadable family; the family is made with its first type.
                Family family = elements.Values.OfType<FamilySymbol>().Select(s => s.Family).FirstOrDefault(f => f.Name == get("family"))
                    ?? document.AddElement(new Family { Name = get("family") });
                element = new FamilySymbol(family);
            }
            else if (className == "FamilyInstance")
            {
                // Placed as Revit places it; an instance hosted by a wall stands in the wall's frame:
                // "at" is the distance along its location line, the offset across it and the height.
                XYZ at = Point(get("at"));
                // The frame starts as identity, so an unhosted instance keeps the world axes.
                // BasisZ stays (0,0,1) even for a hosted one.
                Transform frame = Transform.Identity;
                if (host != null)
                {
                    Curve curve = ((LocationCurve)host.Location).Curve;
                    frame.Origin = curve.GetEndPoint(0);
                    frame.BasisX = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
                    frame.BasisY = host.Orientation;
                    // Example: for a wall from (0,0,0) to (0,4000,0) mm, BasisX is (0,1,0) and the
                    // orientation is (-1,0,0). "at = 1000,200,900" then maps to (-200,1000,900)
                    // mm.
                    at = frame.OfPoint(at);
                }
                element = document.Create.NewFamilyInstance(at, (FamilySymbol)type, StructuralType.NonStructural);
                // The first geometry object of the new instance is taken to be a GeometryInstance.
                // Its axes get the frame's axes so that the instance turns with the wall.
                Transform placed = ((GeometryInstance)element.get_Geometry(null).First()).Transform;
                placed.BasisX = frame.BasisX;
                placed.BasisY = frame.BasisY;
            }
            else
            {
                element = s_classes[className]();
            }
            // Hosts and family instances that have a type are named after the type. Every other
            // element is named by its section id.
            element.Name = type != null && (element is HostObject || element is FamilyInstance) ? type.Name : id;
            element.ChangeTypeId(type?.Id ?? ElementId.InvalidElementId);
            document.AddElement(element);

            if (get("category") != null)
            {
                Category category;
                // Categories are shared by name, so every element with the same "category" value
                // gets the same Category object, with BuiltInCategory.INVALID.
                if (!categories.TryGetValue(get("category"), out category))
                    categories[get("category")] = category = new Category(get("category"), BuiltInCategory.INVALID);
                element.Category = category;
            }
            if (get("level") != null || host != null)
                element.LevelId = get("level") != null ? elements[get("level")].Id : host.LevelId;
            if (element is Level)
                ((Level)element).ProjectElevation = double.Parse(get("elevation"), CultureInfo.InvariantCulture) / MM;
            // The built-in parameters Revit gives every element and type.
            if (element is ElementType)
                element.AddParameter(new Parameter(new InternalDefinition("族名称", BuiltInParameterGroup.INVALID, BuiltInParameter.ALL_MODEL_FAMILY_NAME), get("family")));
            else if (!(element is Level || element is Material))
                element.AddParameter(new Parameter(new InternalDefinition("工作集", BuiltInParameterGroup.INVALID, BuiltInParameter.ELEM_PARTITION_PARAM), int.Parse(get("workset") ?? "0")));

            // A compound structure, outside first: "layer = <function> <width> <material>".
            List<CompoundStructureLayer> layers = keys.Where(k => k.Key == "layer").Select(k => k.Value.Split(new[] { ' ' }, 3))
                .Select(l => new CompoundStructureLayer(Length(l[1]), (MaterialFunctionAssignment)Enum.Parse(typeof(MaterialFunctionAssignment), l[0]), elements[l[2]].Id)).ToList();
            if (layers.Count > 0)
                ((HostObjAttributes)element).SetCompoundStructure(new CompoundStructure(layers));

            // Geometry: a box "min max", a location line "start end" (walls, pipes, grids).
            // A family instance has the box of its type, and like walls and floors Revit's computed volume.
            List<GeometryObject> geometry = new List<GeometryObject>();
            // A family instance starts with its type's first solid. A "box" key on the instance
            // replaces it.
            Solid solid = element is FamilyInstance ? type.get_Geometry(null)?.OfType<Solid>().FirstOrDefault() : null;
            if (get("box") != null)
            {
                XYZ[] box = get("box").Split(' ').Select(Point).ToArray();
                // "box = 0,0,0 1000,500,3000" gives a rectangle at the bottom Z with corners
                // (0,0), (1000,0), (1000,500) and (0,500) mm, extruded 3000 mm upward.
                List<XYZ> profile = new List<XYZ> { box[0], new XYZ(box[1].X, box[0].Y, box[0].Z), new XYZ(box[1].X, box[1].Y, box[0].Z), new XYZ(box[0].X, box[1].Y, box[0].Z) };
                solid = Solid.CreateExtrusion(profile, new XYZ(0, 0, box[1].Z - box[0].Z));
                geometry.Add(solid);
            }
            if (solid != null && (element is Wall || element is Floor || element is FamilyInstance))
                element.AddParameter(new Parameter(new InternalDefinition("体积", BuiltInParameterGroup.INVALID, BuiltInParameter.HOST_VOLUME_COMPUTED) { ParameterType = ParameterType.Volume }, solid.Volume, (solid.Volume * MM * MM * MM / 1e9).ToString("0.000", CultureInfo.InvariantCulture) + " m³"));
            if (get("line") != null)
            {
                XYZ[] ends = get("line").Split(' ').Select(Point).ToArray();
                Line line = Line.CreateBound(ends[0], ends[1]);
                // A grid keeps its line as its Curve, while other elements get a LocationCurve.
                // Pipes also carry the line as geometry.
                if (element is Grid)
                    ((Grid)element).Curve = line;
                else
                    element.Location = new LocationCurve(line);
                if (element is Pipe)
                    geometry.Add(line);
                Wall wall = element as Wall;
                if (wall != null)
                {
                    // Z cross the wall direction points to the left of that direction: a wall
                    // running along +X faces +Y.
                    wall.Orientation = new XYZ(0, 0, 1).CrossProduct((ends[1] - ends[0]).Normalize());
                    // The wall's width is the sum of its type's layer widths. A wall with a line
                    // but no type fails here.
                    wall.Width = ((HostObjAttributes)type).GetCompoundStructure().GetLayers().Sum(l => l.Width);
                }
            }
            if (geometry.Count > 0)
                element.SetGeometry(new GeometryElement(geometry));
            if (get("diameter") != null)
            {
                // "diameter = 100 114" gives inner and outer diameters of about 0.328 and 0.374
                // ft, and keeps "100" and "114" as the shown text.
                string[] diameters = get("diameter").Split(' ');
                element.AddParameter(new Parameter(new InternalDefinition("内径", BuiltInParameterGroup.PG_GEOMETRY, BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM) { ParameterType = ParameterType.Length }, Length(diameters[0]), diameters[0]));
                element.AddParameter(new Parameter(new InternalDefinition("外径", BuiltInParameterGroup.PG_GEOMETRY, BuiltInParameter.RBS_PIPE_OUTER_DIAMETER) { ParameterType = ParameterType.Length }, Length(diameters[1]), diameters[1]));
            }

            // "param[.geometry|.materials|.construction] <name> = <value>": a value "@id" is the id of
            // that element, "<n>mm" a length, a whole number an integer, any other number a double.
            foreach (KeyValuePair<string, string> key in keys.Where(k => k.Key.StartsWith("param")))
            {
                // "param.geometry 长度" splits into "param.geometry" and "长度". Substring(6) gives
                // "geometry", which is parsed as PG_GEOMETRY. A key with no name after the group
                // has no names[1] and throws.
                string[] names = key.Key.Split(new[] { ' ' }, 2);
                BuiltInParameterGroup group = names[0] == "param" ? BuiltInParameterGroup.INVALID
                    : (BuiltInParameterGroup)Enum.Parse(typeof(BuiltInParameterGroup), "PG_" + names[0].Substring(6).ToUpperInvariant());
                string text = key.Value;
                object value = text;
                string shown = null;
                int integer;
                double number;
                // The checks run in a fixed order: an "@" reference, then a "mm" length, then an
                // integer, then a double, and otherwise the text stays a string. So "2400mm"
                // becomes about 7.874 ft shown as "2400", "3" becomes int 3, and "0.5" becomes a
                // double.
                if (text.StartsWith("@"))
                    value = elements[text.Substring(1)].Id;
                else if (text.EndsWith("mm"))
                {
                    shown = text.Substring(0, text.Length - 2);
                    value = Length(shown);
                }
                else if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
                    value = integer;
                else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    value = number;
                element.AddParameter(new Parameter(new InternalDefinition(names[1], group) { ParameterType = shown != null ? ParameterType.Length : ParameterType.Invalid }, value, shown, document));
            }
            return element;
        }

        /// <summary>
        /// Parsing uses the invariant culture, so '.' is the decimal mark: "1000" becomes about
        /// 3.281 ft.
        /// </summary>
        private static double Length(string millimetres) => double.Parse(millimetres, CultureInfo.InvariantCulture) / MM;

        private static XYZ Point(string text)
        {
            // A point is written as "x,y,z" in millimetres. Fewer than three parts throws
            // IndexOutOfRangeException.
            double[] c = text.Split(',').Select(Length).ToArray();
            return new XYZ(c[0], c[1], c[2]);
        }
    }
}
