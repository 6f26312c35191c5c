/*
 * Writes a model through the CALMELIOWriter singleton: a building, a floor, three edos with a
 * parent link, an extension, attributes, direct and instanced geometry, and an axis. It then
 * checks the XML read back, and that reopening the same path starts an empty document. A second
 * test checks which inputs GeoBuilder.CreateGeometry turns into geometry under each mask.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using GeoPool;
using Xunit;

public class GeoPoolTests
{
    /// <summary>
    /// This is a unit square in the XY plane, so extruding it by height h gives a 1 × 1 × h box.
    /// </summary>
    private static readonly List<XYZ> Square = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(1, 1, 0), new XYZ(0, 1, 0) };

    /// <summary>
    /// Places the symbol's geometry moved by x along X. With x = 5 the written matrix is "1 0 0 5 0
    /// 1 0 0 …", with the offset in the first row's fourth entry.
    /// </summary>
    private static GeometryInstance Instance(Element symbol, double x)
    {
        Transform t = Transform.Identity;
        t.Origin = new XYZ(x, 0, 0);
        return new GeometryInstance(symbol, t);
    }

    [Fact]
    public void ExportWritesModelAndReopenStartsClean()
    {
        string path = Path.Combine(Path.GetTempPath(), "geopool_test.E5D");
        // The file is pre-filled with non-XML text, so the later XElement.Load only succeeds if
        // saving replaced it.
        File.WriteAllText(path, "old");
        Document doc = new Document("t", path);
        Element symbol = doc.AddElement(new Element());
        symbol.SetGeometry(new GeometryElement(new GeometryObject[] { Solid.CreateExtrusion(Square, new XYZ(0, 0, 1)) }));
        Geo instance = GeoBuilder.CreateGeometry(Instance(symbol, 5), null, GeoBuilder.GEO_ALL);

        CALMELIOWriter w = CALMELIOWriter.Instance;
        w.OpenCALMELIOFile(path);
        ulong floor = w.AddFloor("F1", 0, 0.1, 3.5, true, w.AddBuilding("B1"));
        ulong parent = w.CreateEDO("幕墙", ElementTypeEnum.幕墙, floor, 0);
        ulong child = w.CreateEDO("嵌板", ElementTypeEnum.嵌板, floor, 0);
        // Links the child to the parent, and the child's edo is then written with a parent
        // attribute holding the parent's id.
        w.SetEdoRela(parent, child);
        w.SetElementExtension(parent, "guid", "g-1");
        w.SetEdoAttribute(child, new List<stElementTypeProp>
        {
            new stElementTypeProp { name = "V", displayName = "体积", valueType = 11, unit = "m3", value = "1.5", isGCL = true, displayIndex = 1 },
            new stElementTypeProp { name = "H", displayName = "砼标号", valueType = 12, value = "C30", isExport = false },
        });
        ulong geoid;
        w.AddGeometry(child, GeoBuilder.CreateGeometry(Solid.CreateExtrusion(Square, new XYZ(0, 0, 2)), null, GeoBuilder.GEO_ALL), out geoid);
        w.AddGeometry(child, instance, out geoid);
        w.AddGeometry(parent, GeoBuilder.CreateGeometry(Instance(symbol, 9), null, GeoBuilder.GEO_ALL), out geoid);
        Grid grid = new Grid { Name = "A", Curve = Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 0)) };
        ulong axisEdo = w.CreateEDO("轴网", ElementTypeEnum.CALMELIO3_Model_Category, floor, 0);
        w.AddAuxAxisEdo(axisEdo, grid.Name, GeoBuilder.CreateAuxAxis(grid));
        Assert.True(w.SaveCALMELIOFile());

        XElement root = XElement.Load(path);
        XElement f = root.Element("building").Element("floor");
        Assert.Equal(new[] { "B1", "F1", "3.5", "true" }, new[] { (string)root.Element("building").Attribute("name"), (string)f.Attribute("name"), (string)f.Attribute("height"), (string)f.Attribute("isFirst") });
        List<XElement> edos = root.Elements("edo").ToList();
        Assert.Equal(3, edos.Count);
        Assert.Equal(((int)ElementTypeEnum.嵌板).ToString(), (string)edos[1].Attribute("type"));
        Assert.Equal(parent.ToString(), (string)edos[1].Attribute("parent"));
        Assert.Equal((string)f.Attribute("id"), (string)edos[1].Attribute("floor"));
        Assert.Equal("g-1", (string)edos[0].Element("ext").Attribute("value"));
        XElement attr = edos[1].Elements("attr").Single();
        // Values are written in this order: name, display name, 工程量 for the isGCL property, value
        // type, value, unit, and the flag and display index.
        Assert.Equal(new[] { "V", "体积", "工程量", "11", "1.5", "m3", "true", "1" }, attr.Attributes().Select(a => a.Value).ToArray());
        // The box has 6 faces of 2 triangles each, which gives 12 × 3 = 36 index entries.
        Assert.Equal(36, ((string)edos[1].Element("mesh").Attribute("triangles")).Split(' ').Length);
        // The symbol geometry is instanced twice, by the child and by the parent, yet only one
        // symbol element is written, and the parent's instance refers to it.
        XElement sym = root.Elements("symbol").Single();
        Assert.Equal(36, ((string)sym.Element("mesh").Attribute("triangles")).Split(' ').Length);
        Assert.Equal((string)sym.Attribute("id"), (string)edos[0].Element("instance").Attribute("symbol"));
        Assert.Equal("1 0 0 5 0 1 0 0 0 0 1 0 0 0 0 1", (string)edos[1].Element("instance").Attribute("matrix"));
        XElement axis = edos[2].Element("axis");
        Assert.Equal(new[] { "A", "line", "0 0 0", "10 0 0" }, new[] { (string)axis.Attribute("name"), (string)axis.Attribute("kind"), (string)axis.Attribute("start"), (string)axis.Attribute("end") });

        // Reopening starts fresh: only the new door's edo and its symbol are written, and neither
        // a building nor the earlier edos remain.
        w.OpenCALMELIOFile(path);
        w.AddGeometry(w.CreateEDO("门", ElementTypeEnum.门, 0, 0), instance, out geoid);
        Assert.True(w.SaveCALMELIOFile());
        root = XElement.Load(path);
        Assert.Equal(new[] { "edo", "symbol" }, root.Elements().Select(e => e.Name.LocalName).ToArray());
    }

    [Fact]
    public void CreateGeometryHonoursMask()
    {
        Solid box = Solid.CreateExtrusion(Square, new XYZ(0, 0, 1));
        // A zero-height extrusion yields null, and GEOMASK_MESH rejects a solid. GEOMASK_SOLID
        // gives the box's 12 triangles, and the mesh from triangulating one face is accepted under
        // GEOMASK_MESH.
        Assert.Null(GeoBuilder.CreateGeometry(Solid.CreateExtrusion(Square, XYZ.Zero), null, GeoBuilder.GEO_ALL));
        Assert.Null(GeoBuilder.CreateGeometry(box, null, GeoBuilder.GEOMASK_MESH));
        Assert.Equal(12, GeoBuilder.CreateGeometry(box, null, GeoBuilder.GEOMASK_SOLID).AsGeoObject().Triangles().Length / 3);
        Assert.NotNull(GeoBuilder.CreateGeometry(box.Faces.Cast<Face>().First().Triangulate(), null, GeoBuilder.GEOMASK_MESH));

        Document doc = new Document("t", "t.rvt");
        Element element = doc.AddElement(new Element());
        element.SetGeometry(new GeometryElement(new GeometryObject[] { box }));
        // Under GEOMASK_SOLID, an instance of the element's geometry gives null when that same
        // element is passed as the second argument.
        Assert.Null(GeoBuilder.CreateGeometry(Instance(element, 0), element, GeoBuilder.GEOMASK_SOLID));
    }
}
