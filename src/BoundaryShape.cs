/*
 * Builds and manages the sliceable play shape from level data. Init turns the level's points into
 * ShapePoints, picks materials by quality level and demo flag, and lets the base class build the
 * mesh. Outside demo mode it then bakes the border, decals and object paths into the top
 * material's texture, and records the area and camera distance. CreateSlice cuts the outline,
 * spawns a RemovedShape with physics impulses, carries decoratives along and records history.
 * GetBackRemovedPiece walks that history back and animates a RegeneratedShape in, and its finish
 * callback reloads the mesh snapshot. All of these read and replace the shared _shapePoints,
 * _currentArea, regenerated and lastSnapShot state.
 */
using System.Collections.Generic;
using Ixtefen;
using UnityEngine;
using Vectrosity;
using miraTo;

//This is the class for the shape that the player draws his or her lines on.
public class BoundaryShape : DynamicShape
{
    /// <summary>
    /// Spline sampling density: DrawPath multiplies a path's length by this to get its segment
    /// count, so a path 3.2 units long gets 32 segments and 33 line points.
    /// </summary>
    private const int PATH_NUMBER_OF_SEGMENT_PER_UNIT = 10;
    /// <summary>
    /// Line width used when saw star, obstacle and electric pod paths are baked into the shape
    /// texture.
    /// </summary>
    private const float OBJECT_PATH_WIDTH = 12;
    /// <summary>
    /// Rotate turns the shape about Y by ratio times this, so ratio 1 gives 7.5 degrees and -0.5
    /// gives -3.75.
    /// </summary>
    private const float MAX_ROTATE_ANGLE = 7.5f;

    /// <summary>
    /// Collider kind that Init passes to AddCollider; it is static, so every instance shares it.
    /// </summary>
    public static ShapeColliderType shapeColliderType = ShapeColliderType.MeshCollider;
    /// <summary>
    /// Collider kind handed to each RemovedShape that CreateSlice spawns.
    /// </summary>
    public static ShapeColliderType removedShapeColliderType = ShapeColliderType.MeshCollider;

	/// <summary>
	/// Copy of frontZ taken right after the base Init has built the mesh; debug lines, decal depth
	/// and regeneration fx depth read it.
	/// </summary>
	private float _frontZ;
	/// <summary>
	/// Adds the mesh's upper, bevel and base heights, scales the sum by local Z and negates it;
	/// heights 0.2, 0.1 and 0.3 at scale 1 give -0.6.
	/// </summary>
	public float frontZ { get { return -(_meshCreator.settings.upperHeight + _meshCreator.settings.bevelHeight + _meshCreator.settings.baseHeight) * transform.localScale.z; } }
	
	/// <summary>
	/// Recomputed from _shapePoints after every slice and every undo, and set back to _originalArea
	/// on game reset.
	/// </summary>
	private float _currentArea;
	/// <summary> The percentage of the area to the original area. Used for determining game completion. </summary>
    public float areaPercentage { get { return _currentArea / _originalArea; } }
	/// <summary> The current area of the shape. </summary>
    public float currentArea { get { return _currentArea; } }
    
	/// <summary>
	/// Appended to each removed shape's GameObject name so the names differ; it goes back to 0 on
	/// game reset.
	/// </summary>
	private int removedShapeIndex = 0;
	
	/// <summary>
	/// Absolute Z gap between the perspective camera and frontZ; only non-demo shapes set it.
	/// </summary>
	private float _distanceFromCamera;
	public float distanceFromCamera { get { return _distanceFromCamera; } }

	public Bounds bounds { get { return _meshRenderer.bounds; } }
    
	/// <summary>
	/// Starting outline; Reset rebuilds the shape from it and EnableHistory seeds the history with
	/// it.
	/// </summary>
	private ShapePoint[] originalShapePoints;

	private float _originalArea;
	/// <summary> The original area of the shape. </summary>
	public float originalArea { get { return _originalArea; } }

	/// <summary>
	/// When true, Update draws the outline each frame with Debug.DrawLine.
	/// </summary>
	[System.NonSerialized]
	public bool isDebugMode = false;

	private LevelData levelData;
	
	private List<Decal> _decals = null;
	/// <summary> List of Decal gameObjects on the boundary shape. </summary>
	public List<Decal> decals { get { return _decals; } }
	
	private List<DecorativeObject> _decoratives = null;
    /// <summary> List of decorative objects on the boundary shape. </summary>
	public List<DecorativeObject> decoratives { get { return _decoratives; } }

    private GameController gameController;
    private AssetManager assetManager;

    /// <summary>
    /// Stays null until EnableHistory runs, so cuts made before then are not recorded and
    /// GetBackRemovedPiece returns false.
    /// </summary>
    private BoundaryShapeHistory history;

    private MeshCreatorSettings _meshSettings;
    public MeshCreatorSettings meshSettings { get { return _meshSettings; } }

	/// <summary>
	/// Piece being animated back in by GetBackRemovedPiece; while it is set, further undo is
	/// refused.
	/// </summary>
	private RegeneratedShape regenerated;
    /// <summary>
    /// Instantiated on first use by ShowRegenerationAnim and reused afterwards.
    /// </summary>
    private ShapeRegeneraionFx regFx;
    /// <summary>
    /// Added by the first Shake call.
    /// </summary>
    private Shake _shake;

