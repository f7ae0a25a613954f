/*
 * Draws a bar as one quad mesh whose right edge follows a percentage. Lowering the percentage
 * trims the quad and throws the cut strip off as a physics piece with a glow copy. Raising it
 * extends the quad and shows a tinted glow over the added strip. Init picks sprite, materials,
 * texture size and offsets by whichever of two reference widths is closer, and builds the four
 * corner points and UVs. CreateSlice, Enlarge and Reset then edit those points and UVs in place.
 * Reset, fired by the game reset event, restores the full bar.
 */
using System;
using UnityEngine;
using Ixtefen;

public class SliceBar : MonoBehaviour {
	public UnityEngine.Vector2 size {
		get {
			return _size;
		}
	}
	protected Vector2 _size = Vector2.zero;
	/// <summary>
	/// The bar starts full at 1, which also makes Reset skip work until the bar has changed.
	/// </summary>
	protected float currentPercentage = 1f;
	/// <summary>
	/// This counter only numbers the names of removed pieces and is zeroed on Reset.
	/// </summary>
	private int removedSliceBarCount;
	
	public GameObject bar;
	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;
	private MeshBuilder meshBuilder;
	private MeshBuilder meshBuilderRemoved;
	
	/// <summary>
	/// This is the fraction of the texture width still shown at 0%, so the bar never shrinks below
	/// it except on the final slash, which uses the other offset.
	/// </summary>
	private float _barOffset;
	private float _barOffsetForLastSlash;
	
	public float barOffsetInWorldPoint;
	public float lastSlashBarOffsetInWorldPoint;
	
	public GameObject bg;
	public Sprite bgSprite_iPhone;
	public Sprite bgSprite_iPad;
	public Material barMaterial_iPhone;
	public Material barMaterial_iPad;
	public Material glowMaterial_iPhone;
	public Material glowMaterial_iPad;
	
	protected Vector2 textureSize;
	/// <summary>
	/// These are the two reference widths used to choose the asset set; both share a height of
	/// 0.28.
	/// </summary>
	private Vector2 textureSize_iPhone = new Vector2 (5.89f, 0.28f);
	private Vector2 textureSize_iPad = new Vector2 (6.82f, 0.28f);

	protected RemovedSliceBar lastRemovedPiece;
	
	private Material glowMaterial;
	
	/// <summary>
	/// With the pivot at 0.5 the quad is centred on the object, and the UV formula in CreateSlice
	/// and Enlarge relies on this.
	/// </summary>
	private Vector2 pivot = new Vector2 (0.5f, 0.5f);

	/// <summary>
	/// This is the horizontal range by which the bottom-right corner trails the top-right one,
	/// giving the cut its slant.
	/// </summary>
	public float sliceOffsetMinX = 0.05f;
	public float sliceOffsetMaxX = 0.1f;

	public Vector3 sliceForceMin = new Vector3(0.25f, 2.5f, -0.5f);
	public Vector3 sliceForceMax = new Vector3(2.5f, 5f, -1.25f);
	public Vector3 sliceTorqueMin = new Vector3(0f, 0f, -15f);
	public Vector3 sliceTorqueMax = new Vector3(0f, 0f, 15f);
	
	protected Vector3[] points;
	
	private Vector2[] uv;
	private Vector3 center;

	protected virtual void Awake () {
		meshFilter = bar.GetComponent<MeshFilter>();
		meshRenderer = bar.GetComponent<MeshRenderer>();
		
		meshBuilder = new MeshBuilder();
		meshBuilderRemoved = new MeshBuilder();
	}
	
