/*
 * Keeps an obstacle's 2D outline in two forms, oShapePoints in the obstacle's local frame and
 * _shapePoints moved to its position and angle, and cuts that outline along a segment. Init builds
 * the shape with materials chosen by quality, copies the local outline, places it and records the
 * starting area, so areaPercentage can report how much is left. The first Slice overload picks the
 * kept half by whether its centre lies inside a given polygon, rebuilds the mesh through the base
 * CutShape and spawns a RemovedObstacle for the other half. The second overload splits the mesh
 * with ShatterTool planes, so InitShatterToolkit must have run first; it keeps one hull and spawns
 * a plain mesh object for the other. Both overloads clear the shared intersection list before they
 * return.
 */
using UnityEngine;
using System.Collections.Generic;
using miraTo;
using Math = miraTo.Math;

public class ObstacleShape : DynamicShape
{
    #region Members: Inspector
    //===========================================

    [Header("Shape Settings")]
    public MeshCreatorSettings meshSettings;

    [Header("Materials")]
    public Material frontMaterial;
    public Material backMaterial;
    public Material insideMaterial;

    [Space(5)]
    public Material frontMaterialLow;
    public Material backMaterialLow;
    public Material insideMaterialLow;

    //===========================================	
    #endregion



    #region Members: Private Variables
    //===========================================
    ShapePoint[] oShapePoints;
    Vector3 _position;
    float _angle;
    /// <summary>
    /// Area measured once in Init and never changed by slicing; areaPercentage divides by it, so a
    /// zero area gives a non-finite ratio.
    /// </summary>
    float _orginalArea;
    float _currentArea;

    protected ShatterTool _shatter = null;
    protected BaseObstacle obstacle;

    /// <summary>
    /// Scratch list reused for every slice and cleared on each return path, so a slice allocates no
    /// new list.
    /// </summary>
    List<IntersectionPoint> tmpIntersections = new List<IntersectionPoint>(3);
    //===========================================
    #endregion



    // *** Properties
    //-----------------------------------------------
    public Vector3 position { get { return _position; } }
    public float orginalArea { get { return _orginalArea; } }
    public float currentArea { get { return _currentArea; } }
    public float areaPercentage { get { return _currentArea / _orginalArea; } }

    public ShatterTool shatter { get { return _shatter; } }
    //-----------------------------------------------



    // ## Public methods
    //-----------------------------------------------
    public ObstacleShape Init(Vector3[] points, Vector2 position, float angle, BaseObstacle baseObstacle)
	{
        int size = points.Length;
        ShapePoint[] shapePoints = new ShapePoint[size];

        // Each outline point starts as Normal type and carries its array index.
        for (int i = 0; i < size; i++)
            shapePoints[i] = new ShapePoint(points[i].x, points[i].y, ShapePointType.Normal, i, 0);

        this.obstacle = baseObstacle;


        Material[] materials = null;
        QualityManager.QualityLevelSettings settings = QualityManager.qualitySettings;
        // Low materials are used only when material quality is below High and all three low
        // materials are set; otherwise the high set is used. The order is front, inside, back.
        if (settings.materialQuality != QualityManager.QualityLevel.High && frontMaterialLow != null && backMaterialLow != null && insideMaterialLow != null)
        {
            materials = new Material[] { this.frontMaterialLow, this.insideMaterialLow, this.backMaterialLow };
        }
        else
        {
            materials = new Material[] { this.frontMaterial, this.insideMaterial, this.backMaterial };
        }

        base.Init(shapePoints, materials, this.meshSettings, null);

        // Keeps an array copy of the base outline before placement; later moves rebuild
        // _shapePoints from this copy.
        this.oShapePoints = (ShapePoint[])this._shapePoints.Clone(); 
        this.UpdateShapePointsByPositionAndAngle(position, angle);

        // Measured after placement, so it is the area of the world outline.
        _orginalArea = _currentArea = Math.ShapeArea(_shapePoints);


        return this;
	}

