/*
 * ElementCalculator keeps its variables statically. Each test therefore calls SetExpressionData
 * before Evaluator, and the optional type table can be null. Tests cover a boolean condition over
 * names with LIKE, numeric expressions scaled by Evaluator's last argument, and an unknown
 * variable, which throws.
 */
using System.Collections.Generic;
using Xunit;

namespace CALMELIOExporterUtil.Tests
{
    public class ElementCalculatorTests
    {
        [Fact]
        public void ConditionOverFamilyAndTypeNames()
        {
            ElementCalculator.SetExpressionData(new Dictionary<string, object> { { "family", "m_door" }, { "type", "900x2100" } },
                new Dictionary<string, byte> { { "family", 12 }, { "type", 12 } });
            Assert.Equal("True", ElementCalculator.Evaluator("(family = 'm_door') and (type Like '900%')", 0UL, 0).ToString());
            Assert.Equal("False", ElementCalculator.Evaluator("family = 'wall'", 0UL, 0).ToString());
        }

        [Fact]
        public void PropertyExpressionConvertsMillimetresByUnitType()
        {
            // no type table: the types follow the values
            ElementCalculator.SetExpressionData(new Dictionary<string, object> { { "width", 2000.0 }, { "height", 3000.0 } }, null);
            // The values are taken as millimetres. A last argument of 1 gives 2000 / 1000 = 2, and
            // 2 gives 2 × 3 = 6. A last argument of 0 leaves the raw sum 2000 + 3000 = 5000.
            Assert.Equal("2", ElementCalculator.Evaluator("width", 11UL, 1).ToString());
            Assert.Equal("6", ElementCalculator.Evaluator("width * height", 11UL, 2).ToString());
            Assert.Equal("5000", ElementCalculator.Evaluator("width + height", 11UL, 0).ToString());
        }

        [Fact]
        public void UnknownVariableThrows()
        {
            ElementCalculator.SetExpressionData(new Dictionary<string, object>(), null);
            Assert.ThrowsAny<System.Exception>(() => ElementCalculator.Evaluator("nothing + 1", 0UL, 0));
        }
    }
}