	public virtual void Init(float width) {
		Sprite bgSprite = null;
		Material barMaterial = null;
				
		// The set whose reference width is closer wins. A width of 6.0 is 0.11 from 5.89 and 0.82
		// from 6.82, so it takes the 5.89 set.
		if (Mathf.Abs (width - textureSize_iPhone.x) < Mathf.Abs (width - textureSize_iPad.x)) {
			
			bgSprite = bgSprite_iPhone;
			barMaterial = barMaterial_iPhone;
			
			textureSize = textureSize_iPhone;
			glowMaterial = glowMaterial_iPhone;
			
			_barOffset = barOffsetInWorldPoint;
			_barOffsetForLastSlash = lastSlashBarOffsetInWorldPoint;
			
		}
		else {
			
			bgSprite = bgSprite_iPad;
			barMaterial = barMaterial_iPad;
			
			textureSize = textureSize_iPad;
			glowMaterial = glowMaterial_iPad;
			
			// Offsets are given for the 5.89 width, so the wider set scales them by 5.89/6.82,
			// about 0.864.
			_barOffset = textureSize_iPhone.x / textureSize_iPad.x * barOffsetInWorldPoint;
			_barOffsetForLastSlash = textureSize_iPhone.x / textureSize_iPad.x * lastSlashBarOffsetInWorldPoint;
		}
		
		bg.GetComponent<SpriteRenderer>().sprite = bgSprite;
		bar.GetComponent<MeshRenderer>().material = barMaterial;
		
		float scale = width / bgSprite.bounds.size.x;
		// Within 5% the bar keeps its native size. For example, a 5.89 sprite asked for 6.0 gives
		// 1.019 and is not scaled.
		if (Mathf.Abs(1f - scale) <= 0.05f) {
			// if the difference is that small, we scale nothing
			scale = 1f;
		}
		else {
			// we just scale the width
			transform.localScale = new Vector3(scale, 1f, 1f);	
		}
		_size = (Vector2) bgSprite.bounds.size * scale;
		
		// Offsets are divided by the scale to undo the horizontal stretch; with scale 1.1 an
		// offset of 0.1 becomes about 0.0909.
		if (_barOffset > 0f) {
			_barOffset /= scale;
		}
		if (_barOffsetForLastSlash > 0f) {
			_barOffsetForLastSlash /= scale;
		}
		
		// The corners start at the bottom-left and go clockwise: bottom-left, top-left, top-right,
		// bottom-right, with UVs in the same order.
		center = new Vector3(-textureSize.x * pivot.x, -textureSize.y * pivot.x, 0f);
		points = new Vector3[4];
		points[0] = center;
		points[1] = new Vector3(center.x, center.y + textureSize.y, 0f);
		points[2] = new Vector3(center.x + textureSize.x, center.y + textureSize.y, 0f);
		points[3] = new Vector3(center.x + textureSize.x, center.y, 0f);
		
		uv = new Vector2[4] {
			Vector2.zero,
			new Vector2(0f, 1f),
			new Vector2(1f, 1f),
			new Vector2(1f, 0f)
		};
		
		UpdateShape(meshBuilder);
		meshFilter.sharedMesh = meshBuilder.CreateMesh();
	}
	
	public virtual void SetPercentage(float percentage, float slicePower) {
		// Negative values are treated as 0, and an unchanged value returns early so no piece is
		// made.
		if (percentage < 0) percentage = 0;
		if (currentPercentage == percentage) return;
		
		// A drop in percentage cuts a piece off; a rise extends the bar.
		if (currentPercentage > percentage) {
			CreateSlice(percentage, slicePower);
		}
		else {
			Enlarge(percentage);
		}
		
		currentPercentage = percentage;
	}
	
	protected RemovedSliceBar CreateSlice (float percentage, float slicePower) {
		
		// The old right corners and UVs are copied before being overwritten because the removed
		// strip spans from the new edge back to the old one.
		Vector3 point2 = points[2];
		Vector3 point3 = points[3];
		
		Vector2 uv2 = uv[2];
		Vector2 uv3 = uv[3];
		
		// Resize the mesh
		float barOffset = (percentage > 0f) ? _barOffset : _barOffsetForLastSlash;
		
		// With width 5.89, offset 0.1 and 50%, the kept fraction is 0.1 + 0.9 × 0.5 = 0.55, so the
		// top-right corner lands at −2.945 + 3.2395 = 0.2945.
		float point2x = center.x + textureSize.x * (barOffset + (1f - barOffset) * percentage);
		// The bottom corner trails the top one by a random slant. It is never placed right of its
		// previous spot, nor left of the offset floor.
		float point3x = Mathf.Min(point2x - UnityEngine.Random.Range(sliceOffsetMinX, sliceOffsetMaxX), points[3].x);
		point3x = Mathf.Max(point3x, center.x + textureSize.x * barOffset);
		
		points[2].x = point2x;
		points[3].x = point3x;
		// Adding 0.5 maps x from −width/2 to width/2 onto UVs 0 to 1, which holds only because the
		// quad is centred.
		uv[2].x = (point2x) / textureSize.x + 0.5f;
		uv[3].x = (point3x) / textureSize.x + 0.5f;
		
		// Unity's MeshFilter.mesh gives an instance of the mesh, and its vertices and UVs are
		// replaced here without rebuilding it.
		meshFilter.mesh.vertices = points;
		meshFilter.mesh.uv = uv;
		
		// Build the removed slice
		meshBuilderRemoved.Clear();
		MeshTools.BuildQuad(meshBuilderRemoved, points[3], points[2], point2, point3, uv[3], uv[2], uv2, uv3);
		Mesh removedSliceMesh = meshBuilderRemoved.CreateMesh();

		GameObject removedGameObject = new GameObject("RemovedSliceBar_" + removedSliceBarCount);
		removedGameObject.layer = gameObject.layer;
		
		RemovedSliceBar removedSlice = removedGameObject.AddComponent<RemovedSliceBar>();
		// The piece reuses the bar's material, so it looks like the strip that was cut.
		removedSlice.Init(removedSliceMesh, meshRenderer.material);

		Vector3 fiPos = transform.position;
		// The piece is offset by −0.1 in z from the bar; the glow below is not.
		fiPos.z -= 0.1f;
		Transform removedTransform = removedGameObject.transform;
		removedTransform.position = fiPos;
		removedTransform.localScale = transform.localScale;

		// Mathf.Lerp clamps slicePower to the 0 to 1 range. With the default limits, 0.5 gives a
		// force of (1.375, 3.75, −0.875).
		removedSlice.rigidbody.AddForce (new Vector3(
			Mathf.Lerp( sliceForceMin.x, sliceForceMax.x, slicePower),
			Mathf.Lerp( sliceForceMin.y, sliceForceMax.y, slicePower),
			Mathf.Lerp( sliceForceMin.z, sliceForceMax.z, slicePower)
		), ForceMode.Impulse);
		// With the default limits the spin runs from −15 to 15 on z, so a power of 0.5 gives no
		// spin.
		removedSlice.rigidbody.AddTorque (new Vector3(
			Mathf.Lerp( sliceTorqueMin.x, sliceTorqueMax.x, slicePower),
			Mathf.Lerp( sliceTorqueMin.y, sliceTorqueMax.y, slicePower),
			Mathf.Lerp( sliceTorqueMin.z, sliceTorqueMax.z, slicePower)
		), ForceMode.Impulse);

		// Glow removedPiece
		GameObject glowGameObject = new GameObject("RemovedSliceBarGlow_" + removedSliceBarCount);
		glowGameObject.layer = gameObject.layer;
		
		RemovedSliceBarGlow removedSliceGlow = glowGameObject.AddComponent<RemovedSliceBarGlow>();
		removedSliceGlow.Init(removedSliceMesh, glowMaterial);
		
		Transform glowTransform = glowGameObject.transform;
		glowTransform.position = transform.position;
		glowTransform.localScale = transform.localScale;

		removedSliceBarCount++;
		
		return removedSlice;
	}
	