    public void InitShatterToolkit()
    {
        // Calling it again does nothing, so the components are added only once.
        if (this._shatter != null) return;  // if already initiated

        this._shatter = this._shape.AddComponent<ShatterTool>();
        this._shatter.FillCut = true;
        this._shatter.SendPreSplitMessage = true;
        this._shatter.SendPostSplitMessage = true;
        this._shape.AddComponent<TargetUvMapper>();
        this._shape.AddComponent<HierarchyHandler>();
    }

    public void UpdateShapePointsByPositionAndAngle(Vector3 position, float angle)
    {
        // Compares only x, y and angle, so a change in z alone leaves the points as they are.
        if(this._position.x == position.x && this._position.y == position.y &&
           this._angle == angle)
            return;   // dont update if nothing changed

        this._position = position;
        this._angle = angle;

        for (int i = 0; i < this.oShapePoints.Length; i++)
        {
            // Rotates each local point by the angle, then offsets it by the position. Example with
            // angle 0: local (1, 0) at position (2, 3) gives (3, 3).
            this._shapePoints[i] = 
                ShapePoint.Rotate(this.oShapePoints[i], angle) + 
                (Vector2)position;
        }
    }

    /// SLICE
    /// <returns>return true if shape sliced and there are some removed parts</returns>
    public bool Slice(Vector2 point1, Vector2 point2, ShapePoint[] shapePoints, bool isRemovedShapePoints, out RemovedObstacle removedObstacle)
    {
        GetSegmentIntersectionPoints(point1, point2, ref tmpIntersections);

        // A cut needs at least two crossings with the outline; only the first two are used.
        if (tmpIntersections.Count > 1)
        {
            IntersectionPoint ip1 = tmpIntersections[0];
            IntersectionPoint ip2 = tmpIntersections[1];

            ShapePoint[] sp1, sp2;
            bool dummy;

            GetSlices(ip1, ip2, out sp1, out sp2, out dummy); 

            if (sp1 == null)
                Debug.Log("--- ERROR");

            // If shapePoints describes the removed area, sp1 is kept when its centre lies outside
            // it. Otherwise sp1 is kept when its centre lies inside.
            bool replace = isRemovedShapePoints? (!Math.PointInPolygon(Math.GetShapeCenter(sp1), shapePoints)) : (Math.PointInPolygon(Math.GetShapeCenter(sp1), shapePoints));

            ShapePoint[] removedShapePoints = null;

            if (replace)
            {
                this._shapePoints = sp1;
                removedShapePoints = sp2;
            }
            else
            {
                this._shapePoints = sp2;
                removedShapePoints = sp1;
            }

            this._currentArea = Math.ShapeArea(this._shapePoints);

            Vector2 pos = (Vector2)this._position;

            int siz = this._shapePoints.Length;

            // The local array is reallocated only when the point count changes, and is otherwise
            // overwritten in place.
            if (siz != this.oShapePoints.Length)
            {
                this.oShapePoints = new ShapePoint[siz];
            }

            for (int i = 0; i < siz; i++)
			{
                // Turns kept world points back into the local frame: subtract the position, then
                // rotate by the negative angle.
                this.oShapePoints[i] = ShapePoint.Rotate(_shapePoints[i] - pos, -this._angle);
			}

            for (int i = 0; i < removedShapePoints.Length; i++)
            {
                // The removed outline is converted in place the same way, so CutShape and
                // RemovedObstacle get local points.
                removedShapePoints[i] = ShapePoint.Rotate(removedShapePoints[i] - pos, -this._angle);
            }

            // The cut segment's ends go into the same local frame as both outlines.
            Vector2 tp1 = Math.RotateVector(point1-pos, -this._angle);
            Vector2 tp2 = Math.RotateVector(point2-pos, -this._angle);

            // The turn flag from GetSlices is passed on unchanged.
            base.CutShape(this.oShapePoints, removedShapePoints, tp1, tp2, replace, dummy, null);

            GameObject go = new GameObject("_Removed_Piece");
            go.layer = this.gameObject.layer;
            removedObstacle = go.AddComponent<RemovedObstacle>();  
            removedObstacle.Init(removedShapePoints, meshSettings, this._meshCreator, obstacle);

            var tr = go.transform;
            // The removed piece copies this obstacle's world position and rotation, so it appears
            // exactly where it was cut.
            tr.position = this.transform.position;
            tr.rotation = this.transform.rotation;

            tmpIntersections.Clear();
            return true;
        }
        else
        {
            removedObstacle = null;
            tmpIntersections.Clear();
            return false;
        }
    }

