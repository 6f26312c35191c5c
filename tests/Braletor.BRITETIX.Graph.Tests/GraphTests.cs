/*
 * Checks topological sorting on vertices a, b and c with edges a→b, b→c and a→c, run in both
 * directions. It then closes a cycle with c→a and checks three things: the cycle is reported, a
 * plain sort throws, and a sort with its last flag set still returns every vertex.
 */
using System.Collections;
using Braletor.BRITETIX.Graph;
using Xunit;

public class GraphTests
{
    [Fact]
    public void TopoSort_OrdersAndDetectsCycle()
    {
        TGSPGraph graph = new TGSPGraph();
        foreach (string key in new[] { "a", "b", "c" })
            graph.AddVertice(key);
        graph.AddEdge("a", "b");
        graph.AddEdge("b", "c");
        graph.AddEdge("a", "c");
        ArrayList output = new ArrayList();
        graph.TopoSort("a", output);
        Assert.Equal(new object[] { "c", "b", "a" }, output.ToArray());
        // The same ArrayList is passed again and afterwards holds exactly three items, so each
        // sort refills the output instead of appending to it.
        graph.TopoSort("c", output, TGSPTopoSortDirection.tsdRef);
        Assert.Equal(new object[] { "a", "b", "c" }, output.ToArray());
        Assert.Null(graph.CheckCircularRef());

        graph.AddEdge("c", "a");
        Assert.NotNull(graph.CheckCircularRef());
        Assert.Throws<EGSPGraphCircularRefError>(() => graph.TopoSort("a", output));
        graph.TopoSort("a", output, TGSPTopoSortDirection.tsdRefBy, true);
        Assert.Equal(3, output.Count);
    }
}
