/*
 * Runs the opening comic. An Animator plays one state per ComicAnim step, and
 * AnimationEventListener frame events report the current step number and, as a string, the end of
 * the comic. Background taps advance one step until the end is reported, and after that a tap
 * finishes the comic. The Next button jumps to the start of page two, or from page two to its last
 * step. Finishing invokes the callback stored by StartComic, logs an event and hides the skip and
 * continue elements, which were detached and placed at the screen bottom with looping alpha fades.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class OpeningComic : MonoBehaviour
{
	[HeaderAttribute("Linked Object")]
	public GameObject page_1;
	public GameObject page_2;
	
    public AnimationEventListener eventListener;    
    public Animator anim;

	/// <summary>
	/// Off-screen start offsets for InitComic: page one 12 units below and page two 9 units to the
	/// right.
	/// </summary>
	Vector3 initPos_1 = new Vector3(0f, -12f, 0f);
	Vector3 initPos_2 = new Vector3(9f, 0f, 0f);
	
	public Button btnSkip;
	public TMPro.TextMeshPro btnSkipLabel;
	public TMPro.TextMeshPro continueClickLabel;
	
	
	System.Action onCompleteHandler;
	
	#region comic info

	/// <summary>
	/// Written in this class only by OnFrameEvent; the tap handlers read it to choose what to play
	/// next.
	/// </summary>
	ComicAnim comicStep = ComicAnim.Comic_1_1;                              //default
	ComicAnim comicLastStep = ComicAnim.Comic_2_4;
	
	//ComicAnim[] 顺序按照动画帧の顺序排列
	ComicAnim[] comicPageArr = { ComicAnim.Comic_2_0, ComicAnim.Comic_2_4};
	
	/// <summary>
	/// The values must match the integers sent by frame events, because OnFrameEvent casts the int
	/// directly. The names must match Animator states, because PlayAnimStep plays by ToString().
	/// </summary>
	public enum ComicAnim{
		Comic_1_1 = 1,
		Comic_1_2 = 2,
		Comic_1_3 = 3,
		Comic_1_4 = 4,
		Comic_1_5 = 5,
		Comic_1_6 = 6,
		Comic_1_7 = 7,
		Comic_2_0 = 8,
		Comic_2_1 = 9,
		Comic_2_2 = 10,
		Comic_2_3 = 11,
		Comic_2_4 = 12,
	}
	
	enum ComicPlayState
	{
		None,
		Start,
		End
	}
	
	#endregion
	
	ComicPlayState comicPlayState;
	
	private string comicStepStr{
		get { return comicStep.ToString(); }
	}
	
	/// <summary>
	/// Returns the next step, or Comic_1_1 once Comic_2_4 is reached. For example, Comic_1_7 (7)
	/// gives Comic_2_0 (8).
	/// </summary>
	private ComicAnim comicNextStep
	{
		get{
			ComicAnim result = ComicAnim.Comic_1_1;
			
			if(comicStep < comicLastStep)
			{
				result = comicStep + 1;
			}
			
			return result;
		}
	}
	
	/// <summary>
	/// Steps 1 through 7 map to Comic_2_0, the first step of page two, and steps 8 and up map to
	/// Comic_2_4. comicPageArr needs at least two entries.
	/// </summary>
	private ComicAnim currentComicPageStep
	{
		get
		{
			ComicAnim result = comicPageArr[0];
			
			if(comicStep >= ComicAnim.Comic_1_1 && comicStep < ComicAnim.Comic_2_0)			//前8帧は一個シーン
			{
				return result;
			}
			
			result = comicPageArr[1];
			
			return result;
		}
	}
	
	#region sys
	void Start()
	{
		// Without these callbacks comicStep never changes and the end of the comic is never
		// detected.
		eventListener.onFrameEventCallback = OnFrameEvent;
        eventListener.onFrameEventCallbackStr = OnFrameEventCallbackStr;
		InitUI();
	}
	#endregion
	#region button
	void InitUI()
	{
		Yodo1SDK.CustomEvent("Tutorial_StartGame");

		btnSkipLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/SKIP") + ">";

		PlaySkipButtonFlashing();
		continueClickLabel.gameObject.SetActive(false);

		comicPlayState = ComicPlayState.Start;

		float orthoWidth = Device.orthoScreenWidth * 0.5f;
		float orthoHeight = Device.orthoScreenHeight * 0.5f;
		
		// dx scales the skip offsets with screen width. At a width of 8.511622, dx is 1 and the
		// offsets are -1.41 and 0.88.
		float dx = (Device.orthoScreenWidth / 8.511622f);

		float deltaX = -1.41f * dx;
		float deltaY = 0.88f * dx;
		
		Vector3 btnSkipPos = new Vector3(orthoWidth + deltaX, -orthoHeight + deltaY, -0.1f);
		Vector3 lableSkipPos = new Vector3(0, -orthoHeight + deltaY, -0.1f);
		
		// With no parent, the localPosition values set below are world positions.
		btnSkip.transform.parent = null;
		continueClickLabel.transform.parent = null;
		
		btnSkip.transform.localPosition = btnSkipPos;
		continueClickLabel.transform.localPosition = lableSkipPos;
	}

	void SetElementWithoutActive(bool index)
	{
		SetBtnSkipActive(index);
		continueClickLabel.gameObject.SetActive(index);
	}
	
	/// <summary>
	/// Besides toggling the button, this moves it to z 1.0 when hidden and back to -0.1 when shown.
	/// </summary>
	void SetBtnSkipActive(bool index)
	{
		btnSkip.gameObject.SetActive(index);
		
		float localPositionX = btnSkip.transform.localPosition.x;
		float localPositionY = btnSkip.transform.localPosition.y;
		float localPositionZ = btnSkip.transform.localPosition.z;
		
		if(index)
		{
			localPositionZ = -0.1f;
		}
		else
		{
			localPositionZ = 1.0f;
		}
		
		btnSkip.transform.localPosition = new Vector3(localPositionX, localPositionY, localPositionZ);
	}
	#endregion
	#region comic animation
	/// <summary>
	/// Only stores the completion callback; playback is driven by the Animator and by taps.
	/// </summary>
	public void StartComic(System.Action callback)
	{
		Debug.Log("==============StartComic");
		onCompleteHandler = callback;
	}
	
	#region temp
	private IEnumerator onComicAnimation()
	{
		float time = 0.6f;
		
		yield return new WaitForSeconds(time);
		
		time = 1.5f;
		
		Color toColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		//Comic page 1
		Tweener t1 = HOTween.To(page_1.transform, time, new TweenParms().Prop("position", Vector3.zero).Ease(EaseType.Linear).AutoKill(true));
        HOTween.Play(t1);

        yield return new WaitForSeconds(time);

        time = 2.0f;
        yield return new WaitForSeconds(time);


        page_2.SetActive(true);
		time = 1.5f;
		
		Tweener t2 = HOTween.To(page_2.transform, time, new TweenParms().Prop("position", Vector3.zero).Ease(EaseType.Linear).AutoKill(true));
        HOTween.Play(t2);
		
		
        yield return new WaitForSeconds(time);
		page_1.SetActive(false);
		
		time = 2.0f;
        yield return new WaitForSeconds(time);
		
        time = 0.6f;
		Tweener t3 = HOTween.To(page_2.GetComponent<SpriteRenderer>(), time, new TweenParms().Prop("color", toColor).Ease(EaseType.Linear).AutoKill(true));

		yield return new WaitForSeconds(time);
		
		OnComicOver();
	}
	#endregion
	void InitComic()
	{
		page_1.transform.localPosition = initPos_1;
		page_2.transform.localPosition = initPos_2;

		page_1.SetActive(true);
		page_2.SetActive(false);
	}
	
	#endregion
	
	#region animation method
	
	/// <summary>
	/// Runs the callback only if StartComic set one, then hides the skip button and the continue
	/// label.
	/// </summary>
	void OnComicOver()
	{
		if (onCompleteHandler != null) onCompleteHandler.Invoke();

		Yodo1SDK.CustomEvent("Tutorial_Continue");
		SetElementWithoutActive(false);
	}
	
	/// <summary>
	/// Hides the skip label on Comic_1_7 and Comic_2_4, the last step of each page.
	/// </summary>
	void OnFrameEvent(int key)
	{
		comicStep = (ComicAnim)key;

        btnSkipLabel.gameObject.SetActive (comicStep != ComicAnim.Comic_1_7 && comicStep != ComicAnim.Comic_2_4);
    }
    /// <summary>
    /// Any string event sets the state to End. Only "comic end" shows and flashes the continue
    /// label and hides the skip button.
    /// </summary>
    void OnFrameEventCallbackStr(string msg)
    {
        continueClickLabel.gameObject.SetActive (msg == "comic end");
        if (msg == "comic end")
        {
            PlayContinueClickFlashing();
        	SetBtnSkipActive(false);

        }
        comicPlayState = ComicPlayState.End;
    }

    public void PlayAnimStep(ComicAnim argComicStep)
	{
		string stepStr = argComicStep.ToString();
		anim.Play(stepStr);
	}
	
	/// <summary>
	/// Does nothing once comicStep reaches Comic_2_4; otherwise plays the state named by
	/// comicNextStep.
	/// </summary>
	public void PlayNextAnimStep()
	{
		if(comicStep >= comicLastStep){
			return;
		}
		
		PlayAnimStep(comicNextStep);
	}
	
	public void PlayNextScreenAnimation()
	{
		if(comicStep >= comicLastStep){
			return;
		}
		
		Debug.Log("Tutorial_Skip1   " + currentComicPageStep);
		// The event is chosen by name: Tutorial_Skip1 when jumping to Comic_2_0, Tutorial_Skip2
		// when jumping to any other Comic_2 step.
		if (currentComicPageStep.ToString().Contains("Comic_2_0"))
		{
			Yodo1SDK.CustomEvent("Tutorial_Skip1");
		}
		else if (currentComicPageStep.ToString().Contains("Comic_2"))
		{
			Yodo1SDK.CustomEvent("Tutorial_Skip2");
		}
		PlayAnimStep(currentComicPageStep);
	}
	#endregion
	#region alpha tween
	/// <summary>
	/// Loops(-1) repeats without end, fading the label's alpha to 0 over 1.5 s each loop.
	/// </summary>
	void PlaySkipButtonFlashing()
	{
		float time = 1.5f;
		Color toColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		Tweener t = HOTween.To(btnSkipLabel, time, new TweenParms()
		                       .Prop("color", toColor)
		                       .Ease(EaseType.Linear)
		                       .Loops(-1));
		HOTween.Play(t);
	}
	
	void PlayContinueClickFlashing()
	{
		float time = 1.5f;
		Color toColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		Tweener t = HOTween.To(continueClickLabel, time, new TweenParms()
		                       .Prop("color", toColor)
		                       .Ease(EaseType.Linear)
		                       .Loops(-1));
		HOTween.Play(t);
	}
	#endregion
	
	#region button event
	/// <summary>
	/// Taps are routed by button name; names other than these two are ignored.
	/// </summary>
	void On_ButtonUp(Button button)
    {
        if(button.buttonName == "Button Bg")
        {
	        if (comicPlayState != ComicPlayState.End) PlayNextAnimStep();
	        else
	        {
				continueClickLabel.gameObject.SetActive(false);
				OnComicOver();
			}
        }
        else if(button.buttonName == "Button Next")
        {
        	PlayNextScreenAnimation();
        }
    }
	#endregion
}