    /// <summary>
    /// ShatterTool-based slice; needs InitShatterToolkit to have run, since it calls _shatter
    /// directly.
    /// </summary>
    public bool Slice(Vector2 point1, Vector2 point2, Plane[] slicePlanes, ShapePoint[] removedShapePoints, out GameObject removedShape)
    {
        GetSegmentIntersectionPoints(point1, point2, ref tmpIntersections);

        // See if we even have a shape plane that is being cut 
        if (tmpIntersections.Count > 0)
        {
            // Split the mesh with the slicePlanes
            IList<IHull> resultHulls;
            // The split runs as soon as the segment crosses the outline once, but its hulls are
            // used only when there are two hulls and two crossings.
            _shatter.Split(slicePlanes, out resultHulls);

            // If we did have a proper slice (and not just an edge getting cut off)
            if (resultHulls.Count > 1 && tmpIntersections.Count > 1)
            {
                IntersectionPoint ip1 = tmpIntersections[0];
                IntersectionPoint ip2 = tmpIntersections[1];

                ShapePoint[] slicedShape1, slicedShape2;
                bool turn;

                GetSlices(ip1, ip2, out slicedShape1, out slicedShape2, out turn);

                // Keeps slicedShape1 when its centre is outside the removed outline, and
                // slicedShape2 otherwise.
                bool replace = (!Math.PointInPolygon(Math.GetShapeCenter(slicedShape1), removedShapePoints));

                this._shapePoints = (replace) ? slicedShape1 : slicedShape2;
                int siz = this._shapePoints.Length;

                this.oShapePoints = new ShapePoint[siz];
                for (int i = 0; i < siz; i++)
                {
                    this.oShapePoints[i] = ShapePoint.Rotate(_shapePoints[i] - (Vector2)this._position, -this._angle);
                }

                this._currentArea = Math.ShapeArea(this._shapePoints);

				IHull hull1 = resultHulls[0];
				IHull hull2 = resultHulls[1];

                Mesh mesh1 = hull1.GetMesh();
                Mesh mesh2;

                // Swaps the hulls when replace and the crossing index order agree, so that hull1
                // and mesh1 become the piece kept on this object.
                if ((replace && ip1.index < ip2.index) || (!replace && ip1.index > ip2.index))
                {
                    // Swap the results
                    Ixtefen.Utils.Swap(ref hull1, ref hull2);

                    mesh2 = mesh1;

                    mesh1 = hull1.GetMesh();
                }
                else
                {
                    mesh2 = hull2.GetMesh();
                }

                //update remaining mesh
                this._meshFilter.sharedMesh = mesh1;
                // The shatter tool keeps the remaining hull, so the next split starts from the cut
                // mesh.
                this.shatter.SetNewHull(hull1);
             

                //instantiate removed piece
                removedShape = new GameObject("Obstacle_Removed");
                removedShape.layer = this.gameObject.layer;

                var tr = removedShape.transform;
                tr.position = this.transform.position;
                // Copies local scale and local rotation, but the world position.
                tr.localScale = this.transform.localScale;
                tr.localRotation = this.transform.localRotation;

                MeshFilter mf = removedShape.AddComponent<MeshFilter>();
                mf.sharedMesh = mesh2;

                MeshRenderer mr = removedShape.AddComponent<MeshRenderer>();
                // The removed mesh shares this obstacle's material array.
                mr.sharedMaterials = this._shapeMaterials;

                tmpIntersections.Clear();

                return true;
            }
        }

        tmpIntersections.Clear();
        removedShape = null;
        return false;
    }
    //-----------------------------------------------
}
