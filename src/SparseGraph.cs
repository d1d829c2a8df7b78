using System.Collections.Generic;

/// <summary>
/// Graph kept as a node list and one edge list per node. In an undirected graph an edge is listed at
/// both of its ends.
/// </summary>
public class SparseGraph<TNode, TEdge> where TNode : GraphNode where TEdge : GraphEdge
{
	private List<TNode> nodes;
	private List<LinkedList<TEdge>> edges;
	private bool digraph;

	public SparseGraph(bool digraph)
	{
		this.digraph = digraph;
		nodes = new List<TNode>();
		edges = new List<LinkedList<TEdge>>();
	}

	public int getNextFreeNodeIndex()
	{
		return nodes.Count;
	}

	/// <summary>
	/// The node's index must be getNextFreeNodeIndex().
	/// </summary>
	public int addNode(TNode node)
	{
		nodes.Add(node);
		edges.Add(new LinkedList<TEdge>());
		return node.getIndex();
	}

	public void addEdge(TEdge edge)
	{
		edges[edge.getFrom()].AddLast(edge);
		if (!digraph && edge.getFrom() != edge.getTo())
		{
			edges[edge.getTo()].AddLast(edge);
		}
	}

	public TNode getNode(int index)
	{
		return nodes[index];
	}

	public IList<TNode> getNodes()
	{
		return nodes;
	}

	public int getNumNodes()
	{
		return nodes.Count;
	}

	public LinkedList<TEdge> getEdgesFrom(int index)
	{
		return edges[index];
	}

	/// <summary>
	/// The nodes the node's edges lead to.
	/// </summary>
	public IList<TNode> getNeighbours(int index)
	{
		List<TNode> ret = new List<TNode>();
		foreach (TEdge e in edges[index])
		{
			ret.Add(nodes[e.getFrom() == index ? e.getTo() : e.getFrom()]);
		}
		return ret;
	}

	/// <summary>
	/// The nodes with an edge leading to the node.
	/// </summary>
	public IList<TNode> getNodesTo(int index)
	{
		List<TNode> ret = new List<TNode>();
		for (int i = 0; i < edges.Count; i++)
		{
			foreach (TEdge e in edges[i])
			{
				if (e.getTo() == index && e.getFrom() == i)
				{
					ret.Add(nodes[i]);
				}
			}
		}
		return ret;
	}

	public int numEdgesTo(int index)
	{
		return getNodesTo(index).Count;
	}
}
