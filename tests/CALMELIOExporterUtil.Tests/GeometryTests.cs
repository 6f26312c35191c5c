/*
 * Checks two utilities on an in-memory Revit document: ElementCollectorUtil.Collect, which pairs
 * elements with levels, and GeometryUtils.TrySplitCompondStucture, which cuts walls at their
 * compound-structure layer boundaries. NewWall builds every test wall the same way: a two-layer
 * wall type, a workset parameter and a box-shaped extrusion around the location curve. Lengths go
 * into the model in feet, and the split results are asserted in millimetres.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;

namespace CALMELIOExporterUtil.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Millimetres per foot, used to convert the test's millimetre layer sizes into the feet
        /// the model uses.
        /// </summary>
        const double FT2MM = 304.8;

        // a wall of two layers (100 mm outside, 200 mm inside) on the given location curve
        static Wall NewWall(Document doc, Curve curve, XYZ orientation)
        {
            WallType type = doc.AddElement(new WallType());
            type.SetCompoundStructure(new CompoundStructure(new[] {
                new CompoundStructureLayer(100 / FT2MM, MaterialFunctionAssignment.Finish1, ElementId.InvalidElementId),
                new CompoundStructureLayer(200 / FT2MM, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) }));
            Wall wall = doc.AddElement(new Wall { Orientation = orientation, Location = new LocationCurve(curve) });
            wall.ChangeTypeId(type.Id);
            // every Revit element carries its workset id
            wall.AddParameter(new Parameter(new InternalDefinition("Workset", BuiltInParameterGroup.INVALID, BuiltInParameter.ELEM_PARTITION_PARAM), 0));
            // Half of the 300 mm total thickness, in feet. For the line from (0,0) to (10,0) the
            // box spans X from -150 mm to 10 ft + 150 mm and Y from -150 mm to +150 mm, and it is
            // 10 ft high.
            double w = 150 / FT2MM;
            XYZ a = curve.GetEndPoint(0), b = curve.GetEndPoint(1);
            wall.SetGeometry(new GeometryElement(new[] { Solid.CreateExtrusion(new[] {
                new XYZ(a.X - w, a.Y - w, 0), new XYZ(b.X + w, a.Y - w, 0), new XYZ(b.X + w, b.Y + w, 0), new XYZ(a.X - w, b.Y + w, 0) }, new XYZ(0, 0, 10)) }));
            return wall;
        }

        [Fact]
        public void CollectFindsTheWallOnItsLevel()
        {
            Document doc = new Document("model", "");
            Level level = doc.AddElement(new Level { Name = "L1", ProjectElevation = 0 });
            Wall wall = NewWall(doc, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 0)), new XYZ(0, 1, 0));
            // With the third argument false, each result pairs an element with a level. The level
            // elements themselves are left out of the results.
            var items = ElementCollectorUtil.Collect(doc, new[] { level }, false);
            Assert.Contains(items, item => item.Element == wall && item.Level == level);
            Assert.DoesNotContain(items, item => item.Element is Level);
        }

        [Fact]
        public void EveryElementOfAnOpenWorksetIsCollected()
        {
            Document doc = new Document("model", "");
            Level level = doc.AddElement(new Level { Name = "L1", ProjectElevation = 0 });
            // Workset 0 is open but hidden by default. Both walls carry workset id 0, and both
            // must still be collected.
            doc.GetWorksetTable().Add(new Workset(0) { IsOpen = true, IsVisibleByDefault = false });
            Wall first = NewWall(doc, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 0)), new XYZ(0, 1, 0));
            Wall second = NewWall(doc, Line.CreateBound(new XYZ(0, 5, 0), new XYZ(10, 5, 0)), new XYZ(0, 1, 0));
            var items = ElementCollectorUtil.Collect(doc, new[] { level }, false);
            Assert.Contains(items, item => item.Element == first);
            Assert.Contains(items, item => item.Element == second);
        }

        [Fact]
        public void TheLevelsChosenInTheWizardPutAGridOnTheLevelBelowIt()
        {
            Document doc = new Document("model", "");
            Level l1 = doc.AddElement(new Level { Name = "L1", ProjectElevation = 0 });
            doc.AddElement(new Level { Name = "L2", ProjectElevation = 10 });
            // The grid lies at z = 1 ft, between L1 (0) and L2 (10), so Collect (with its third
            // argument true) assigns it to L1, the level below it.
            Grid grid = doc.AddElement(new Grid { Name = "A", Curve = Line.CreateBound(new XYZ(0, 0, 1), new XYZ(5, 0, 1)) });
            grid.AddParameter(new Parameter(new InternalDefinition("Workset", BuiltInParameterGroup.INVALID, BuiltInParameter.ELEM_PARTITION_PARAM), 0));
            using (SelectFloorForm form = new SelectFloorForm())
            {
                form.Init(doc);
                // Checking every child of the tree's first root node selects all the levels, and
                // GetSelectedLevels returns them for Collect.
                foreach (System.Windows.Forms.TreeNode node in form.Controls.OfType<System.Windows.Forms.TreeView>().Single().Nodes[0].Nodes)
                    node.Checked = true;
                var items = ElementCollectorUtil.Collect(doc, form.GetSelectedLevels().ToArray(), true);
                Assert.Same(l1, items.Single(item => item.Element == grid).Level);
            }
        }

        [Fact]
        public void TwoLayerWallGivesOneSplitterBetweenTheLayers()
        {
            Document doc = new Document("model", "");
            Wall wall = NewWall(doc, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 0)), new XYZ(0, 1, 0));
            // Thickness comes out as 100 + 200 = 300 mm, and height as 10 ft = 3048 mm.
            var splitters = GeometryUtils.TrySplitCompondStucture(wall, out GeometryUtils.SplitType st, out Curve curve, out double thickness, out double height);
            Assert.Equal(GeometryUtils.SplitType.ST_Wall, st);
            Assert.Equal(300, thickness, 6);
            Assert.Equal(10 * FT2MM, height, 6);
            GeometryUtils.GeometrySplitter splitter = Assert.Single(splitters);
            // The orientation (0,1,0) puts the outer face at y = +150 mm. Cutting off the 100 mm
            // finish layer puts the splitter at 150 − 100 = 50 mm, with a normal pointing toward
            // −Y and a thickness of 100 mm.
            Assert.Equal(50, splitter.Pnt.Y, 6);
            Assert.Equal(-1, splitter.Normal.Y, 6);
            Assert.Equal(100, splitter.Thickness, 6);
        }

        [Fact]
        public void AWallTypeWithoutLayersGivesNoSplitter()
        {
            // a curtain wall's type has no compound structure
            Document doc = new Document("model", "");
            Wall wall = NewWall(doc, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 0)), new XYZ(0, 1, 0));
            ((WallType)doc.GetElement(wall.GetTypeId())).SetCompoundStructure(null);
            Assert.Null(GeometryUtils.TrySplitCompondStucture(wall, out GeometryUtils.SplitType st, out Curve curve, out double thickness, out double height));
            Assert.Equal(GeometryUtils.SplitType.ST_None, st);
            Assert.Empty(GeometryUtils.GeStructrualLayers(wall));
            // Asking for layer index 0 of a wall without layers gives a thickness of 0 rather than
            // failing.
            Assert.Equal(0, GeometryUtils.GetLayerThickness(wall, new[] { 0 }, false));
        }

        [Fact]
        public void CurvedWallSplitsAtTheLayerRadius()
        {
            Document doc = new Document("model", "");
            // This is a quarter arc of radius 10 ft about the origin, starting at (10,0,0). The
            // orientation (1,0,0) points away from the centre there, so the 3048 + 150 − 100 =
            // 3098 mm split lands on X.
            Arc arc = Arc.Create(XYZ.Zero, 10, 0, System.Math.PI / 2, new XYZ(1, 0, 0), new XYZ(0, 1, 0));
            Wall wall = NewWall(doc, arc, new XYZ(1, 0, 0));
            var splitters = GeometryUtils.TrySplitCompondStucture(wall, out GeometryUtils.SplitType st, out Curve curve, out double thickness, out double height);
            // the outer face lies 150 mm beyond the location line (radius 10 ft); the split is 100 mm inside it
            Assert.Equal(10 * FT2MM + 50, Assert.Single(splitters).Pnt.X, 6);
        }
    }
}
