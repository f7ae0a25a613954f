/*
 * Scales the object once at start so the 692x1024 size, divided by 100 into world units, covers
 * the whole orthographic screen, then disables this component.
 */
using UnityEngine;

public class Background : MonoBehaviour {

    public Vector2 size = new Vector2(692f,1024f); // 692x1024
	public float scaleFactor = 1f;
	
	void Start ()
	{
        float scaleX = size.x / 100.0f / Device.orthoScreenWidth;
        float scaleY = size.y / 100.0f / Device.orthoScreenHeight;
		
		float scale;
		
		if (scaleX < scaleY)
			scale = 1f/scaleX;
		else
			scale = 1f/scaleY;

        scale *= scaleFactor;

        transform.localScale = new Vector3(scale, scale, scale);

        enabled = false;
	}
}
