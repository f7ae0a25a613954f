/*
 * Wraps a two-point Vectrosity line drawn in front of a shape as a slash warning. Warning sets the
 * endpoints, shortened at each end, draws the line, then blinks it eight times and deactivates its
 * object when done. The inactive object is the signal the controller uses to reuse this line.
 */
using UnityEngine;
using Vectrosity;
using Holoville.HOTween;
using miraTo;

public class SlashDashline 
{
	/// <summary>
	/// Subtracted from the shape's z so the line sits at a different depth from the shape.
	/// </summary>
	private const float zOffset = 0.15f;
	private const float cutRatio = 0.075f;
	
	private VectorLine line;
	
	private GameObject _gameObject;
	private Material _material;
	private Vector3[] linePoints = new Vector3[2];

	public SlashDashline(float shapeZ, Material lineMaterial) 
	{
		// Both points share one z; later calls change only x and y.
		linePoints[0].z = linePoints[1].z = shapeZ - zOffset;
		
		line = new VectorLine("Slash Dashline", linePoints, lineMaterial, Config.dashlineThickness, LineType.Continuous);
		line.layer = LayerMask.NameToLayer(Config.layerName3D);
		line.textureScale = 1f;
		
		_gameObject = line.vectorObject;
		
		var render = _gameObject.GetComponent<Renderer>();
		// Cached so the blink tweens work on this line's own material.
		_material = render.material;
	}

	public GameObject gameObject 
	{
		get{ return _gameObject;}
	}
	
	public void Warning(Vector2 point1, Vector2 point2) 
	{
		// Each end moves inward by 0.075 along the line: points (0,0) and (1,0) draw from
		// (0.075,0) to (0.925,0).
		var direction = (point2 - point1).normalized * cutRatio;
		
		linePoints[0].x = point1.x + direction.x;
		linePoints[0].y = point1.y + direction.y;
	
		linePoints[1].x = point2.x - direction.x;
		linePoints[1].y = point2.y - direction.y;
			
		line.Draw3D();
		
		PlayWarningAnimation();
	}
	
	private void PlayWarningAnimation() 
	{
		// Zero-length tweens set the colour at once. With the 0.035 s gaps, each loop shows then
		// hides the line in 0.07 s, and 8 loops take about 0.56 s.
		Tweener showTween = HOTween.To(_material, 0, new TweenParms().Prop("color", new Color(1, 1, 1, 1)));	
		Tweener hideTween = HOTween.To(_material, 0, new TweenParms().Prop("color", new Color(1, 1, 1, 0)));
		
		Sequence sequencer = new Sequence(new SequenceParms().IntId(Config.tweenIdGame).OnComplete(OnAnimationDidFinish));
		sequencer.Append(showTween);
		sequencer.AppendInterval(0.035f);
		sequencer.Append(hideTween);
		sequencer.AppendInterval(0.035f);
		
		sequencer.loops = 8;
		sequencer.loopType = LoopType.Restart;
		
		sequencer.Play();
	}
	
	private void OnAnimationDidFinish() 
	{
		// Deactivation marks the dashline idle for the controller's pool.
		_gameObject.SetActive(false);
	}
}
