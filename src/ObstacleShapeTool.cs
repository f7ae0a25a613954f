/*
 * Builds the mesh for a chamfered, trapezoid-shaped obstacle and its four-corner outline. The top
 * face runs from edge n2-n3, of the given length, back across the width in y. Its two slanted
 * sides are set by leftAngle and rightAngle. Height extrudes the faces down in z, and radiusWidth
 * and radiusHeight add an inset chamfer ring before the bottom face.
 */
using UnityEngine;
using Ixtefen;
using miraTo;

internal static class ObstacleShapeTool
{
	public static void Make(float length, float width, float height, float radiusWidth, float radiusHeight, float leftAngle, float rightAngle, Vector3 pivot, out Mesh mesh, out ShapePoint[] shapePoints)
	{
		MeshBuilder builder	= new MeshBuilder();

        // update invalid angles (negetives angle converted to positive)
        if (leftAngle < 0f) leftAngle = 180f + leftAngle;
        // Same handling as for the left angle: a negative angle is counted from the other side, so
        // -60 becomes 120.
        if (rightAngle < 0f) rightAngle = 180f + rightAngle;

        /// get angles in radian
        //------------------------------------
        float leftAngleRad = leftAngle * Mathf.Deg2Rad;
        float rightAngleRad = rightAngle * Mathf.Deg2Rad;
        //------------------------------------

        /// nodes
        //------------------------------------
        // top
        Vector3 n1 = new Vector3(-length * pivot.x, width * pivot.y, (height + radiusHeight) * pivot.z);
        // n1 and n2 are offset from the origin by the pivot fractions. Example: pivot (0.5, 0.5,
        // 0.5) puts them at (-length/2, width/2, (height+radiusHeight)/2).
        Vector3 n2 = n1;
        Vector3 n3 = new Vector3(n1.x + length, n1.y, n1.z);
        // The side moves in x by the cotangent of its angle times width. Example: width 1 and
        // rightAngle 45 give n4.x = n3.x - 1; an angle of 90 gives a straight side.
        Vector3 n4 = new Vector3(n1.x + length - ((1/Mathf.Tan(rightAngleRad))*width), n1.y - width, n1.z);
        Vector3 n5 = new Vector3(n1.x - ((1 / Mathf.Tan(leftAngleRad)) * width), n1.y - width, n1.z);

        // botton
        Vector3 nb1 = new Vector3(n2.x, n2.y, n2.z - height);
        Vector3 nb2 = new Vector3(n3.x, n3.y, n3.z - height);
        Vector3 nb3 = new Vector3(n4.x, n4.y, n4.z - height);
        Vector3 nb4 = new Vector3(n5.x, n5.y, n5.z - height);
        //------------------------------------

        /// ROUND CORNERS
        //------------------------------------
        float leftAngleRad_sup = (180f - leftAngle) * 0.5f * Mathf.Deg2Rad;
        float rightAngleRad_half = rightAngleRad * 0.5f;

        float rightAngleRad_sup = (180f - rightAngle) * 0.5f * Mathf.Deg2Rad;
        float leftAngleRad_half = leftAngleRad * 0.5f;

        // top edge corners
        Vector3 l0 = new Vector3(nb1.x + ((1 / Mathf.Tan(leftAngleRad_sup)) * radiusWidth), nb1.y - radiusWidth, nb1.z - radiusHeight);
        Vector3 l1 = new Vector3(nb2.x - ((1 / Mathf.Tan(rightAngleRad_half)) * radiusWidth), nb2.y - radiusWidth, nb2.z - radiusHeight);

        // bottom edge corners
        Vector3 l2 = new Vector3(nb3.x - ((1 / Mathf.Tan(rightAngleRad_sup)) * radiusWidth), nb3.y + radiusWidth, nb3.z - radiusHeight);
        Vector3 l3 = new Vector3(nb4.x + ((1 / Mathf.Tan(leftAngleRad_half)) * radiusWidth), nb4.y + radiusWidth, nb4.z - radiusHeight);
        //------------------------------------

        MeshTools.BuildQuad(builder, n5, n4, n3, n2);

        // Together with the quad before it, the faces are: top, four extruded sides, four chamfer
        // strips and the bottom face, ten quads in all.
        MeshTools.BuildQuad(builder, n2, n3, nb2, nb1);

        MeshTools.BuildQuad(builder, nb1, nb2, l1, l0);

        MeshTools.BuildQuad(builder, n3, n4, nb3, nb2);

        MeshTools.BuildQuad(builder, nb2, nb3, l2, l1);

        MeshTools.BuildQuad(builder, n4, n5, nb4, nb3);

        MeshTools.BuildQuad(builder, nb3, nb4, l3, l2);

        MeshTools.BuildQuad(builder, n5, n2, nb1, nb4);

        MeshTools.BuildQuad(builder, nb4, nb1, l0, l3);

        MeshTools.BuildQuad(builder, l0, l1, l2, l3);

        // The outline holds only the top face corners in the order n2, n3, n4, n5, all typed Iron
        // and indexed 0 to 3.
        shapePoints = new ShapePoint[]{
                new ShapePoint(n2.x, n2.y, ShapePointType.Iron, 0,0),
                new ShapePoint(n3.x, n3.y, ShapePointType.Iron, 1,0),
                new ShapePoint(n4.x, n4.y, ShapePointType.Iron, 2,0),      
                new ShapePoint(n5.x, n5.y, ShapePointType.Iron, 3,0),
            };

		mesh = builder.CreateMesh();
	}
	
}