	protected void Enlarge (float percentage) {
				
		Vector3 point2 = points[2];
		Vector3 point3 = points[3];
		
		Vector2 uv2 = uv[2];
		Vector2 uv3 = uv[3];
		
		// Resize the mesh
		float point2x = center.x + textureSize.x * (_barOffset + (1f - _barOffset) * percentage);
		// Below 100% the edge keeps a slant; at 100% both right corners meet, leaving a straight
		// end.
		float point3x = (percentage < 1f) ? point2x - UnityEngine.Random.Range(sliceOffsetMinX, sliceOffsetMaxX) : point2x;
		
		points[2].x = point2x;
		points[3].x = point3x;
		uv[2].x = point2x / textureSize.x + 0.5f;
		uv[3].x = point3x / textureSize.x + 0.5f;
		
		meshFilter.mesh.vertices = points;
		meshFilter.mesh.uv = uv;

		// Build the added slice
		meshBuilderRemoved.Clear();
		// The quad runs from the old edge to the new one, the reverse of the strip cut off in
		// CreateSlice.
		MeshTools.BuildQuad(meshBuilderRemoved, point3, point2, points[2], points[3], uv3, uv2, uv[2], uv[3]);
		Mesh removedSliceMesh = meshBuilderRemoved.CreateMesh();
		
		// Glow the added piece
		GameObject glowGameObject = new GameObject("EnlargedSliceBarGlow");
		glowGameObject.layer = gameObject.layer;
		
		RemovedSliceBarGlow removedSliceGlow = glowGameObject.AddComponent<RemovedSliceBarGlow>();
		removedSliceGlow.Init(removedSliceMesh, glowMaterial);
		// The tint sets an enlarged strip's glow apart from the glow of a cut.
		removedSliceGlow.renderer.material.color = new Color(1f, 0.988f, 0.666f);

		Transform glowTransform = glowGameObject.transform;
		glowTransform.position = transform.position;
		glowTransform.localScale = transform.localScale;
	}
	
	private void UpdateShape(MeshBuilder meshBuilder) {
		MeshTools.BuildQuad(meshBuilder, points[0], points[1], points[2], points[3], uv[0], uv[1], uv[2], uv[3]);
	}
	
	protected virtual void Reset() {
		// If the bar is already at 100% the mesh is left as it is.
		if (currentPercentage == 1) return;
		
		currentPercentage = 1f;
		removedSliceBarCount = 0;
		meshBuilder.Clear();
		
		// Both right corners return to the full width, with UV x set to 1.
		points[2].x = points[3].x = center.x + textureSize.x;
		uv[2].x = uv[3].x = 1f;
		
		UpdateShape(meshBuilder);
		meshFilter.sharedMesh = meshBuilder.CreateMesh();
	}
	
	void OnEnable () {
		// Each enable subscribes Reset once, and OnDisable and OnDestroy both remove it.
		EventManager.OnGameReset += Reset;
	}
	
	void OnDisable () {
		UnregisterEvents();
	}
	
	void OnDestroy () {
		UnregisterEvents();
	}
	
	void UnregisterEvents () {
		EventManager.OnGameReset -= Reset;
	}
}
