using miraTo;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks a shape point whose outgoing edge should become iron. Results are cached until the shape
/// changes.
/// </summary>
public class BossIronCoreAction
{
	public delegate void IronActionMethod();
	
	#region Variables
    
    private static BossIronCoreAction activeInstance;
    private GameController gameController;
    private BoundaryShape boundaryShape;

    // Lengths
    private float[] edgeLengths;
    private float totalEdgeLength;
    private float totalIronEdgeLength;

    /// <summary>
    /// Minimum length of the edge. Points of near edges cannot change to iron point.
    /// </summary>
    public float minNearEdgeLength;

    /// <summary>
    /// How much of the top edges are selected while finding an edge for Iron attack.
    /// f. -> [0, 1]
    /// </summary>
    public float bigEdgeSelectRatio = 0.3f;

    /// <summary>
    /// Called when boss attacked the user with creating an Iron edge
    /// </summary>
    public IronActionMethod OnAttacked;

    // If shape is sliced, we should update length values
    private bool isEdgesDirty = true;

    // Cache previously chosen cell, so when user won't change it (CanAddIronEdge -> AddIronEdge)
    private int shapePointIndexToAddIron = -1;

    /// <summary>
    /// Edges shorter than this are never chosen, whatever the other settings are.
    /// </summary>
    private float minSelectableEdgeLength = 0.25f;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="BossIronCoreAction"/> class.
    /// </summary>
    /// <param name="aGameController">Game controller which stores shape in it.</param>
    public BossIronCoreAction(GameController aGameController)
    {
        this.gameController = aGameController;
        this.boundaryShape = aGameController.boundaryShape;

        // Recalc
        if (activeInstance != null)
        {
            EventManager.OnGameStart -= activeInstance.OnGameStart;
            EventManager.OnShapeSliced -= activeInstance.OnShapeSliced;
        }
        activeInstance = this;
        EventManager.OnGameStart += this.OnGameStart;
        EventManager.OnShapeSliced += this.OnShapeSliced;
    }

    ~BossIronCoreAction()
    {
        EventManager.OnGameStart -= this.OnGameStart;
        EventManager.OnShapeSliced -= this.OnShapeSliced;
    }

    #endregion

    #region Convenient Point Methods

    /// <summary>
    /// Determines if is it possible to add an iron edge on the shape
    /// </summary>
    /// <returns><c>true</c> if this instance can add iron edge; otherwise, <c>false</c>.</returns>
    /// <param name="onlyUnctouchedEdges">If set to <c>true</c> only unctouched edges; otherwise it is a full refresh.</param>
    public bool CanAddIronEdge(bool onlyUnctouchedEdges = false)
    {
        // A cached index is reused while the shape is clean, even if onlyUnctouchedEdges differs
        // from the call that cached it.
        if (isEdgesDirty || shapePointIndexToAddIron == -1)
            shapePointIndexToAddIron = FindBestShapePointIndex(this.boundaryShape.shapePoints, onlyUnctouchedEdges);

        return shapePointIndexToAddIron != -1;
    }

    /// <summary>
    /// Adds an iron edge to the shape. It should called after CanAddIronAction
    /// </summary>
    /// <param name="onlyUnctouchedEdges"> If set to <c>true</c> only unctouched edges; otherwise it is a full refresh</param>
    public bool AddIronEdge(bool onlyUnctouchedEdges = false)
    {
        int pointIndex = (isEdgesDirty || shapePointIndexToAddIron == -1) ?
            FindBestShapePointIndex(this.boundaryShape.shapePoints, onlyUnctouchedEdges) :
                shapePointIndexToAddIron;

        // The cache is cleared so the next attack always searches again.
        shapePointIndexToAddIron = -1;

        if (pointIndex == -1)
            return false;

        IronEdge ironEdge = gameController.AddIronEdge(pointIndex);
        this.isEdgesDirty = true;
        ironEdge.ShowWithElectricityAnim();

        if (OnAttacked != null)
            OnAttacked();

        return true;
    }

    #endregion

    #region Main Point Method