	private Transform _starContainer;
	public Transform starContainer { get { return _starContainer; } }

	private Transform _obstacleContainer;
	public Transform obstacleContainer { get { return _obstacleContainer; } }

	private Transform _ironEdgeContainer;
	public Transform ironEdgeContainer { get { return _ironEdgeContainer; } }

	private Transform _othersContainer;
	public Transform othersContainer { get { return _othersContainer; } }

	private Transform _decalContainer;
	public Transform decalContainer { get { return _decalContainer; } }

	private Transform _decorativeContainer;
	public Transform decorativeContainer { get { return _decorativeContainer; } }

    private Transform _fxContainer;
    public Transform fxContainer { get { return _fxContainer; } }

    /// <summary>
    /// Static, so the path end cap is registered with Vectrosity once per run, using the decal
    /// colour of the first non-demo shape that initialises.
    /// </summary>
    private static bool isLineCapInit;
    /// <summary>
    /// Slot 0 is the top material that gets the baked texture, slot 1 the inside material, and slot
    /// 2 a top copy that keeps the plain texture. In demo mode all three slots hold one instance,
    /// and Dispose relies on that.
    /// </summary>
    private Material[] mats;
    /// <summary>
    /// Snapshot loaded twice: with false when an undo starts and with true when the regeneration
    /// animation finishes.
    /// </summary>
    private MeshCreator.MeshSnapShot lastSnapShot;

    /// <summary>
    /// In demo mode this skips texture loading, path baking, the collider, decoratives, area and
    /// camera distance, so _originalArea stays 0.
    /// </summary>
    public void Init(GameController controller, AssetManager anAssetManager, LevelData aLevelData, bool isDemo = false)
	{
        gameController = controller;
        assetManager = anAssetManager;
        levelData = aLevelData;

        var shapeData = levelData.shape;
		var shapeSettings = DataManager.Instance.GetShapeSettings(shapeData.presetId);

        _meshSettings = shapeData.meshSettings;

        // Each level point becomes a ShapePoint that keeps its type and its index in the level
        // list.
        var points = shapeData.points;
		var shapePoints = new ShapePoint[points.Count];
		for (int i = 0; i < points.Count; i++)
		{
			var point = points[i].point;
			shapePoints[i] = new ShapePoint(point.x, point.y, points[i].type, i, 0);
		}
		// Clone gives a separate array, so the array kept here is not the one passed on to the
		// base Init.
		originalShapePoints = (ShapePoint[])shapePoints.Clone();

		Texture mainTexture = null;
        // Below high quality, "-Low" is appended to every material name used here, so each of
        // those materials needs a low variant asset.
        string materialQuality = QualityManager.qualitySettings.materialQuality == QualityManager.QualityLevel.High ? string.Empty : "-Low";
        var topMaterial = anAssetManager.GetMaterial(shapeSettings.materialName + materialQuality);
		mats = new Material[3];

		if (!isDemo)
		{
            mainTexture = Resources.Load<Texture>("Textures/" + shapeSettings.textureName);

			// realTopMaterial keeps the unmodified texture; mats[0] is a second copy whose texture
			// is replaced by the baked one further down.
			var realTopMaterial = Instantiate(topMaterial);
			realTopMaterial.mainTexture = mainTexture;

			mats[0] = Instantiate(topMaterial);
			mats[1] = anAssetManager.GetMaterial(shapeSettings.insideMaterialName + materialQuality);
			mats[2] = realTopMaterial;
		}
		else
		{
            var material = anAssetManager.GetMaterial(shapeSettings.menuMaterialName + materialQuality);
			// A single instance fills all three slots.
			mats[0] = mats[1] = mats[2] = Instantiate(material);
		}

        // The base Init has to run before frontZ is read, because frontZ reads the MeshCreator
        // settings it sets up.
        Init(shapePoints, mats, meshSettings);
		_frontZ = frontZ;

		// Each child container takes the shape's layer and sits at its origin, so objects placed
		// in it line up with the shape's local space.
		var starContainerGo = new GameObject("Stars");
		starContainerGo.layer = gameObject.layer;
		_starContainer = starContainerGo.transform;
		_starContainer.parent = transform;
		_starContainer.localPosition = Vector3.zero;

        var obstacleContainerGo = new GameObject("Obstacles");
		obstacleContainerGo.layer = gameObject.layer;
		_obstacleContainer = obstacleContainerGo.transform;
		_obstacleContainer.parent = transform;
		_obstacleContainer.localPosition = Vector3.zero;

		var ironEdgeContainerGo = new GameObject("Iron Edges");
		ironEdgeContainerGo.layer = gameObject.layer;
		_ironEdgeContainer = ironEdgeContainerGo.transform;
		_ironEdgeContainer.parent = transform;
		_ironEdgeContainer.localPosition = Vector3.zero;

        var otherContainerGo = new GameObject("Others");
        otherContainerGo.layer = gameObject.layer;
        _othersContainer = otherContainerGo.transform;
        _othersContainer.parent = transform;
        _othersContainer.localPosition = Vector3.zero;

        var fxContainerGo = new GameObject("Fx");
        fxContainerGo.layer = gameObject.layer;
        _fxContainer = fxContainerGo.transform;
        _fxContainer.parent = transform;
        _fxContainer.localPosition = Vector3.zero;

		if (!isDemo)
        {
			// Only the first non-demo shape registers the cap; later shapes reuse it with the
			// first shape's colour.
			if (!isLineCapInit)
			{
				isLineCapInit = true;

				var capMaterial = Instantiate(anAssetManager.GetMaterial("Shape Path Cap"));
				capMaterial.SetColor("_Color", shapeSettings.decalColor);
				VectorLine.SetEndCap("ShapePathEndCap", EndCap.Mirror, capMaterial, new Texture2D[] { anAssetManager.GetTexture2D("Shape Path Cap") });
			}

			var pathMaterial = Instantiate(anAssetManager.GetMaterial("Shape Path"));
			pathMaterial.SetColor("_Color", shapeSettings.decalColor);
			// The baked texture replaces the top texture on mats[0]; pathMaterial can be destroyed
			// right after because the result is already in pixels.
			mats[0].mainTexture = CreateTextureWithPaths(mainTexture, pathMaterial);
			Destroy(pathMaterial);

			// Collider built from the shared mesh the base Init created.
			AddCollider(shapeColliderType, _meshFilter.sharedMesh);

			SetDecoratives();

			// Leaves 25% headroom for the slicing lists; 40 points give a capacity of 50.
			var capacity = (int)(shapePoints.Length * 1.25f);

			// Setup temporary lists which get used during slicing.
			tmpSlicePoints1 = new List<ShapePoint>(capacity);
			tmpSlicePoints2 = new List<ShapePoint>(capacity);
			tmpDistances = new List<float>(capacity);

			// Get the original area of the shape for use with calculating completion percentage.
			_originalArea = _currentArea = Math.ShapeArea(shapePoints);
			
			// Get the distance from the camera to the shape for use with calculating the size of the players line.
			_distanceFromCamera = Mathf.Abs(GameController.cameraPerspective.transform.position.z - frontZ);
		}
    }

