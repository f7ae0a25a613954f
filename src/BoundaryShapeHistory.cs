using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One undo entry for the boundary shape: its outline and the mesh snapshot that goes with it.
/// </summary>
public struct BoundaryShapeState {
	public miraTo.ShapePoint[] shapePoints;
	public MeshCreator.MeshSnapShot meshSnapShot;
	
	public BoundaryShapeState(miraTo.ShapePoint[] shapePoints, MeshCreator.MeshSnapShot meshSnapShot)
	{
		// The points are cloned so that later edits to the caller's array do not change a stored
		// entry; null stays null.
		this.shapePoints = shapePoints != null ? (miraTo.ShapePoint[])shapePoints.Clone() : null;
		this.meshSnapShot = meshSnapShot;
	}
}

/// <summary>
/// One undo entry for a cut: the piece that was removed plus the slash line and side flags needed
/// to cut the same way again.
/// </summary>
public struct RemovedShapeState {
	public miraTo.ShapePoint[] shapePoints;
	public Vector2 slashPoint1;
	public Vector2 slashPoint2;
	public bool firstShapeRemaining;
	public bool firstShapeIsToTheRightOfCut;
	
	public RemovedShapeState(miraTo.ShapePoint[] shapePoints, Vector2 slashPoint1, Vector2 slashPoint2, bool firstShapeRemaining, bool firstShapeIsToTheRightOfCut)
	{
		this.shapePoints = shapePoints != null ? (miraTo.ShapePoint[])shapePoints.Clone() : null;
		this.slashPoint1 = slashPoint1;
		this.slashPoint2 = slashPoint2;
		this.firstShapeRemaining = firstShapeRemaining;
		this.firstShapeIsToTheRightOfCut = firstShapeIsToTheRightOfCut;
	}
}

/// <summary>
/// Keeps two undo stacks. The boundary stack always keeps its first entry, the starting shape, so
/// it is never empty.
/// </summary>
public class BoundaryShapeHistory {
	/// <summary>
	/// List of all bounadary shape states
	/// </summary>
	private List<BoundaryShapeState> boundaryShapeHistory = new List<BoundaryShapeState>(20);
	
	/// <summary>
	/// List of all removed shape states
	/// </summary>
	private List<RemovedShapeState> removedShapeHistory = new List<RemovedShapeState>(20);
	
	public BoundaryShapeHistory(miraTo.ShapePoint[] shapePoints, MeshCreator.MeshSnapShot meshSnapShot)
	{
		boundaryShapeHistory.Add(new BoundaryShapeState(shapePoints, meshSnapShot));
	}
	
	/// <summary>
	/// Number of changes
	/// </summary>
	public int shapeHistoryCount {
		get {
			// The starting entry is not a change, so one stored entry gives 0.
			return boundaryShapeHistory.Count - 1;
		}
	}
	
	/// <summary>
	/// Number of changes
	/// </summary>
	public int removedShapeHistoryCount {
		get {
			return removedShapeHistory.Count;
		}
	}
	
	/// <summary>
	/// Adds a boundary shape state to these histories
	/// </summary>
	public void AddBoundaryShapeHistory(miraTo.ShapePoint[] shapePoints, MeshCreator.MeshSnapShot meshSnapShot)
	{
		boundaryShapeHistory.Add(new BoundaryShapeState(shapePoints, meshSnapShot));
	}
	
	/// <summary>
	/// Adds a removed shape state to the histories
	/// </summary>
	public void AddRemovedShapeHistory(miraTo.ShapePoint[] shapePoints, Vector2 slashPoint1, Vector2 slashPoint2, bool firstShapeRemaining, bool firstShapeIsToTheRightOfCut)
	{
		removedShapeHistory.Add(new RemovedShapeState(shapePoints, slashPoint1, slashPoint2, firstShapeRemaining, firstShapeIsToTheRightOfCut));
	}

	/// <summary>
	/// Returns a previous state for a boundary shape state.
	/// </summary>
	public bool BackInShapeHistory(out BoundaryShapeState shapeState)
	{
		int count = boundaryShapeHistory.Count;
		
		// Only the starting shape is left, so there is nothing to undo and the stack stays as it
		// is.
		if(count == 1) {
			shapeState = new BoundaryShapeState();
			return false;
		}
		
		// Only return the 2. last state in the history, so that the game can regenerate the old 
		// boundary shape when the game reset is called
		shapeState = boundaryShapeHistory[count - 2];

		// Remove the last shape in the history list
		boundaryShapeHistory.RemoveAt(count - 1);
	
		return true;
	}
	
	/// <summary>
	/// Returns a previous state for removing a shape.
	/// </summary>
	public bool BackInRemovedShapeHistory(out RemovedShapeState shapeState)
	{
		int count = removedShapeHistory.Count;
		
		if(count == 0) {
			shapeState = new RemovedShapeState();
			return false;
		}
		// Unlike the boundary stack, this returns the newest entry itself and has no base entry to
		// keep.
		shapeState = removedShapeHistory[count - 1];

		// Remove the last removed shape
		removedShapeHistory.RemoveAt(count - 1);
		
		return true;
	}
	
	
	/// <summary>
	/// Drops every change but keeps the starting boundary shape. RemoveRange(1, 0) is valid when
	/// only that entry exists.
	/// </summary>
	public void Reset()
	{
		boundaryShapeHistory.RemoveRange(1, boundaryShapeHistory.Count - 1);
		removedShapeHistory.Clear();
	}
}
