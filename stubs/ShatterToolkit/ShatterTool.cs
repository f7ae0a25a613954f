// Stand-in for the Shatter Toolkit mesh-splitting asset: splits a mesh by planes into hulls and pieces.
using System.Collections.Generic;
using UnityEngine;

public abstract class UvMapper : MonoBehaviour
{
	// UV for a point of the cut surface (local space).
	public abstract Vector2 Map(Vector3 point, Vector3 planeNormal);
}

public abstract class ColorMapper : MonoBehaviour
{
	public abstract Color Map(Vector3 point, Vector3 planeNormal);
}

// Maps the cut surface onto the texture by local x/y (the fractional part, so the texture repeats).
public class TargetUvMapper : UvMapper
{
	public override Vector2 Map(Vector3 point, Vector3 planeNormal) {
		return new Vector2(point.x - (float)System.Math.Floor(point.x), point.y - (float)System.Math.Floor(point.y));
	}
}

// Plain component here: ShatterTool always places pieces at the root with the world pose.
public class HierarchyHandler : MonoBehaviour { }

public class ShatterTool : MonoBehaviour
{
	public int Cuts = 2;
	public bool FillCut = true, SendPreSplitMessage = true, SendPostSplitMessage = true;
	IHull hull;

	IHull CurrentHull {
		get { if (hull == null) hull = new Hull(GetComponent<MeshFilter>().sharedMesh); return hull; }
	}

	public void SetNewHull(IHull newHull) { hull = newHull; }

	// Splits the current hull by every (world space) plane in turn; only non-empty hulls are returned.
	public void Split(Plane[] planes, out IList<IHull> hulls) {
		var list = new List<IHull> { CurrentHull };
		Matrix4x4 w2l = transform.worldToLocalMatrix;
		foreach (Plane plane in planes) {
			Vector3 n = plane.normal / plane.normal.magnitude, p0 = n * -plane.distance;
			Vector3 u = Hull.Cross(n, Mathf.Abs(n.x) < 0.9f ? new Vector3(1, 0, 0) : new Vector3(0, 1, 0)), v = Hull.Cross(n, u);
			Vector3 lp = w2l.MultiplyPoint(p0), ln = Hull.Cross(w2l.MultiplyPoint(p0 + u) - lp, w2l.MultiplyPoint(p0 + v) - lp);
			ln = ln / (Vector3.Dot(ln, w2l.MultiplyPoint(p0 + n) - lp) < 0f ? -ln.magnitude : ln.magnitude);
			var next = new List<IHull>();
			foreach (IHull h in list) {
				IHull a, b;
				h.Split(lp, ln, FillCut, GetComponent<UvMapper>(), GetComponent<ColorMapper>(), out a, out b);
				if (!a.IsEmpty) next.Add(a);
				if (!b.IsEmpty) next.Add(b);
			}
			list = next;
		}
		hulls = list;
	}

	// Cuts the object with Cuts random planes through the point (normals in the x/y plane) into root-level
	// pieces; PreSplit(planes) and PostSplit(pieces) go to this object, which is then destroyed.
	public void Shatter(Vector3 point) {
		var planes = new Plane[Cuts];
		for (int i = 0; i < Cuts; i++) {
			float a = Random.Range(0f, Mathf.PI * 2f);
			Vector3 n = new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f);
			planes[i] = new Plane { normal = n, distance = -Vector3.Dot(n, point) };
		}
		if (SendPreSplitMessage) gameObject.SendMessage("PreSplit", planes, SendMessageOptions.DontRequireReceiver);
		IList<IHull> hulls;
		Split(planes, out hulls);
		Matrix4x4 m = transform.localToWorldMatrix;
		Vector3 scale = new Vector3(new Vector3(m.m00, m.m10, m.m20).magnitude, new Vector3(m.m01, m.m11, m.m21).magnitude, new Vector3(m.m02, m.m12, m.m22).magnitude);
		var pieces = new GameObject[hulls.Count];
		for (int i = 0; i < pieces.Length; i++) {
			GameObject go = pieces[i] = new GameObject(gameObject.name);
			go.layer = gameObject.layer;
			go.transform.position = transform.position;
			go.transform.rotation = transform.rotation;
			go.transform.localScale = scale;
			go.AddComponent<MeshFilter>().sharedMesh = hulls[i].GetMesh();
			go.AddComponent<MeshRenderer>().sharedMaterials = GetComponent<MeshRenderer>().sharedMaterials;
			ShatterTool tool = go.AddComponent<ShatterTool>();
			tool.Cuts = Cuts; tool.FillCut = FillCut; tool.SendPreSplitMessage = SendPreSplitMessage; tool.SendPostSplitMessage = SendPostSplitMessage;
			tool.hull = hulls[i];
		}
		if (SendPostSplitMessage) gameObject.SendMessage("PostSplit", pieces, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
