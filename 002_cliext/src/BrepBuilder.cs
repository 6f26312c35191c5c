/*
 * Holds the state for turning a Revit Solid into a native boundary-representation body: a native
 * body pointer, a list of edges with an edge-to-index map, and edge-info and face-tracking fields.
 * Disposal goes through ReleaseResources, which calls Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ggp;
using gr;
using util;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using curve;
using StdNative;

internal partial class BrepBuilder : IDisposable
{
	private void ReleaseResources()
	{
		Clear();
	}

	private unsafe CBrepBody* m_brep;

	private List<Edge> m_allEdges;

	private readonly Dictionary<Edge, int> m_edgeIndex = new Dictionary<Edge, int>();

	private unsafe EdgeInfoBuffer* m_EdgeInfos;

	private bool m_bHasTwoSidedFace;

	private List<int> searchLoopEdgeIndex(EdgeArray loop)
	{
		List<int> list = new List<int>();
		IEnumerator edgeArrayEnumerator = loop.GetEnumerator();
		try
		{
			while (edgeArrayEnumerator.MoveNext())
			{
				Edge edge = (Edge)edgeArrayEnumerator.Current;
				// Looks up each loop edge's index in enumeration order. An edge missing from
				// m_edgeIndex makes the indexer throw KeyNotFoundException, so the map must be
				// filled before loops are searched.
				list.Add(this.m_edgeIndex[edge]);
			}
		}
		finally
		{
			// The enumerator is disposed only when it implements IDisposable, as foreach would do.
			IDisposable disposable = edgeArrayEnumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		return list;
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		this.ReleaseResources();
	}

	public void Dispose()
	{
		this.Dispose(true);
		// Resources were released by Dispose(true), so finalization is suppressed.
		GC.SuppressFinalize(this);
	}

	private Solid m_solid;

	private int m_iFromLoopIndex;

	private int m_brepFaceIndex;

	private bool m_bReversedFace;

	private bool m_bRuledFaceBug;
}
