/*
 * Swings the camera around the origin by up to maxAngleX degrees in proportion to ratioX, then
 * aims it back at the origin.
 */
using UnityEngine;

public class CameraRotater : MonoBehaviour
{
    public float maxAngleX = 25;
    public float maxAngleY = 20;

    private Vector3 camWorldPosition = new Vector3(0, 0, -10);

    public void Rotate(float ratioX)
    {
        var ang = -ratioX * maxAngleX;
        transform.position = Vector3.RotateTowards(camWorldPosition, new Vector3(1, 0, 0), ang * Mathf.Deg2Rad, 0);
        transform.LookAt(Vector3.zero);
    }
}