    private int FindBestShapePointIndex(
        ShapePoint[] points, bool onlyUntouchedEdges)
    {
        if (isEdgesDirty)
            this.UpdateLenghts();

        // Iron edges already cover most of the shape
        if (totalIronEdgeLength > totalEdgeLength * 0.75f)
        {
            Debug.Log("NOTE: Iron Edge'ler, toplam kenarlarin yarisindan fazla!");

            return -1;
        }

        int pointsCount = points.Length;

        // Stores the longsest edges
        // Good, long line edges
        List<ShapeEdgePoint> bigEdgePoints = new List<ShapeEdgePoint>(pointsCount / 4);

        // Edges that have a free, long neighbour edge on one side
        List<ShapeEdgePoint> straightEdgePoints = new List<ShapeEdgePoint>(pointsCount / 3);

        // Example: with a total length of 20, a straight-edge candidate plus its short neighbour
        // must stay under 4.
        float maximunAllowedEdgeLength = totalEdgeLength / 5F;

        ShapePoint currentPoint, nextPoint, previousPoint;

        // Last point is previus point of the first point at the beginning
        int previusIndex = pointsCount - 1;

        for (int i = 0; i < pointsCount; i++)
        {
            currentPoint = points[i];
            nextPoint = points[(i + 1) % pointsCount];
            previousPoint = points[previusIndex];

            // Only free edges are allowed
            if (currentPoint.type == ShapePointType.NoAction)
            {
                // If sahpe is unsliced before we should only add Iron novel edges
                if (onlyUntouchedEdges && currentPoint.cut != 0)
                {
                    previusIndex = i;
                    continue;
                }

                // Do we have a near iron edge?
                if (previousPoint.type != ShapePointType.NoAction
                    && nextPoint.type != ShapePointType.NoAction)
                {
                    previusIndex = i;
                    continue;
                }

                // Edge is short
                float currentEdgeLength = edgeLengths[i];
                if (currentEdgeLength < minSelectableEdgeLength)
                {
                    previusIndex = i;
                    continue;
                }

                // Lenght of edges next to currentPoint
                float leftEdgeLength = edgeLengths[previusIndex];
                float rightEdgeLength = edgeLengths[(i + 1) % pointsCount];

                /**
                 *  Is edge good for adding an iron edge point?
                 *  
                 *  - Seems to be flat on both sides
                 *  - One side is free, long edge
                 **/

                // Flat both sides
                if (previousPoint.type == ShapePointType.NoAction
                    && nextPoint.type == ShapePointType.NoAction
                    && leftEdgeLength > this.minNearEdgeLength
                    && rightEdgeLength > this.minNearEdgeLength)
                {
                    bigEdgePoints.Add(new ShapeEdgePoint(i, currentEdgeLength));
                }
                // Straight, but not to close from both, only the one
                else if ((nextPoint.type == ShapePointType.NoAction
                    && rightEdgeLength > this.minNearEdgeLength
                    && currentEdgeLength + leftEdgeLength < maximunAllowedEdgeLength)

                    || (previousPoint.type == ShapePointType.NoAction
                        && leftEdgeLength > this.minNearEdgeLength
                        && currentEdgeLength + rightEdgeLength < maximunAllowedEdgeLength))
                {
                    straightEdgePoints.Add(new ShapeEdgePoint(i, currentEdgeLength));
                }
            }

            previusIndex = i;
        }

        // Candidates that are flat on both sides always win over one-sided straight candidates.
        if (bigEdgePoints.Count > 0)
            return this.GetRandomBigEdgePoint(bigEdgePoints).index;

        if (straightEdgePoints.Count > 0)
            return this.GetRandomBigEdgePoint(straightEdgePoints).index;

        // We can't find a convenient point
        return -1;
    }

    private ShapeEdgePoint GetLongestEdgePoint(List<ShapeEdgePoint> points)
    {
        ShapeEdgePoint longestPoint = points[0];

        for (int i = 1; i < points.Count; i++)
        {
            if (points[i].length > longestPoint.length)
                longestPoint = points[i];
        }

        return longestPoint;
    }

    /// <summary>
    /// Returns a big edge from list.
    /// Item is selected from top bigEdgeSelectRatio %
    /// 
    /// NOTE: But works only list has more than 2 points, otherwise returns the unique item
    /// </summary>
    /// <returns>The big edge point.</returns>
    private ShapeEdgePoint GetRandomBigEdgePoint(List<ShapeEdgePoint> points)
    {
        // Example: with lengths between 2 and 10 and a ratio of 0.3, the threshold is 10·0.3 +
        // 2·0.7 = 4.4, so only edges of at least 4.4 are drawn. The longest edge always qualifies,
        // so the filtered list is never empty.
        if (points.Count > 2)
        {
            /// Top Edges - start

            float maxEdgeLength = points[0].length, minEdgeLength = points[0].length;

            // Find max and min edge length
            for (int i = 1; i < points.Count; i++)
            {
                float length = points[i].length;

                if (length < minEdgeLength)
                    minEdgeLength = length;

                if (length > maxEdgeLength)
                    maxEdgeLength = length;
            }

            // Not all the points have same edge length
            if (maxEdgeLength != minEdgeLength)
            {
                // minLengthSelectable = max * x% + min * (100 - x)%
                // where x = bigEdgeSelectRatio
                float minLengthSelectable = maxEdgeLength * this.bigEdgeSelectRatio
                    + minEdgeLength * (1 - this.bigEdgeSelectRatio);

                List<ShapeEdgePoint> bigEdgePoints =
                    new List<ShapeEdgePoint>(points.Count);

                for (int i = 0; i < points.Count; i++)
                {
                    if (points[i].length >= minLengthSelectable)
                        bigEdgePoints.Add(points[i]);
                }
                
                /// Top Edges - end

                return bigEdgePoints[UnityEngine.Random.Range(0, bigEdgePoints.Count)];
            }
        }

        // Return single item
        return points[UnityEngine.Random.Range(0, points.Count)];
    }

    #endregion

    #region Update Methods

    private void UpdateLenghts()
    {
        ShapePoint[] points = this.boundaryShape.shapePoints;
        int pointsCount = points.Length;

        // This is reallocated every time, because slicing changes the point count.
        this.edgeLengths = new float[pointsCount];

        this.totalEdgeLength = 0f;
        this.totalIronEdgeLength = 0f;
        {
            ShapePoint currentPoint, nextPoint;

            for (int i = 0; i < pointsCount; i++)
            {
                currentPoint = points[i];
                nextPoint = points[(i + 1) % pointsCount];

                float distance = ShapePoint.Distance(currentPoint, nextPoint);

                this.totalEdgeLength += distance;
                // An edge counts as iron by the type of its starting point.
                if (currentPoint.type == ShapePointType.Iron)
                    this.totalIronEdgeLength += distance;

                this.edgeLengths[i] = distance;
            }
        }

        this.isEdgesDirty = false;
    }

    /// <summary>
    /// Shape is changed, so we should update length values
    /// </summary>
    public void SetShapeAsDirty()
    {
        this.isEdgesDirty = true;
    }

    #endregion

    #region Event Listeners

    private void OnGameStart()
    {
        this.isEdgesDirty = true;
    }

    /// <summary>
    /// Called when the shape is sliced
    /// </summary>
    /// <param name="slicePercentage">Slice percentage.</param>
    private void OnShapeSliced(float slicePercentage)
    {
        this.isEdgesDirty = true;
    }

    #endregion
}
