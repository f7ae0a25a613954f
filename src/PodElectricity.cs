/*
 * Stretches a beam mesh between two points in its parent's local plane. Init fixes the beam's z,
 * measures the mesh's length at unit scale and hides it. SetPoints then centres, rotates and
 * scales the beam so it spans the two points.
 */
using UnityEngine;
using miraTo;

public class PodElectricity : MonoBehaviour
{
	#region Variables
	// Inspector Assignement
	[Header("Linked Objects")]
	public MeshRenderer meshRenderer;


	// Properties
	private Vector3[] _points = new Vector3[2];
	public Vector3[] points { get { return this._points; } }


	// Private
	private float _z;
	private Vector3 localPosition = Vector3.zero;
	private float length;
	#endregion





	// ** Methods: Init
	// ================================================
	#region Methods: Init
	public void Init(ElectricPod pod, Transform parent, float z)
	{
		// One z is shared by the object's position, both stored points and world conversion.
		localPosition.z = this._points[0].z = this._points[1].z = this._z = z;
		// The renderer's bounds height at Init is taken as the beam's length at scale 1.
		length = meshRenderer.bounds.size.y;


		name = "Pod Electricity #" + pod.id;
		transform.parent = parent;

		SetActive(false);
	}
	#endregion




	// ** Methods: Points
	// ================================================
	#region Methods: Points
	public void SetPoints(Vector2 point1, Vector2 point2)
	{
		_points[0].x = point1.x;
		_points[0].y = point1.y;

		_points[1].x = point2.x;
		_points[1].y = point2.y;



		// LOCAL POSITION
		localPosition.x = (point1.x + point2.x) * 0.5f;
		localPosition.y = (point1.y + point2.y) * 0.5f;


		// ANGLE & SCALE
		float scale = Vector2.Distance(point1, point2) / length;
		transform.localPosition = localPosition;
		// Turns the beam so its y axis lies along the line between the points.
		transform.localRotation = Quaternion.Euler(0, 0, Math.Angle2D(1, 0, point1.x - point2.x, point1.y - point2.y) + 90);
		// Example: distance 2 and length 1 give a scale of 2, and a width of max(0.5, 1.7) = 1.7;
		// short beams never get thinner than 0.5.
		transform.localScale = new Vector3(Mathf.Max(0.5f, scale * 0.85f), scale, scale);
	}
	#endregion



	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}



	public void Kill()
	{
		Destroy(gameObject);
	}



	public Vector3 ConvertLocalPointToWorldPoint(Vector2 point)
	{
		// Maps a 2D point at the beam's z through the parent's transform into world space.
		return transform.parent.localToWorldMatrix.MultiplyPoint3x4(new Vector3(point.x, point.y, _z));
	}
}
