/*
 * A glow mesh that appears at 0.75 alpha and fades to zero over 0.7 seconds after a 0.075 second
 * delay, then destroys itself. Init must run before Start, because Start reads the renderer that
 * Init adds. A game reset destroys the glow early, and OnDestroy unsubscribes and kills the tween.
 */
using UnityEngine;

using Holoville.HOTween;
using miraTo;

public class RemovedSliceBarGlow : MonoBehaviour 
{
	private Renderer _renderer;
	public Renderer renderer 
	{
		get{ return _renderer;}
	}
	
	private Tweener tweener;
	private float startAlpha = 0.75f;
	
	public void Init(Mesh mesh, Material material) 
	{
		var meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.mesh = mesh;

		_renderer = gameObject.AddComponent<MeshRenderer>();
		_renderer.material = material;
	}
	
	#region MonoBehaviour Methods

	private void Start() 
	{
		// Renderer.material hands back this object's own material instance, so the fade leaves
		// other users of the material untouched.
		var material = _renderer.material;
		var color = material.color;
		color.a = startAlpha;
		material.color = color;

		// The end colour keeps the RGB values; only alpha goes to 0.
		var endColor = material.color;
		endColor.a = 0;
		
		tweener = HOTween.To(material, 0.7f, new TweenParms().IntId(Config.tweenIdGame).Prop("color", endColor).Delay(0.075f).UpdateType(UpdateType.Update).OnComplete(DestroyGameObject));
	}
		
	#region Events
	
	private void DestroyGameObject () 
	{
		Destroy(gameObject);
	}
	
	#endregion
		
	private void KillHOTween() 
	{
		// The tween is null if Start never ran or it was already killed.
		if (tweener == null) return;

		HOTween.Kill(tweener);
		tweener = null;
	}
	
	private void OnEnable() 
	{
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
