/*
 * Covers the add-in's startup and how the rules are loaded into App's static rule set. It also
 * checks that the handler registry covers every element kind, and how a matching rule parses
 * conditions on family and type names and on layers. The class shares the "App" collection with
 * ExportTests, so the two classes never run side by side on the same static state.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CALMELIOExporterForRevit;
using GeoPool;
using Xunit;

[Collection("App")]
public class AddInTests
{
    [Fact]
    public void StartupSetsTheRuleFolderBeforeTheRibbon()
    {
        // s_path is cleared first so the assertion can only pass if OnStartup set it. It must
        // become the add-in assembly's folder with a trailing backslash.
        CALMELIOExporterUtil.BRITETIXStorage.s_path = null;
        // as the host does: the ribbon's WPF icons cannot load under Mono
        try { new App().OnStartup(new Autodesk.Revit.UI.UIControlledApplication()); } catch (Exception) { }
        Assert.Equal(System.IO.Path.GetDirectoryName(typeof(App).Assembly.Location) + "\\", CALMELIOExporterUtil.BRITETIXStorage.s_path);
    }

    [Fact]
    public void InitLoadsTheShippedEnglishRules()
    {
        // The shipped English config lies in the test output folder. With s_bIsChinese false,
        // reInitBRITETIX rebuilds App.Rules from that config.
        CALMELIOExporterUtil.BRITETIXStorage.s_path = AppDomain.CurrentDomain.BaseDirectory;
        App.s_bIsChinese = false;
        App.reInitBRITETIX();

        CALMELIOElementTypeMatchingRule wall = App.Rules.GetElementRule(ElementTypeEnum.墙);
        Assert.Equal("系统族:Basic Wall", wall.m_family);
        Assert.IsType<墙ElementHandler>(wall.Element_Handler);
        Assert.Contains(wall.ElementTypeProps, p => p.isGCL && p.expression == "体积" && p.unit == "m3");
        Assert.True(App.Rules.GetElementRule(ElementTypeEnum.WaterPipe).m_isMep);
        // The shipped rules hold no rule for ElementTypeEnum.墙面, so GetElementRule returns null
        // instead of any default rule.
        Assert.Null(App.Rules.GetElementRule(ElementTypeEnum.墙面));
    }

    [Fact]
    public void EveryElementKindHasItsHandlerRegistered()
    {
        foreach (ElementTypeEnum kind in Enum.GetValues(typeof(ElementTypeEnum)))
        {
            // These two kinds are skipped. Every other kind must resolve to a handler whose
            // ElementType is that same kind, and the registry's default handler is the
            // unknown-type handler.
            if (kind == ElementTypeEnum.ELE_UNKNOWN || kind == ElementTypeEnum.CALMELIO3_Model_Category)
                continue;
            ElementHandler handler = HandlerRegistry.Instance.GetCALMELIOHandler(kind);
            Assert.True(handler != null, kind.ToString());
            Assert.Equal(kind, handler.ElementType);
        }
        Assert.IsType<UnKnowElementTypeHandler>(HandlerRegistry.DefaultCALMELIOHandler);
    }

    [Fact]
    public void ConditionOverFamilyAndTypeNamesMatchesWhateverTheirCase()
    {
        // Names are compared regardless of case: "basic wall" matches 'Basic Wall', and 'EXTERIOR'
        // rules out "Exterior". A broken condition such as "family = " gives false instead of
        // throwing.
        CALMELIOElementTypeMatchingRule rule = new CALMELIOElementTypeMatchingRule { Condition = "(family = 'Basic Wall') and (type <> 'EXTERIOR')" };
        bool isEqual = false;
        Assert.True(rule.IsMatch(null, "basic wall", "Interior", ref isEqual));
        Assert.False(rule.IsMatch(null, "Basic Wall", "Exterior", ref isEqual));
        Assert.False(new CALMELIOElementTypeMatchingRule { Condition = "family = " }.IsMatch(null, "Basic Wall", "Exterior", ref isEqual));
    }

    [Theory]
    [InlineData("layer under structure", new[] { 2, 3 })]
    [InlineData("layer above structure", new[] { 0 })]
    [InlineData("layer finish1 insulation", new[] { 0, 2 })]
    public void LayerConditionPicksTheCompoundStructureLayers(string condition, int[] expected)
    {
        Document doc = new Document("model", "");
        WallType type = doc.AddElement(new WallType());
        type.SetCompoundStructure(new CompoundStructure(new[]
        {
            new CompoundStructureLayer(0.05, MaterialFunctionAssignment.Finish1, null),
            new CompoundStructureLayer(0.6, MaterialFunctionAssignment.Structure, null),
            new CompoundStructureLayer(0.1, MaterialFunctionAssignment.Insulation, null),
            new CompoundStructureLayer(0.02, MaterialFunctionAssignment.Finish2, null),
        }));
        Wall wall = doc.AddElement(new Wall());
        wall.ChangeTypeId(type.Id);
        CALMELIOElementTypeMatchingRule rule = new CALMELIOElementTypeMatchingRule { Condition = condition };

        bool isEqual = false;
        Assert.True(rule.IsMatch(wall, "Basic Wall", "Exterior", ref isEqual));
        cliext.LayerList layers = rule.GetLayersToSplit(wall);
        List<int> picked = new List<int>();
        // The LayerList is walked from the head's left node through next_node until the walk
        // returns to the head. This yields the indexes in the order the expected arrays list them.
        for (cliext.impl.IntTreeNode node = layers._Myhead._Left; node != layers._Myhead; node = node.next_node())
            picked.Add(node._Value);
        Assert.Equal(expected, picked);
    }

    [Fact]
    public void ALayerConditionOnATypeWithoutLayersPicksTheNumberedLayer()
    {
        // a curtain wall's type has no compound structure
        Document doc = new Document("model", "");
        Wall wall = doc.AddElement(new Wall());
        wall.ChangeTypeId(doc.AddElement(new WallType()).Id);
        CALMELIOElementTypeMatchingRule rule = new CALMELIOElementTypeMatchingRule { Condition = "layer 1" };
        bool isEqual = false;
        Assert.True(rule.IsMatch(wall, "Curtain Wall", "Exterior", ref isEqual));
        // When the type has no compound structure, the number after "layer" is kept as the index
        // itself, so the first node holds 1.
        Assert.Equal(1, rule.GetLayersToSplit(wall)._Myhead._Left._Value);
    }
}
