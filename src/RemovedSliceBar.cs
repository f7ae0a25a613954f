/*
 * A piece cut off a bar that fades out and then destroys itself. Init adds the mesh, a renderer, a
 * box collider and a rigidbody. AttachRibbon adopts the bar's ribbon, but the ribbon fades only if
 * it is attached before Start, because Start sizes the tween array from it. A game reset destroys
 * the piece early, and OnDestroy unsubscribes and kills any running tweens.
 */
using UnityEngine;

using Holoville.HOTween;
using miraTo;

public class RemovedSliceBar : MonoBehaviour 
{
	private Transform ribbon;
	private Rigidbody _rigidbody;
	private Tweener[] tweeners;
	
	public Rigidbody rigidbody 
	{
		get{ return _rigidbody;}
	}
	
	public void Init(Mesh mesh, Material material) 
	{
		var meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.mesh = mesh;
		
		var meshRenderer = gameObject.AddComponent<MeshRenderer>();
		meshRenderer.material = material;
		
		gameObject.AddComponent<BoxCollider>();
		
		_rigidbody = gameObject.AddComponent<Rigidbody>();
	}
	
	#region MonoBehaviour Methods

	private void Start() 
	{
		int tweenerCount;
		// Two tweens are needed when a ribbon is present, one otherwise.
		if (ribbon) 
		{
			tweenerCount = 2;
		}
		else 
		{
			tweenerCount = 1;
		}
		
		tweeners = new Tweener[tweenerCount];
		
		var sliceMaterial = GetComponent<Renderer>().material;
		// The false flag makes the colour an absolute target. Only this tween's completion
		// destroys the object; the ribbon tween is 0.01 s shorter, so it finishes first.
		tweeners[0] = HOTween.To(sliceMaterial, 1.25f, 
									new TweenParms().IntId(Config.tweenIdGame).Prop("color", new Color(1, 1, 1, 0), false).Delay(0.3f).UpdateType(UpdateType.Update).OnComplete(DestroyGameObject)
								);
		//Ribbon Color
		if (ribbon != null) 
		{
			tweeners[1] = HOTween.To(ribbon.GetComponent<Renderer>().material, 1.24f, 
							new TweenParms().IntId(Config.tweenIdGame).Prop("color", new Color(1, 1, 1, 0), false).Delay(0.30f).UpdateType(UpdateType.Update)
						);
		}
	}
	
	public void AttachRibbon(Transform aRibbon) 
	{
		ribbon = aRibbon;
		// Setting Transform.parent keeps the world position, so the ribbon stays where it was on
		// the bar; only its z is then pushed forward.
		ribbon.parent = transform;
		
		//z-depth
		var localPosition = ribbon.localPosition;
		localPosition.z = -0.1f;
		ribbon.localPosition = localPosition;
		
		//Renderer
		var renderer = GetComponent<Renderer>();
		var ribbonRenderer = aRibbon.GetComponent<Renderer>();
		
		// The ribbon takes the slice's sorting layer so it draws alongside the slice.
		ribbonRenderer.sortingLayerID = renderer.sortingLayerID;
	}
		
	#region Events
	
	private void DestroyGameObject () 
	{
		Destroy(gameObject);
	}
	
	#endregion
		
	private void KillHOTween() 
	{
		// The array is null before Start and after a kill, so a repeated call does nothing.
		if (tweeners == null) return;
		
		var count = tweeners.Length;
		for (int i=0; i<count; i++) 
		{
			HOTween.Kill(tweeners[i]);	
		}
		// Cleared so a later call does not kill the same tweens again.
		tweeners = null;
	}
	
	private void OnEnable() 
	{
		// The reset subscription lasts only while the object is enabled.
		EventManager.OnGameReset += DestroyGameObject;
	}
	
	private void OnDisable() 
	{
		UnregisterEvents();
	}
	
	private void OnDestroy() 
	{
		UnregisterEvents();
		KillHOTween();
	}
	
	private void UnregisterEvents () 
	{
		EventManager.OnGameReset -= DestroyGameObject;
	}
	
	#endregion
}
