/*
 * Displays the remaining slash count and its warning states. SetSlash writes the number at once,
 * switches the warning animation and the copy text when the count crosses 3, and puts the screen
 * warning at Mid for counts of 1 or less. ChangeSlashWithBooster instead tweens _slashCountAnim
 * from the old count to the new one, and each tween update rewrites the text. Shake plays four
 * rotations of the container one after another. Awake needs an AssetManager in the scene to spawn
 * the screen warning.
 */
using UnityEngine;
using TMPro;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using miraTo;

public class SlashCounter : MonoBehaviour 
{
	/// <summary>
	/// A count at or below this value turns the warning on.
	/// </summary>
	private const int warningStartCount = 3;
	
	[Header("Settings")]
	public bool bossUI;		
	[Header("Linked Objects")]
	public Transform container;
	public TextMeshPro counter;
	public TextMeshPro counterCopy;
	[Header("Prefabs")]
	public GameObject glowPrefab;
	private int slashCount;
	private bool isWarning;
	private Animator animator;
	private SlashCountWarning screenWarning;
	/// <summary>
	/// Public so HOTween can tween it by name; it holds the number shown while the booster count
	/// animates.
	/// </summary>
	[System.NonSerialized]public int _slashCountAnim;

	private void Awake() 
	{
		animator = GetComponent<Animator>();
		// The copy stays hidden until a warning starts.
		counterCopy.gameObject.SetActive(false);

		var assetManager = (AssetManager)FindObjectOfType(typeof(AssetManager));
		var warningGO = Instantiate(assetManager.GetGameObject("Slash Count Warning"));
		screenWarning = warningGO.GetComponent<SlashCountWarning>();
	}

	public void SetSlash(int count, bool withAnimation) 
	{
		// A negative count is raised to 0. An equal count returns before any text, warning or
		// shake work.
		if (count < 0) count = 0;
		
		if (slashCount == count) return;
		slashCount = count;

		SetSlashText(slashCount);
		// Because of isWarning, each trigger fires only on a crossing: 5 to 3 starts the warning,
		// 3 to 2 fires nothing, 2 to 4 stops it.
		if (!isWarning && count <= warningStartCount) 
		{
			isWarning = true;
			counterCopy.gameObject.SetActive(true);
			animator.SetTrigger("StartWarning");
		}
		else if (isWarning && count > warningStartCount) 
		{
			isWarning = false;
			counterCopy.gameObject.SetActive(false);
			animator.SetTrigger("StopWarning");
		}

		// Runs on every change: a count of 0 or 1 sets Mid, anything higher clears the screen
		// warning.
		if (count > 1) screenWarning.SetWarningType(SlashCountWarning.WarningTypes.None);
		else screenWarning.SetWarningType(SlashCountWarning.WarningTypes.Mid);
		
		if (withAnimation) Shake(3);
	}
	
	public void ChangeSlashWithBooster(int count) 
	{
		if (count < 0) count = 0;
		if (slashCount == count) return;

		// The animated value starts from the old count, so the text counts toward the new one.
		_slashCountAnim = slashCount;
		slashCount = count;
		
		var glow = Instantiate(glowPrefab);
		glow.transform.parent = container.transform;		
		// The boss layout needs a different offset and a wider glow.
		if (!bossUI) 
		{
			glow.transform.localPosition = new Vector3(0, -0.7979426f, 0);
		}
		else 
		{
			var tranform = glow.transform;
			tranform.localPosition = new Vector3(0.556f, 0, 0);
			tranform.localScale = new Vector3(1.2f, 1f, 1f);
		}
		
		//Animate counting
		HOTween.To(this, 0.5f, new TweenParms().IntId(Config.tweenIdGame).Prop("_slashCountAnim", count).OnUpdate(OnChangeSlashUpdate).Delay(0.3f));
		
		Shake(4);
	}
	
	private void OnChangeSlashUpdate() 
	{
		SetSlashText(_slashCountAnim);
	}

	public void Shake(float magnitude) 
	{
		// The boss UI rocks around y, the normal UI around x. With magnitude 3 the angles run -30,
		// then +24, then -15, then ease back to 0 with overshoot.
		Vector3 rotation = bossUI ? new Vector3(0, -magnitude * 10, 0) : new Vector3(-magnitude * 10, 0, 0);
		var tween1 = HOTween.To(container, .1f, new TweenParms().Prop("localRotation", rotation).Ease(EaseType.EaseOutSine));
		
		rotation = bossUI ? new Vector3(0, magnitude * 8, 0) : new Vector3(magnitude * 8, 0, 0);
		var tween2 = HOTween.To(container, .3f, new TweenParms().Prop("localRotation", rotation).Ease(EaseType.EaseInOutSine));
		
		rotation = bossUI ? new Vector3(0, -magnitude * 5, 0) : new Vector3(-magnitude * 5, 0, 0);
		var tween3 = HOTween.To(container, .3f, new TweenParms().Prop("localRotation", rotation).Ease(EaseType.EaseInOutSine));
		
		var tween4 = HOTween.To(container, .7f, new TweenParms().Prop("localRotation", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutBack));
		
		// Only the sequence carries the game tween id. Appending runs the tweens one after
		// another, 1.4 seconds in all.
		Sequence sequencer = new Sequence(new SequenceParms().IntId(Config.tweenIdGame));
		sequencer.Append(tween1);
		sequencer.Append(tween2);
		sequencer.Append(tween3);
		sequencer.Append(tween4);
		sequencer.Play();
	}

	private void SetSlashText(int slash) 
	{
		var text = slash.ToString();
		counter.text = text;
		// The copy is rewritten only while a warning is on.
		if (isWarning) counterCopy.text = text;
	}
	
	private void OnLevelComplete() 
	{
		// A completed level clears the screen warning whatever the count.
		screenWarning.SetWarningType(SlashCountWarning.WarningTypes.None);
	}

	#region MonoBehaviour Methods

	void OnEnable () 
	{
		EventManager.OnLevelComplete += OnLevelComplete;
	}
	
	void OnDisable () 
	{
		UnregisterEvents();
	}
	
	void OnDestroy () 
	{
		UnregisterEvents();
	}
	
	private void UnregisterEvents () 
	{
		EventManager.OnLevelComplete -= OnLevelComplete;
	}

	#endregion
}