    /// <summary>
    /// Draws into a temporary render texture of mainTexture's size. Order: main texture, then
    /// border, then decals, then saw star, obstacle and electric pod paths, so later draws cover
    /// earlier ones. The pixels are then read into a new Texture2D, which the caller owns.
    /// mainTexture must not be null, and only the non-demo path calls this.
    /// </summary>
    private Texture CreateTextureWithPaths(Texture mainTexture, Material pathMaterial)
    {
        int width = mainTexture.width;
		int height = mainTexture.height;

        // Create a new render texture.
        RenderTexture renderTexture = RenderTexture.GetTemporary(width, height);

        // Enable rendering into the render texture.
        RenderTexture.active = renderTexture;

        // Clear render texture.
        GL.Clear(false, true, Color.black);

        // Start rendering.
        GL.PushMatrix();
        // Pixel matrix with y running top to bottom, so the Rect below covers the whole target.
        GL.LoadPixelMatrix(0, width, height, 0);

        // Render the shape texture.
        Graphics.DrawTexture(new Rect(0, 0, width, height), mainTexture);

        // The matrix is popped before the border is drawn, because RenderMesh pushes and loads its
        // own ortho matrix for each later draw.
        GL.PopMatrix();

		// Render borders.
		var shapeData = levelData.shape;
		var borderData = shapeData.border;
		// An id of -1 means the level has no border.
		if (borderData != null && borderData.id != -1)
		{
			RenderBorder(borderData);
		}

        // Render decals.
        var decals = shapeData.decals;
        if (decals != null && decals.Count > 0)
		{
			var dataManager = DataManager.Instance;
			var decalMaterial = assetManager.GetMaterial("Shape Decal");

			foreach (var decal in shapeData.decals)
			{
				// Each decal texture is loaded, drawn with a throwaway material copy, and then
				// released, so neither stays in memory after the bake.
				var decalData = dataManager.shapeDecals[decal.id];
				var decalTexture = Resources.Load<Texture2D>("Decals/" + decalData.textureFilename);
				if (decalTexture != null)
				{
					var material = new Material(decalMaterial);
					material.mainTexture = decalTexture;
                    RenderDecal(material, decal.position, decal.scale, decal.rotation, width, height);
					Destroy(material);
					Resources.UnloadAsset(decalTexture);
				}
			}
		}

        // Render paths to texture.
		var stars = levelData.GetStars(gameController.levelMode);
        if (stars != null)
        {
			foreach (var star in stars)
            {
				if (star.type == StarType.Saw)
				{
					RenderPath(star.pathData, pathMaterial, "ShapePathEndCap", OBJECT_PATH_WIDTH);
				}
            }
        }

		var obstacles = levelData.obstacles;
		if (obstacles != null)
        {
			foreach (var obstacle in obstacles)
            {
				var pathData = obstacle.pathData;
				// Paths with no points are skipped.
				if (pathData != null && pathData.points.Count > 0)
                {
					RenderPath(pathData, pathMaterial, "ShapePathEndCap", OBJECT_PATH_WIDTH);
                }
            }
        }

        var electricPods = levelData.electricPods;
		if (electricPods != null)
        {
			foreach (var electricPod in electricPods)
            {
				var pathData = electricPod.pathData;
				if (pathData != null && pathData.points.Count > 0)
                {
					RenderPath(pathData, pathMaterial, "ShapePathEndCap", OBJECT_PATH_WIDTH);
                }
            }
        }
        
        // Copy the render texture to a texture.
        var bg = new Texture2D(width, height);
        // ReadPixels reads from RenderTexture.active, so it must run before active is cleared;
        // Apply(false) uploads the pixels without building mipmaps.
        bg.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        bg.Apply(false);
        
        // Stop rendering to the texture.
        RenderTexture.active = null;

        // Release the render texture.
        RenderTexture.ReleaseTemporary(renderTexture);

        return bg;
    }

