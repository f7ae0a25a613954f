/*
 * Shared base for objects standing on a boundary shape. It keeps references to the controller, the
 * shape and the sound manager, measures the size, pivot and center of the first part's model,
 * optionally adds a shadow sprite, and computes the Z depth just in front of the shape. Awake
 * measures the model, and Init later uses _size and _pivot for the shadow and the depth, so Awake
 * has to run before Init. Init also parents and places the object and returns itself.
 */
using UnityEngine;

public class ObjectOnShape : MonoBehaviour {
	
	[SerializeField]
	[Header("Base Settings")]
	protected GameObject[] 			_parts;
	
	protected GameController		_gameController;										// контроллер
	protected BoundaryShape			_boundaryShape;						// фигура, по которой мы ходим
	protected SoundManager			_soundManager;
	
	// тень
	[SerializeField]
	protected Sprite 				shadowSprite;											// Спрайт тени
	[SerializeField]
	protected float 				shadowScale				= 1;							// Размер тени
	[SerializeField]
	protected float 				shadowAlpha				= 0.6f;							// Прозрачность тени
	[SerializeField]
	protected float 				shadowDistanceFromStar	= 0.001f;						// Расстояние тени до задней стены фигуры
	/// <summary>
	/// Gap kept between the shape's front face and the object's back.
	/// </summary>
	[SerializeField]
	protected float 				distanceFromShape 		= 0.02f;						// Расстояние между фигурой и объектом ья нем
	
	/// <summary>
	/// Created only at high quality with a sprite set. Its presence moves the object a further
	/// shadowDistanceFromStar back.
	/// </summary>
	protected GameObject 			shadow;													// Нода тени

	/// <summary>
	/// Model bounds size, with X and Y divided by the local scale; Z keeps the world bounds value.
	/// </summary>
	protected Vector3 				_size;													// размер объекта
	/// <summary>
	/// Per-axis fraction (size/2 - center)/size, e.g. size Z 1 with mesh center Z 0.2 gives 0.3. It
	/// is 0.5 when the mesh is centered.
	/// </summary>
	protected Vector3 				_pivot;													// коэффициенты пивота		
	protected Vector3 				_center;												// центр объекта
	
	//-----------------------------------------------------

	public GameObject[] parts { 
		get { return _parts; }
	}
	
	public Vector3 size { 
		get { return _size; }
	}	
	
	public Vector3 pivot { 
		get { return _pivot; }
	}
	
	public virtual Vector3 center { 
		get { return _center; }
	}
	
	public GameController gameController { 
		get { return _gameController; }
	}
	
	public BoundaryShape boundaryShape { 
		get { return _boundaryShape; }
	}
	
	public SoundManager soundManager { 
		get { return _soundManager; }
	}

    //-----------------------------------------------------

    public virtual ObjectOnShape Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, Quaternion rotation)
    {
        _gameController = controller;
        _boundaryShape = shape;
        // Falls back to the SoundManager singleton when no controller is given.
        _soundManager = controller != null ? controller.soundManager : SoundManager.Instance;
			
		gameObject.layer = shape.gameObject.layer;
					
			transform.parent = parent;

			// prepare shadow
			if (QualityManager.qualitySettings.gameQuality == InnerStarQualityType.high && shadowSprite != null) {

				// The shadow copies the layer and sits behind the model at _size.z * _pivot.z -
				// shadowDistanceFromStar in local Z.
				shadow = new GameObject("Shadow");
				shadow.layer = gameObject.layer;

				SpriteRenderer sr = shadow.AddComponent<SpriteRenderer>();
				sr.sprite = shadowSprite;
				sr.material.color = new Color(1, 1, 1, shadowAlpha);

				Transform shadowTransform = shadow.transform;
				shadowTransform.parent = transform;
				shadowTransform.localScale = new Vector3(shadowScale, shadowScale, 1f);
				shadowTransform.localPosition = new Vector3(0, 0, _size.z * _pivot.z - shadowDistanceFromStar);
			}

			// Depth comes from GetShapeOnZ, so it is already in place before the shadow offset or
			// any path is set up.
			if (_boundaryShape != null) transform.localPosition = new Vector3(position.x, position.y, GetShapeOnZ());
			else transform.localPosition = new Vector3(position.x, position.y, 0);
        
        transform.localRotation = rotation;

		return this;
	}
	
	protected virtual void Awake() {
				
		// Without parts nothing is measured, so size, pivot and center stay zero.
		if (_parts == null || _parts.Length == 0) {
			return;
		}
		
		if (_parts[0] == null) {			
			// An empty first slot is filled by FindModel before measuring.
			_parts[0] = FindModel();
		}
		
		UpdateSizes();
	}

    protected virtual void Start()
    {
	}
	
	// Update is called once per frame
	protected virtual void Update() {
	}
	
	// обноление информации о размерах
	public virtual void UpdateSizes() {
		
		// Only the first part is measured. Pivot and center are set only when it has a mesh.
		if (_parts[0] != null) {
			
			Renderer renderer = _parts[0].GetComponent<Renderer>();
			
			if (renderer != null) {
				_size = renderer.bounds.size;
				Vector3 scale = transform.localScale;
				_size.x /= scale.x;
				_size.y /= scale.y;
			}
			
			MeshFilter meshFilter = _parts[0].GetComponent<MeshFilter>();
			
			if (meshFilter != null && meshFilter.sharedMesh != null) {
				_center = meshFilter.sharedMesh.bounds.center;
				_pivot = new Vector3((_size.x * 0.5f - _center.x) / _size.x, (_size.y * 0.5f - _center.y) / _size.y, (_size.z * 0.5f - _center.z) / _size.z);
			}
		}
	}
	
	// вычисление вложенности объекта в сцену
	protected float GetShapeOnZ() {
		
		// Example: frontZ 0, size Z 0.4, pivot Z 0.5 and gap 0.02 give -0.22, or -0.221 with a
		// shadow.
		float shapeZ = _boundaryShape.frontZ - _size.z * _pivot.z - distanceFromShape;
					
		if (shadow != null) {
			shapeZ -= shadowDistanceFromStar;
		}
		
		return shapeZ;
	}	

	// преобразование координат
	public Vector3 ConvertLocalPointToWorldPoint(Vector2 localPoint) {
		
		Transform parent = transform.parent;
		Vector3 worldCoordinates;
		
		if (parent != null) {
			Matrix4x4 matrix = parent.localToWorldMatrix;
			// Maps the point through the parent's matrix at a depth one object size below its own
			// local Z. Without a parent the result is zero.
			worldCoordinates = matrix.MultiplyPoint3x4(new Vector3(localPoint.x, localPoint.y, transform.localPosition.z - size.z));
		} 
		else {
			worldCoordinates = Vector3.zero;
		}
		
		return worldCoordinates;
	}

    // определение модели объекта
    private GameObject FindModel() {
		
		GameObject model = null;

		// Uses the first direct child named "model", or the object itself when there is none.
		foreach (Transform child in transform) {
			if (child.name == "model") {
				model = child.gameObject;
				break;
			}
		}
		
		if (model == null) {
			model = gameObject;
		}
		
		return model;
	}
}
