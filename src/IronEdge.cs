/*
 * Builds an iron edge covering the boundary edge from a given point to the next one. It is a
 * four-point shape mitred at both ends by half the corner angles, fixed in place with no rotation,
 * and placed through the BaseObstacle Init. When the boundary has an upper inset, the edge is
 * widened and tilted to lie on that slope. It also marks the boundary point as Iron, keeps an
 * average squared length after resizes, draws its outline in debug mode and turns shadows back on
 * when detached.
 */
using UnityEngine;
using miraTo;

/// <summary>
/// Iron edge defines edges of the boundary shape
/// </summary>
public class IronEdge : BaseObstacle {


    private const float defaultWidth = 0.12f;

    private float _lengthSqr;
    public float lengthSqr
    {
        get
        {
            return _lengthSqr;
        }
    }

    [System.NonSerialized]
    public bool isDebugMode = false;

    public void Init(GameController controller, BoundaryShape boundaryShape, Transform parent, int pointIndex){
        ObstacleShape shape = GetComponent<ObstacleShape>();
        ShapePoint[] shapePoints = boundaryShape.shapePoints;

        int sCount = shapePoints.Length;

        // Changes the boundary's own point data, marking this point as iron.
        shapePoints[pointIndex].type = ShapePointType.Iron;

        // Index of the previous point with wrap-around: index 0 of five points gives 4.
        int index1 = pointIndex - 1;
        if(index1 < 0){
            index1 += sCount;
        }

        ShapePoint p1 = shapePoints[index1];
        ShapePoint p2 = shapePoints[(pointIndex+1) % sCount];
        
        Vector2 pct1 = p1.ToVector2();
        Vector2 pt =  shapePoints[pointIndex].ToVector2();
        Vector2 pt2 = p2.ToVector2();
        Vector2 pt3 = shapePoints[(pointIndex+2) % sCount].ToVector2();
        MeshCreatorSettings iSettings = shape.meshSettings;
        MeshCreatorSettings bSettings = boundaryShape.meshSettings;

        
        float refractionAngle = 0;
        float shape_width = defaultWidth;

        float shapeHeight = 0;

        float upInset = 0;

        // With cut 0 or -1 and a positive inset, the width becomes the length of the slope. For
        // example, height 0.3 and inset 0.4 give width 0.5 and a tilt of 90 − 53.13 = 36.87
        // degrees.
        if(shapePoints[pointIndex].cut == 0 || shapePoints[pointIndex].cut == -1)
        {
            upInset = bSettings.upperInset;
            if(upInset > 0){
                shapeHeight = bSettings.upperHeight;
                shape_width = Mathf.Sqrt(shapeHeight * shapeHeight + upInset * upInset);
                refractionAngle = 90 - Mathf.Atan(upInset / shapeHeight) * 180 / Mathf.PI;

                obstacleForObject = false;

            }

        }

        // With no inset the edge lies flat, blocks objects and gets a small corner bevel.
        if(upInset == 0){
            obstacleForObject = true;
            iSettings.cornerBevel = 0.025f;
        }

        // Half of each corner angle; negative results are moved into the 0–180 range.
        float a1 = 180 - Math.AngleBetweenTwoLines(pct1, pt, pt2) * 0.5f;
        float a2 = Math.AngleBetweenTwoLines(pt, pt2, pt3) * 0.5f;
        if(a1 < 0){
            a1 = 180 + a1;
        }

        if(a2 < 0){
            a2 = 180 + a2;
        }

        float a1Angle = a1 * Mathf.Deg2Rad;
        float a2Angle = a2 * Mathf.Deg2Rad;

        float distance = p2.x - pt.x;
        float distanceY = p2.y - pt.y;

        float angle = Mathf.Atan2(distanceY, distance) * 180 / Mathf.PI;
        float length = Mathf.Sqrt(distance * distance + distanceY * distanceY);
        float height = iSettings.upperHeight + iSettings.bevelHeight + iSettings.baseHeight;


        // The top side runs the full edge length at +width/2. Each end of the bottom side is moved
        // in by width·cot(half-angle): at 45 degrees the cot is 1, so that end is shortened by one
        // width.
        Vector3 shapeP1 = new Vector3(-length * 0.5f, shape_width * 0.5f, height * 0.5f);
        Vector3[] points = new Vector3[4];
        points[0] = shapeP1;
        points[1] = new Vector3(shapeP1.x+length, shapeP1.y, shapeP1.z);
        points[2] = new Vector3(shapeP1.x+length-(1 / Mathf.Tan(a2Angle)) * shape_width, shapeP1.y- shape_width, shapeP1.z);
        points[3] = new Vector3(shapeP1.x-(1 / Mathf.Tan(a1Angle)) * shape_width, shapeP1.y- shape_width, shapeP1.z);

        float refractAngle = (angle + 90) * Mathf.Deg2Rad;

        // Puts the shape at the edge midpoint, moved half a width against the edge normal. For a
        // horizontal edge (angle 0) that lowers y by width/2.
        Vector2 shapePosition = new Vector2(((pt.x+pt2.x) * 0.5f - Mathf.Cos(refractAngle) * shape_width * 0.5f), (pt.y+pt2.y) * 0.5f - Mathf.Sin(refractAngle) * shape_width * 0.5f);

        Init(controller, boundaryShape, parent, points, shapePosition, angle, MoveableRotateType.DoNotRotate);

        // On a slope, the shape child is lifted and tilted about x by the slope angle.
        if(refractionAngle != 0)
        {
            //Fix position to normal
            _shape.shape.transform.localPosition = new Vector3(0, shape_width * 0.5f - upInset * 0.5f, bSettings.bevelHeight + shapeHeight * 0.5f);
            _shape.shape.transform.localRotation = Quaternion.Euler(refractionAngle, 0, 0);

        }
        
        // Shadows stay off while the edge is attached; Detach turns them back on.
        _shape.meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    }

    protected override void Update()
    {
        base.Update();

        if(isDebugMode){
            int index2 = 0;
            int len = _shape.shapePoints.Length;
            for(int i = 0; i < len; i ++)
            {
                index2 = (i+1)%len;
                Debug.DrawLine(new Vector3(_shape.shapePoints[i].x, _shape.shapePoints[i].y, transform.position.z), new Vector3(_shape.shapePoints[index2].x, _shape.shapePoints[index2].y, transform.position.z), Color.red);
            }
        }
    }


    public override void UpdateSizes()
    {
        base.UpdateSizes();

        if (_shape != null)
        {

             ShapePoint[] shapePoints = _shape.shapePoints;

            // With four or more points, the length is the average of the squared lengths of sides
            // 0–1 and 2–3; otherwise only the first side is used.
            if(shapePoints.Length > 3){
                _lengthSqr = (ShapePoint.DistanceSquared(shapePoints[0], shapePoints[1])
                            + ShapePoint.DistanceSquared(shapePoints[2], shapePoints[3])) * 0.5f;
            }else
            {
            _lengthSqr = (ShapePoint.DistanceSquared(shapePoints[0], shapePoints[1]));
            }
        }
    }

    public override void Detach(){
        _shape.meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
		base.Detach();
    }
    
}