    /// <summary>
    /// Builds a Vectrosity line mesh for the path and draws it into the active target with no extra
    /// offset, unit scale and no rotation. The line's GameObject is destroyed at once, since only
    /// its mesh was needed.
    /// </summary>
    private void RenderPath(PathData pathData, Material material, string endCapName, float width)
    {
		var line = DrawPath(pathData, material, endCapName, width);
		var lineObject = line.vectorObject;
        RenderMesh(line.mesh, lineObject.GetComponent<MeshRenderer>().materials, Vector2.zero, Vector2.one, 0);
        DestroyImmediate(lineObject);
    }

    /// <summary>
    /// Builds a quad centred on the origin at 100 pixels per unit, so a 256x128 texture gives 2.56
    /// by 1.28. The position is divided by the shape texture's size in units; pos.x 5 on a
    /// 1024-wide texture becomes about 0.49, and RenderMesh adds that to the texture offset.
    /// </summary>
    private void RenderDecal(Material material, Vector3 pos, Vector2 scale, float rotation, int shapeTextureWidth, int shapeTextureHeight)
	{
		var decalTexture = material.mainTexture;
        var decalSize = new Vector2(decalTexture.width / 100f, decalTexture.height / 100f);

        var meshBuilder = new MeshBuilder();
        MeshTools.BuildQuad(meshBuilder, new Vector3(-decalSize.x * 0.5f, -decalSize.y * 0.5f, 0), new Vector3(-decalSize.x * 0.5f, decalSize.y * 0.5f, 0),
        					             new Vector3(decalSize.x * 0.5f, decalSize.y * 0.5f, 0), new Vector3(decalSize.x * 0.5f, -decalSize.y * 0.5f, 0),
								         new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0));

