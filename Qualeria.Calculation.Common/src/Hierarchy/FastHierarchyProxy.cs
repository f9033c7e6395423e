/*
 * Exposes the part of a calculation hierarchy below one root item as a read-only QuickGraph graph.
 * The constructor collects the root's outgoing edges down to four levels into Edges. It then
 * builds Items from the distinct targets of those edges, so the root is a vertex only if some
 * collected edge points back to it. Every later query works on these two lists and matches items
 * by ID rather than by reference. Later changes to the source hierarchy are not seen.
 */
using QuickGraph;
using Qualeria.Calculation.Common.Comparers;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Hierarchy;

public class FastHierarchyProxy : IVertexListGraph<ICalculationItem, ICalculationEdge>, IBidirectionalGraph<ICalculationItem, ICalculationEdge>, IBidirectionalIncidenceGraph<ICalculationItem, ICalculationEdge>
{
    /// <summary>
    /// Set only by Initialize. It seeds the edge walk but is not added to Items itself.
    /// </summary>
    public ICalculationItem RootItem { get; set; }
    public List<FastEdge> Edges { get; set; }
    public List<FastItem> Items { get; set; }

    public FastHierarchyProxy(ICalculationItem sourceItem)
    {
        // Both lists must exist before Initialize runs, because it reads and clears them.
        Edges = [];
        Items = [];
        Initialize(sourceItem);
    }

    private void Initialize(ICalculationItem sourceItem)
    {
        if (Edges.Any()) Edges.Clear();
        if (Items.Any()) Items.Clear();

        RootItem = sourceItem;

        // Gather only the outgoing edges from the starting root item (sourceItem)
        Edges.AddRange(RootItem.OutEdges.Cast<FastEdge>()); // Level 1
        // Each level follows the targets of the level above. An item reached by two paths has its
        // out edges added once per path, and the duplicates are then removed so each edge is kept
        // once. Cast throws if any edge is not a FastEdge.
        Edges.AddRange(RootItem.OutEdges.SelectMany(e => e.Target.OutEdges).Cast<FastEdge>()); // Level 2
        Edges.AddRange(RootItem.OutEdges.SelectMany(e => e.Target.OutEdges).SelectMany(i => i.Target.OutEdges).Cast<FastEdge>()); // Level 3
        Edges.AddRange(RootItem.OutEdges.SelectMany(e => e.Target.OutEdges).SelectMany(i => i.Target.OutEdges).SelectMany(i => i.Target.OutEdges).Cast<FastEdge>()); // Level 4
        Edges = Edges.Distinct().ToList();

        var targetIds = Edges.Select(e => e.TargetID).Distinct().ToArray();

        // Every edge target must be a FastItem. For any other type 'as' yields null, and the ID
        // lookup then throws. Distinct relies on FastItem's own equality.
        Items = Edges.Select(e => (e.Target as FastItem)!).Distinct().Where(i => targetIds.Contains(i.ID)).ToList();
    }

    public bool ContainsEdge(ICalculationItem source, ICalculationItem target)
    {
        // Compares IDs, so separate instances that stand for the same items still match.
        return Edges.Any(e => e.SourceID == source.ID && e.TargetID == target.ID);
    }

    public bool TryGetEdges(ICalculationItem source, ICalculationItem target, out IEnumerable<ICalculationEdge> edges)
    {
        edges = Edges.Where(e => e.SourceID == source.ID && e.TargetID == target.ID).ToList();
        return edges.Any();
    }

    public bool TryGetEdge(ICalculationItem source, ICalculationItem target, out ICalculationEdge edge)
    {
        // Yields null when no edge matches, so the return value tells the caller whether edge was
        // found.
        edge = Edges.FirstOrDefault(e => e.SourceID == source.ID && e.TargetID == target.ID);
        return edge != null;
    }

    public bool IsOutEdgesEmpty(ICalculationItem v)
    {
        return !Edges.Any(e => e.SourceID == v.ID);
    }

    public int OutDegree(ICalculationItem v)
    {
        return Edges.Count(e => e.SourceID == v.ID);
    }

    public IEnumerable<ICalculationEdge> OutEdges(ICalculationItem v)
    {
        // Only out edges are sorted by CalculationEdgeComparer, so OutEdge indexes follow that
        // order. InEdges keep list order.
        return Edges.Where(e => e.SourceID == v.ID).OrderBy(e => e, new CalculationEdgeComparer());
    }

    public bool TryGetOutEdges(ICalculationItem v, out IEnumerable<ICalculationEdge> edges)
    {
        edges = OutEdges(v);
        return edges.Any();
    }

    public ICalculationEdge OutEdge(ICalculationItem v, int index)
    {
        // ElementAt throws for an index past the end, unlike InEdge, which returns null.
        return OutEdges(v).ElementAt(index);
    }

    public bool IsDirected => true;
    public bool AllowParallelEdges => false;

    public bool ContainsVertex(ICalculationItem vertex)
    {
        return Items.Contains(vertex as FastItem);
    }

    public bool IsVerticesEmpty => !Items.Any();
    public int VertexCount => Items.Count;
    public IEnumerable<ICalculationItem> Vertices => Items;
    
    public bool IsEdgesEmpty => Edges.Count == 0;
    public int EdgeCount => Edges.Count;
    /// <summary>
    /// An explicit implementation that exposes the typed list through the interface by covariance.
    /// </summary>
    IEnumerable<ICalculationEdge> IEdgeSet<ICalculationItem, ICalculationEdge>.Edges => Edges;
    public bool ContainsEdge(ICalculationEdge edge)
    {
        return Edges.Contains<ICalculationEdge>(edge);
    }

    public bool IsInEdgesEmpty(ICalculationItem v)
    {
        return !Edges.Any(e => e.TargetID == v.ID);
    }

    public int InDegree(ICalculationItem v)
    {
        return InEdges(v).Count();
    }

    public IEnumerable<ICalculationEdge> InEdges(ICalculationItem v)
    {
        return Edges.Where(e => e.TargetID == v.ID);
    }

    public bool TryGetInEdges(ICalculationItem v, out IEnumerable<ICalculationEdge> edges)
    {
        var fastEdges = Edges.Where(e => e.TargetID == v.ID).ToArray();
        edges = fastEdges;
        return fastEdges.Any();
    }

    public ICalculationEdge InEdge(ICalculationItem v, int index)
    {
        // An index equal to or above the in-degree gives null instead of an exception. For
        // example, with 2 in edges, index 2 returns null.
        var inEdges = InEdges(v).ToList();
        if (index < inEdges.Count)
            return inEdges[index];
        return null;
    }

    public int Degree(ICalculationItem v)
    {
        // Only needed for the highest vertex degree calculation; not supported here.
        throw new NotSupportedException();
    }
}
