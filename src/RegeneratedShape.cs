/*
 * A short-lived copy of a boundary shape that slides into place and then notifies that shape. Init
 * makes it a sibling with the parent's layer, local transform and materials before building its
 * mesh. StartAnimation then tweens it in, sends the named message to the boundary shape and
 * destroys this object. While enabled it also listens for game reset and destroys itself then.
 */
using UnityEngine;
using miraTo;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class RegeneratedShape : DynamicShape 
{
	private BoundaryShape boundaryShape;
	
	private string completeFunctionName;
	
	public RegeneratedShape Init(ShapePoint[] points, BoundaryShape parent, MeshCreatorSettings meshSettings, MeshCreator mainMeshCreator)
	{
		boundaryShape = parent;
		
		gameObject.layer = parent.gameObject.layer;
		
		Transform tx = parent.transform;
		transform.parent = tx.parent;
		transform.localPosition = tx.localPosition;
		transform.localScale = tx.localScale;
		transform.localRotation = tx.localRotation;

		Init(points, parent.shapeMaterials, meshSettings, mainMeshCreator);
		
		return this;
	}

	public void StartAnimation(Vector3 startPosition, string onCompleteFunc)
	{
		this.completeFunctionName = onCompleteFunc;

		// From places the object at startPosition and eases it back over 0.125 s to the position
		// it holds now.
		HOTween.From(transform, 0.125f , new TweenParms().Prop("position", startPosition).Ease(EaseType.EaseInQuad).OnComplete( OnAnimDidFinish ));
	}
	
	private void OnAnimDidFinish()
	{
		// SendMessage calls the method by name on the boundary shape's scripts, so the string must
		// match an existing method name.
		boundaryShape.SendMessage(completeFunctionName);
		
		DestroyGameObject();
	}
	
	private void DestroyGameObject()
	{
		Destroy(gameObject);
	}
	
	private void OnDestory()
	{
		HOTween.Kill(transform);
	}

	private void OnEnable()
	{
		RegisterEvents();
	}

	private void OnDisable()
	{
		UnregisterEvents();
	}

	private void OnDestroy()
	{
		UnregisterEvents();
	}

	/// <summary>
	/// Paired with the unsubscribe in OnDisable and OnDestroy so no handler stays on the static
	/// event after this object is gone.
	/// </summary>
	protected virtual void RegisterEvents()
	{
		EventManager.OnGameReset += DestroyGameObject;
	}
	
	protected virtual void UnregisterEvents()
	{
		EventManager.OnGameReset -= DestroyGameObject;
	}
}