        RenderMesh(meshBuilder.CreateMesh(), new Material[] { material }, 
                   new Vector2(pos.x / (shapeTextureWidth / 100.0f), pos.y / (shapeTextureHeight / 100.0f)), scale, 
                   rotation);
	}

    /// <summary>
    /// Draws the border texture along the current outline as a closed line borderData.size wide,
    /// faded by borderData.alpha. If the data or the texture is missing, it logs an error and draws
    /// nothing.
    /// </summary>
    private void RenderBorder(LevelBorderData borderData)
	{
		var dataManager = DataManager.Instance;
		
		var decalData = dataManager.shapeBorders[borderData.id];
        if (decalData == null)
        {
            Debug.LogError("Decal Data not found!");
            return;
        }

        var decalTexture = Resources.Load<Texture2D>("Borders/" + decalData.textureFilename);
        if (decalTexture == null)
        {
            Debug.LogError("Border Texture not found!");
            return;
        }

        var decalMaterial = assetManager.GetMaterial("Shape Decal");
        var material = new Material(decalMaterial);
        material.mainTexture = decalTexture;

        var count = _shapePoints.Length;
        // One extra point repeats the first, so the line returns to its start.
        var points = new Vector3[count + 1];
        for (var i = 0; i < count; i++)
        {
            points[i] = new Vector3(_shapePoints[i].x, _shapePoints[i].y, 0);
        }
        points[count] = points[0];

		// Null material and no cap, no spline, closed; the border material is given to RenderMesh
		// instead.
		var line = DrawPath(points, null, null, borderData.size, false, true);
        RenderMesh(line.mesh, new Material[] { material }, Vector2.zero, Vector2.one, 0, borderData.alpha);
        Destroy(material);

        Resources.UnloadAsset(decalTexture);
        DestroyImmediate(line.vectorObject);
    }

	/// <summary>
	/// Immediate-mode draw into the current target. Vertices pass through a TRS built from
	/// MeshCreator's texture scale and total texture offset plus the caller's offset and per-axis
	/// scale, so mesh coordinates land where the shape's UVs sample. Each submesh uses the material
	/// at the same index, so materials needs at least subMeshCount entries.
	/// </summary>
	private void RenderMesh(Mesh mesh, Material[] materials, Vector2 offset, Vector2 scale, float rotation, float alpha = 1)
    {
        GL.PushMatrix();
        GL.LoadIdentity();
        GL.LoadOrtho();

        var tex_scale = _meshCreator.textureScale;
        var tex_offset = _meshCreator.totalTextureOffset;
        tex_offset.x += offset.x;
        tex_offset.y += offset.y;

        // With texture scale 0.1, offset (0.5, 0.5), caller scale (2, 2) and no rotation, mesh
        // point (1, 1) maps to (0.7, 0.7). The z of 0.5 stays inside LoadOrtho's depth range.
        var matrix = Matrix4x4.TRS(new Vector3(tex_offset.x, tex_offset.y, 0.5f), Quaternion.Euler(0, 0, rotation), new Vector3(tex_scale * scale.x, tex_scale * scale.y, tex_scale)); 
        GL.MultMatrix(matrix);

        // Draw triangles and sets uv maps and vertex coords. 
        var vertices = mesh.vertices;
        var colors = mesh.colors;
        var uv = mesh.uv;
        for (var j = 0; j < mesh.subMeshCount; j++)
        {
            materials[j].SetPass(0);

            GL.Begin(GL.TRIANGLES);
            var triangles = mesh.GetTriangles(j);
            for (var i = 0; i < triangles.Length; i++)
            {
                var index = triangles[i];
                var vertex = vertices[index];
                var uv_ = uv[index];
                // alpha multiplies every channel of the colour, so 0.5 halves RGB as well as A.
                GL.Color(i < colors.Length ? colors[i] * alpha : Color.white * alpha);
                GL.TexCoord2 (uv_.x, uv_.y);
                GL.Vertex3 (vertex.x, vertex.y, vertex.z);
            }
            GL.End();
        }

        GL.PopMatrix();
    }

	protected override void Update()
	{
		if (isDebugMode)
		{
			var nextIndex = 0;
        	var count = _shapePoints.Length;
			for (var i = 0; i < count; i++)
			{
				// Wraps the last point back to the first, so the closing edge is drawn too.
				nextIndex = (i + 1) % count;
				Debug.DrawLine(new Vector3(_shapePoints[i].x, _shapePoints[i].y, _frontZ), new Vector3(_shapePoints[nextIndex].x, _shapePoints[nextIndex].y, _frontZ), Color.green);
			}
		}
	}
	
    /// <summary> Creates two new shapes, removing a triangle from the current shape. </summary>
	public RemovedShape CreateSlice(Vector2 point1, Vector2 point2, 
                                 ref ShapePoint[] shapePoints1, ref ShapePoint[] shapePoints2, 
								 bool firstShapeRemaining, Vector3 splitForce, Vector3 splitTorque, Vector3 removedShapeOffset, Plane[] slicePlanes, bool usingFirstShape, bool firstShapeIsToTheRightOfCut)
	{
		// The boundary takes shapePoints1 as its outline before CutShape runs; shapePoints2
		// describes the piece that is removed.
		_shapePoints = shapePoints1;

		CutShape(shapePoints1, shapePoints2, point1, point2, usingFirstShape, firstShapeIsToTheRightOfCut);
		
		// Update the current PolygonCollider.
        UpdateCollider();

        _currentArea = Math.ShapeArea(_shapePoints);
		
		// Create the new removed shape using the split shape's points and a body mass based on the area of the split shape.
		if (regenerated != null)
        {
			// Cutting during a regeneration destroys the animating piece and clears the reference,
			// so undo is allowed again.
			Destroy(regenerated.gameObject);
            regenerated = null;
        }

        var removedShapeGo = new GameObject("Shape_Removed_" + removedShapeIndex);
        var removedShape = removedShapeGo.AddComponent<RemovedShape>();
        // The removed piece shares this shape's mesh settings and MeshCreator; it is then offset
        // and launched with impulse force and torque.
        removedShape.Init(shapePoints2, this, _meshSettings, _meshCreator, removedShapeColliderType);
        removedShape.transform.Translate(removedShapeOffset);
		removedShape.rigidbody.AddForce(splitForce, ForceMode.Impulse);
		removedShape.rigidbody.AddTorque(splitTorque, ForceMode.Impulse);

        removedShapeIndex++;

		// Decoratives are handled after the removed shape exists, so they can be parented to it.
		SliceObjectsOnShape(point1, point2, shapePoints2, removedShape, splitForce, splitTorque, removedShapeOffset, slicePlanes);
		
		// add to history list.
		if (history != null)
		{
			// Records the outline and mesh snapshot after the cut, plus the cut line; the removed
			// piece's points are stored as null.
			history.AddBoundaryShapeHistory(shapePoints1, _meshCreator.GetSnapShot());
			history.AddRemovedShapeHistory(null, point1, point2, firstShapeRemaining, firstShapeIsToTheRightOfCut);
		}

		return removedShape;
	}

	public bool MeshDoesAllowCut(Vector3 slashPoint1, Vector3 slashPoint2, bool usingFirstShape, bool firstShapeIsToTheRightOfCut)
	{
		return _meshCreator.DoesAllowCut(slashPoint1, slashPoint2, usingFirstShape, firstShapeIsToTheRightOfCut);
	}

	/// <summary> Removes objects on the removed half of a cut shape making it appear they were removed along with the shape </summary>
	private void SliceObjectsOnShape(Vector2 slicePoint1, Vector2 slicePoint2, ShapePoint[] removedShapePoint, RemovedShape removedShape, Vector3 baseForce, Vector3 baseTorque, Vector3 removedShapeOffset, Plane[] slicePlanes)
    {
		// A decorative the cut line passes through is moved by the offset and kicked; if the slice
		// produced a cut-off part, that part gets a Remover, a BoxCollider and an impulsed
		// Rigidbody. A decorative whose position lies inside the removed outline moves with the
		// piece instead.
		if (_decoratives != null && _decoratives.Count > 0)
		{
			var force = baseForce.magnitude;
			DecorativeObject decorative = null;
			GameObject slicedDecorativeGo = null;

			for (var i = 0; i < _decoratives.Count; i++)
			{
				decorative = _decoratives[i];

				var sliced = decorative.Slice(slicePoint1, slicePoint2, slicePlanes, out slicedDecorativeGo);
				if (sliced)
				{
					decorative.transform.Translate(removedShapeOffset);
					decorative.Kick(baseForce * Random.Range(1.1f, 1.25f), baseTorque * Random.Range(1.0f, 1.2f));

					if (slicedDecorativeGo)
					{
						slicedDecorativeGo.transform.Translate(removedShapeOffset);

						slicedDecorativeGo.AddComponent<Remover>();

						slicedDecorativeGo.AddComponent<BoxCollider>();
						var rigidBody = slicedDecorativeGo.AddComponent<Rigidbody>();
						rigidBody.AddForce(baseForce * Random.Range(1.0f, 1.25f), ForceMode.Impulse);
						rigidBody.AddTorque(baseTorque * Random.Range(0.15f, 0.2f), ForceMode.Impulse);
					}

					i--; // <- so we can re-loop this slice for every decorative item. (BroadPhase might still contain a lot of objects here.)
				}
				else if (Math.PointInPolygon(decorative.transform.position, removedShapePoint))
				{
					decorative.transform.Translate(removedShapeOffset);

					// Only a force magnitude above 6 kicks it; baseForce (3, 4, 0) has magnitude
					// 5, so the decorative is parented to the removed shape and detached.
					if (force > 6.0f)
						decorative.Kick(baseForce * Random.Range(1.1f, 1.25f), baseTorque * Random.Range(1.0f, 1.2f));
					else
					{
						decorative.transform.parent = removedShape.transform;
						decorative.Detach();
					}

					i--; // <- so we can re-loop this slice for every decorative item. (BroadPhase might still contain a lot of objects here.)
				}
			}
		}
	}

    /// <summary>
    /// Converts PathData to Vector3 points at z 0. For a closed path the last stored point is left
    /// out, so 5 stored points give 4.
    /// </summary>
    private VectorLine DrawPath(PathData pathData, Material material, string endCapName, float width)
    {
		var localPoints = pathData.points;
		var closed = pathData.closed;

        var count = closed ? localPoints.Count - 1 : localPoints.Count;
        var points = new Vector3[count];
        for (var i = 0; i < count; i++)
        {
            points[i] = new Vector3(localPoints[i].x, localPoints[i].y, 0);
        }

		return DrawPath(points, material, endCapName, width, pathData.spline, closed);
    }

	/// <summary>
	/// For a spline, the length adds the closing gap when closed; a closed length of 2.5 with a 0.5
	/// gap gives 30 segments and 31 points. Otherwise the points are used as they are. Only open
	/// paths with a cap name get an end cap. Draw3D builds the mesh that callers read from
	/// line.mesh.
	/// </summary>
	private VectorLine DrawPath(Vector3[] points, Material material, string endCapName, float width, bool isSplide, bool closed)
	{
		VectorLine line = null;
        if (isSplide)
        {
            var length = Math.LineLength(points);
			if (closed)
			{
				length += Vector3.Distance(points[0], points[points.Length - 1]);
			}

            var segments = (int)(length * PATH_NUMBER_OF_SEGMENT_PER_UNIT);

            // name is this component's GameObject name.
            line = new VectorLine(name, new Vector3[segments + 1], material, width, LineType.Continuous, Joins.Weld);
            line.MakeSpline(points, segments, closed);
        }
        else
        {
            line = new VectorLine(name, points, material, width, LineType.Continuous, Joins.Weld);
        }
            
        line.AddNormals ();
        line.continuousTexture = true;

        if (!closed && !string.IsNullOrEmpty(endCapName))
            line.endCap = endCapName;

        line.Draw3D();

		return line;
	}

    /// <summary> Setup the decoratives on the shape based on the shape settings. </summary>
    private void SetDecoratives()
    {
    }
    
	/// <summary>
	/// Instantiates the prefab and registers the DecorativeObject it carries.
	/// </summary>
	private DecorativeObject AddDecorative(GameObject prefab, Vector2 position, Quaternion rotation)
	{
		var go = Instantiate(prefab);
		var decorative = go.GetComponent<DecorativeObject>();
		AddDecorative(decorative, position, rotation);
		return decorative;
	}
    /// <summary> Add a decorative object to the shape and position it at the passed in position & rotation. </summary>
	private void AddDecorative(DecorativeObject decorative, Vector2 position, Quaternion rotation)
    {
		if (_decorativeContainer == null)
        {
			var go = new GameObject("Decoratives");
			go.layer = gameObject.layer;
			_decorativeContainer = go.transform;
			_decorativeContainer.parent = transform;
        }
		
		if (_decoratives == null)
			_decoratives = new List<DecorativeObject>(3);

		decorative.Init(null, this, transform, position, rotation);
		_decoratives.Add(decorative);

		var go2 = decorative.gameObject;
		go2.layer = _decorativeContainer.gameObject.layer;
		go2.transform.parent = _decorativeContainer;
	}

	/// <summary>
	/// Destroys the GameObject only if it still exists, then removes the entry from the list.
	/// </summary>
	private void RemoveDecorative(DecorativeObject decorative)
	{
		if (decorative.gameObject)
			Destroy(decorative.gameObject);

		_decoratives.Remove(decorative);
	}

	/// <summary>
	/// A null or empty list returns straight away.
	/// </summary>
	private void RemoveAllDecoratives()
	{
		if (_decoratives == null || _decoratives.Count == 0)
			return;

		foreach (var o in _decoratives)
			Destroy(o.gameObject);

		_decoratives.Clear();
	}

	/// <summary>
	/// Removes the decorative from the list without destroying it, so later slices and
	/// RemoveAllDecoratives leave it alone.
	/// </summary>
	public void DetachObject(DecorativeObject decorative)
	{
		_decoratives.Remove(decorative);
	}

    /// <summary> Setup the decals on the shape based on the shape settings. </summary>
    private void SetDecals()
    {
    }

    private Decal AddDecal(GameObject prefab, Vector2 position)
    {
        var go = Instantiate(prefab);
        var decal = go.GetComponent<Decal>();
        AddDecal(decal, position);
        return decal;
    }

    /// <summary> Add a decal to the shape and position it at the passed in position. </summary>
    private void AddDecal(Decal decal, Vector2 position)
    {
        if (_decalContainer == null)
        {
            var go = new GameObject("Decals");
            go.layer = gameObject.layer;
            _decalContainer = go.transform;
            _decalContainer.parent = transform;
        }

        if (_decals == null)
            _decals = new List<Decal>(3);

        decal.boundaryShape = this;
        _decals.Add(decal);

        var decalGo = decal.gameObject;
        decalGo.layer = _decalContainer.gameObject.layer;
		var decalTransform = decalGo.transform;
		decalTransform.position = new Vector3(position.x, position.y, _frontZ - Config.decalDistanceFromShape);
		decalTransform.parent = _decalContainer;
    }

	private void RemoveDecal(Decal decal)
	{
		if (decal.gameObject)
			Destroy(decal.gameObject);

		_decals.Remove(decal);
	}

	private void RemoveAllDecals()
	{
		if (_decals == null || _decals.Count == 0)
			return;

		foreach (var o in _decals)
			Destroy(o.gameObject);

		_decals.Clear();
	}

	/// <summary>
	/// Removes the decal from the list without destroying it, so RemoveAllDecals leaves it alone.
	/// </summary>
	public void DetachObject(Decal decal)
	{
		_decals.Remove(decal);
	}
	
	public void Shake(float magnitude, float time, float maxMagnituteTime = 0, bool useUnscaledTime = false)
	{
		if (_shake == null)
			_shake = gameObject.AddComponent<Shake>();

		_shake.StartShake(magnitude, time, maxMagnituteTime, useUnscaledTime);
	}
	
	/// <summary>
	/// Puts the shape back at the world origin.
	/// </summary>
	private void OnShakeAnimDidFinish()
	{
		transform.position = Vector3.zero;
	}

	public void Rotate(float ratio)
	{
		// Sets a Y-only rotation, replacing any earlier one.
		transform.rotation = Quaternion.Euler(0, MAX_ROTATE_ANGLE * ratio, 0);
	}

    /// <summary>
    /// Calling it again does nothing; the first call seeds history with the original outline and
    /// the current mesh snapshot.
    /// </summary>
    public void EnableHistory()
    {
        if (history != null)
            return;

        history = new BoundaryShapeHistory(originalShapePoints, _meshCreator.GetSnapShot());
    }

	/// <summary>
	/// True when history holds both boundary and removed entries and no regeneration is running.
	/// </summary>
	public bool IsReadyForGetBackPiece()
	{
		return !IsHistoryEmpty() && regenerated == null;
	}

	public bool IsHistoryEmpty()
	{
        return history == null || history.shapeHistoryCount == 0 || history.removedShapeHistoryCount == 0;
	}

    /// <summary>
    /// Undoes one cut. It pops a boundary state and a removed-shape state, and fails only when
    /// neither pops. It loads the earlier mesh snapshot, cuts again with the removed state's
    /// points, animates the piece in from beside the cut line, plays the fx, and then restores the
    /// outline and area.
    /// </summary>
    public bool GetBackRemovedPiece()
    {
		if (history == null || regenerated != null)
			return false;

		BoundaryShapeState boundaryShapeState;
		var boundsRes = history.BackInShapeHistory(out boundaryShapeState);

		RemovedShapeState removedShapeState;
		var rmRes = history.BackInRemovedShapeHistory(out removedShapeState);

		if (!boundsRes && !rmRes)
			return false;

		lastSnapShot = boundaryShapeState.meshSnapShot;
        _meshCreator.LoadSnapShot(lastSnapShot, false);

		var point1 = removedShapeState.slashPoint1;
		var point2 = removedShapeState.slashPoint2;
		var shapePoints = removedShapeState.shapePoints;

        CutShape(_shapePoints, shapePoints, point1, point2, removedShapeState.firstShapeRemaining, removedShapeState.firstShapeIsToTheRightOfCut);

        var dist = Vector2.Distance(point1, point2);
        var xLength = Mathf.Abs(point1.x - point2.x);
        // For a cut from (0,0) to (3,4): dist 5, xLength 3, alpha = π/2 - acos(0.6) ≈ 0.644. The
        // signs match, so angle ≈ 2.498 and offset ≈ (-0.28, 0.21), which is perpendicular to the
        // cut.
        var alpha = Mathf.PI * 0.5f - Mathf.Acos(xLength / dist);
        var angle = Mathf.Sign(point2.x - point1.x) == Mathf.Sign(point2.y - point1.y) ? Mathf.PI - alpha : alpha;

        var offsetDist = 0.35f;
        var center = new Vector2((point1.x + point2.x) * 0.5f, (point1.y + point2.y) * 0.5f);
        var offset = new Vector2(Mathf.Cos(angle) * offsetDist, Mathf.Sin(angle) * offsetDist);

        // If the offset point lands inside the remaining outline, the angle turns by π so the
        // piece starts on the outer side.
        if (Math.PointInPolygon(center + offset, _shapePoints))
        {
            angle += Mathf.PI;
            offset.x = Mathf.Cos(angle) * offsetDist;
            offset.y = Mathf.Sin(angle) * offsetDist;
        }

        var regGo = new GameObject("Regenerated Shape");
		regenerated = regGo.AddComponent<RegeneratedShape>();
        regenerated.Init(shapePoints, this, _meshSettings, _meshCreator);
        regenerated.StartAnimation(offset, "OnRegenaretionAnimDidFinish");

		// Fx is placed 0.2 in front of frontZ, spanning the cut line.
		ShowRegenerationAnim(new Vector3(point1.x, point1.y, _frontZ - 0.2f), new Vector3(point2.x, point2.y, _frontZ - 0.2f));

		// Replaces the outline that CutShape left with the stored boundary state.
		_shapePoints = boundaryShapeState.shapePoints;
        _currentArea = Math.ShapeArea(_shapePoints);

		return true;
    }
    
    /// <summary>
    /// Finish callback: loads the snapshot with true, rebuilds the collider, shakes through
    /// gameController and clears regenerated so the next undo is allowed.
    /// </summary>
    private void OnRegenaretionAnimDidFinish()
	{
		_meshCreator.LoadSnapShot(lastSnapShot, true);

		lastSnapShot = null;

        UpdateCollider();
        gameController.Shake(0.075f, 0.15f);

		regenerated = null;
	}

	private void ShowRegenerationAnim(Vector3 point1, Vector3 point2)
    {
        if (regFx == null)
        {
            var t = Instantiate(assetManager.GetGameObject("Shape Regeneration Fx")).transform;
            t.parent = fxContainer;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;

            regFx = t.GetComponent<ShapeRegeneraionFx>();
        }

        regFx.Play(point1, point2);
    }

	/// <summary>
	/// Runs on EventManager.OnGameReset and restores the original outline, area, decoratives,
	/// decals and history.
	/// </summary>
	private void Reset()
	{
		removedShapeIndex = 0;
        _currentArea = _originalArea;

		RemoveAllDecoratives();
		RemoveAllDecals();

		if (_shake != null)
			_shake.Reset();

        _shapePoints = (ShapePoint[])originalShapePoints.Clone();
        
        CreateShape(originalShapePoints);

		UpdateCollider();

		SetDecoratives();
		SetDecals();

		if (history != null)
			history.Reset();
	}

    /// <summary>
    /// Subscribed while enabled; removed again on disable and on destroy.
    /// </summary>
    void OnEnable()
	{
		EventManager.OnGameReset += Reset;
	}

	void OnDisable()
	{
		UnregisterEvents();
	}

	void OnDestroy()
	{
		UnregisterEvents();

		Dispose();
	}

	void UnregisterEvents()
	{
		EventManager.OnGameReset -= Reset;
	}

	/// <summary>
	/// Releases the materials Init made. The baked texture and the plain copy are destroyed only
	/// when slots 0 and 2 differ. In demo mode all slots hold one instance, destroyed once through
	/// slot 0. Slot 1 comes from AssetManager and is not destroyed here.
	/// </summary>
	void Dispose()
	{
		print("OnDestroy : " + transform.name);
		var bakedTexture = mats[0].mainTexture;
		mats[0].mainTexture = null;
		if (mats[0] != mats[2])
		{
			Destroy(bakedTexture);
			Destroy(mats[2]);
		}
		Destroy(mats[0]);
	}
}
