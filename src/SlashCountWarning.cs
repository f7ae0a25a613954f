/*
 * Draws a rectangle along the screen edges and fades and blinks it to show a warning level. The
 * shown alpha is _alpha times _alphaFactor, copied into the material by UpdateAlpha.
 * SetWarningType picks a target alpha and blink period; SetAlpha tweens _alpha over 0.4 s, after
 * which the line is hidden at zero or a looping blink starts on _alphaFactor. Reset kills both
 * tweens and hides the line.
 */
using UnityEngine;
using Vectrosity;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class SlashCountWarning : MonoBehaviour {

	public enum WarningTypes {
		None,
		Low,		// Slow blinking
		Mid,
		High		// Really fast
	}
	
	private WarningTypes type;

	public Material material;
	
	private VectorLine	line;
	private Material	lineMaterial;
	private Color		lineColor;
	
	private Tweener 	alphaTweener;
	private Tweener 	blinkTweener;
	
	/// <summary>
	/// HOTween animates _alpha and _alphaFactor by name through Prop strings, so renaming a field
	/// needs the matching string changed.
	/// </summary>
	[System.NonSerialized]
	public float 		_alpha = 1.0f;
	[System.NonSerialized]
	public float 		_alphaFactor = 1.0f;
	
	private float		blinkAnimTime = 1;
	
	private void Awake() 
	{
		line = InitLine();
		
		lineMaterial = line.vectorObject.GetComponent<Renderer>().material;
		lineColor = lineMaterial.color;
		
		_alpha = 0.0f;
		UpdateAlpha();
		LineVisible(false);
	}

	private VectorLine InitLine()
	{
		// calculate screen edges.
		
		float size = GameController.cameraOrthographic.orthographicSize;
		// Half width is orthographicSize times aspect, e.g. size 5 on 1920x1080 gives about 8.89,
		// so corners sit at (±8.89, ±5); the fifth point repeats the first to close the frame.
		float xRatio = (float)Screen.width / Screen.height;
		
		float width = xRatio * size;
		
		var lines = new Vector3[] {
			new Vector3(-width, size, 0),
			new Vector3(width, size, 0),
			new Vector3(width, -size, 0),
			new Vector3(-width, -size, 0),
			new Vector3(-width, size, 0),
		};
		
		VectorLine line = new VectorLine("Line", lines, material, 150.0f, LineType.Continuous, Joins.Weld);
		
		GameObject obj = line.vectorObject;
		
		line.layer = gameObject.layer;
		obj.transform.parent = transform;
		
		Renderer renderer = obj.GetComponent<Renderer>();
		renderer.sortingLayerName = miraTo.Config.sortingLayerNameBackground;
		renderer.sortingOrder = 10;
		
		line.Draw3D();
		
		return line;
	}
	
	public void SetWarningType(WarningTypes aType)
	{
		// Setting the same type again leaves running tweens untouched.
		if(type == aType)
			return;
		
		type = aType;
		
		if(aType == WarningTypes.None) { 
			SetAlpha(0f);
		} else if(aType == WarningTypes.Low) { 
			SetAlpha(0.5f);
			// Low and Mid share alpha 0.5 and differ only in blink period, which is read when the
			// 0.4 s fade ends, so it still applies to this change.
			blinkAnimTime = 1f;
		} else if(aType == WarningTypes.Mid) { 
			SetAlpha(0.5f);
			blinkAnimTime = 0.6f;
		} else if(aType == WarningTypes.High) { 
			SetAlpha(0.75f);
			blinkAnimTime = 0.3f;
		} 
	}
	
	private void SetAlpha(float alpha)
	{
		if(_alpha == alpha)
			return;
		
		// The line is shown only when rising from zero; fading to zero hides it in
		// OnAlphaAnimDidFinish.
		if(_alpha == 0 && alpha > _alpha) {
			LineVisible(true);
		}
		
		// A rise restarts the blink factor at full so a dimmed value does not carry into the new
		// level.
		if(alpha > _alpha) {
			_alphaFactor = 1;
		}
		
		StopBlink();
		
		TweenParms parms = new TweenParms();
		parms.Prop("_alpha", alpha);
		
		if(blinkTweener == null) {
			parms.OnUpdate(UpdateAlpha);
		}
		parms.OnComplete(OnAlphaAnimDidFinish);
		
		parms.UpdateType(UpdateType.Update);
		
		alphaTweener = HOTween.To(this, 0.4f, parms);
	}
	
	private void UpdateAlpha()
	{
		lineColor.a = _alpha * _alphaFactor;
		
		lineMaterial.color = lineColor;
	}
	
	private void OnAlphaAnimDidFinish()
	{
		alphaTweener = null;
		
		if(_alpha == 0) {
			LineVisible(false);
		} else {
			StartBlink(blinkAnimTime);
		}
	}
	
	private void StartBlink(float time)
	{
		if(blinkTweener != null)
			return;

		// After a 0.25 s delay the factor swings 1 to 0.6 and back forever, e.g. High dims 0.75 to
		// 0.45 every 0.3 s.
		blinkTweener = HOTween.To(this, time, new TweenParms().Delay(0.25f).Prop("_alphaFactor", 0.6f).OnUpdate(UpdateAlpha).Loops(-1, LoopType.Yoyo).UpdateType(UpdateType.Update));
	}
	
	private void StopBlink()
	{
		if(blinkTweener == null)
			return;
		
		HOTween.Kill(blinkTweener);
		
		blinkTweener = null;
	}
	
	private void LineVisible(bool visible)
	{
		line.vectorObject.SetActive(visible);
	}
	
	public void Reset()
	{
		// At zero the line is already hidden by the fade, so there is nothing to undo.
		if(_alpha == 0)
			return;
		
		_alpha = 0;
		_alphaFactor = 1;
		LineVisible(false);

		if(alphaTweener != null) {
			HOTween.Kill(alphaTweener);
			alphaTweener = null;
		}
		if(blinkTweener != null) {
			HOTween.Kill(blinkTweener);
			blinkTweener = null;
		}
	}
}
