/*
 * Drives the level-complete popup. Init turns the controller's level stats into per-category
 * scores and queues one count-up step for each. It records the result and rewards through the data
 * manager before any animation runs. On entering the screen, two chains run side by side. One
 * fades in each category title, tweens the running total up, fades the title out and moves on; it
 * then shows the total and counts up coins and energy. The other drops in one star per earned star
 * and then starts looping idle pulses. Each stage hands over through HOTween completion callbacks
 * named by string. Flags mark which stage is live, so FinishAnimations can snap everything to its
 * end state when a button is pressed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ixtefen;
using I2.Loc;
using TMPro;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Yodo1SDKJson;

public class CNLevelCompletePopupContent : PopupContent
{

	private const float scoreTitleAnimTime = 0.1f;

	private const float scoreAnimTime = 0.5f;

	/**
	 * Class to hold score
	 */ 
	private class ScoreAnimItem
	{
		/// <summary>
		/// Localized category caption shown in scoreTitleLabel while this step's points are counted
		/// into the running total.
		/// </summary>
		public string title;
		public int score;
		public ScoreAnimItem(string aTitle, int aScore)  
		{
			title = aTitle;
			score = aScore;
		}
	}

	private GameController gameController;

	private DataManager dataManager;

	private SoundManager soundManager;

	private QualityManager.QualityLevel qualityLevel;


	[Header("Sounds")]

	public AudioClip[] soundStars;

	[Header("Linked Objects")]


	public GameObject[] stars;

	public GameObject[] starBgs;

	public ParticleSystem[] starParticles;

	public SpriteRenderer masterSpriteRenderer;

	public TextMeshPro scoreTitleLabel;

	public TextMeshPro scoreLabel;


	public TextMeshPro rewardTitleLabel;

	public TextMeshPro rewardLabel;

	public Transform rewardIcon;

	public TextMeshPro rewardEnergyLabel;

	public Transform rewardEnergyIcon;

	public StandardButton btnRestart;

	public StandardButton btnNext;

	public StandardButton btnShare;

	//Share Panel
	public GameObject share;

	public TextMeshPro shareScoreLabel;

	public TextMeshPro shareLevelLabel;

	public TextMeshPro resultDetailLabel;

	public string levelSetName;

	public SpriteRenderer sharePicture;

	//Labels
	public CNCompleteScoreLabel labelBomboo;
	public CNCompleteScoreLabel labelSlash;
	public CNCompleteScoreLabel labelTime;
	public CNCompleteScoreLabel labelCombo;

	//Score anim
	private List<ScoreAnimItem> scoreAnimSteps = new List<ScoreAnimItem>();
	private int level;
	/// <summary>
	/// Sum of all queued step scores, fixed in Init; it feeds the star count, the final label and
	/// the share text.
	/// </summary>
	private int totalScore;
	/// <summary>
	/// Stars earned this play; stars, starBgs, starParticles and soundStars are indexed from 0 up
	/// to totalStar - 1, so they need at least that many entries.
	/// </summary>
	private int totalStar;
	/// <summary>
	/// Coins paid only for stars beyond the user's previous best; see Init.
	/// </summary>
	private int totalRewards;
	/// <summary>
	/// Filled from the levelCompleteEnergyReward table in Init, then replaced by
	/// gameController.energyRewards once the coin count-up ends.
	/// </summary>
	private int totalEnergyRewards;
	/// <summary>
	/// Public so HOTween can tween it by property name; holds the running total shown while the
	/// score counts up.
	/// </summary>
	[NonSerialized]
	public int scoreAnimScore;
	/// <summary>
	/// Index into scoreAnimSteps of the step currently on screen.
	/// </summary>
	private int scoreAnimStep;
	[NonSerialized]
	public int rewardAnimReward;
	[NonSerialized]
	public int energyAnimReward;
	/// <summary>
	/// Tweened z angle that OnScoreStarRotationAnimUpdate copies onto the dropping star each
	/// update.
	/// </summary>
	[NonSerialized]
	public float starAnimRotation;
	/// <summary>
	/// These flags mark which stage is running; FinishAnimations reads them to decide what to snap
	/// to its final state.
	/// </summary>
	private bool isStarAnimPlaying;
	/// <summary>
	/// Index of the star whose drop tween is running, or -1 when none is mid-drop.
	/// </summary>
	private int playingStarAnimIndex = -1;
	private bool isScoreAnimPlaying;
	private bool isRewardAnimPlaying;
	private bool isEnRewardAnimationPlaying;


	/// <summary>
	/// Pending level reward; while non-null, TryToLeavePage shows it instead of letting the page be
	/// left, and ShowLevelRewardsPopup clears it once shown.
	/// </summary>
	private RewardData levelRewardDataToShow;

	/// <summary>
	/// Must run before OnEnterScreen, because it fills scoreAnimSteps, totalScore, totalStar and
	/// the reward totals that the animations read.
	/// </summary>
	public void Init(GameController controller)
	{
		Texture2D texture2d = Resources.Load("share760") as Texture2D;
		print("Resources" + texture2d);
		// The 760x760 texture with a centre pivot at 150 pixels per unit makes a sprite about 5.07
		// units across.
		sharePicture.sprite = Sprite.Create(texture2d, new Rect(0f, 0f, 760f, 760f), new Vector2(0.5f, 0.5f), 150f);
		Yodo1SDK.CustomEvent("Clear_Open", null, null);
		this.gameController = controller;
		this.soundManager = controller.soundManager;
		this.dataManager = DataManager.Instance;
		this.qualityLevel = QualityManager.qualitySettings.gameQuality;
		this.level = this.gameController.level;
		this.levelSetName = Level.mainLevelSetName;
		LevelMode currentLevelMode = this.dataManager.currentLevelMode;
		AssetManager assetManager = (AssetManager)UnityEngine.Object.FindObjectOfType(typeof(AssetManager));
		LevelSettings levelSettings = this.dataManager.GetLevelData(this.levelSetName, this.level).settings;
		LevelProgressData userLevelProgress = this.dataManager.GetUserLevelProgress(this.levelSetName, currentLevelMode, this.level);
		LevelStats levelStats = this.gameController.levelStats;
		this.popup.SetTitleText(string.Format(LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_X", false), this.level));
		this.rewardTitleLabel.text = LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/REWARDS", false);
		this.btnNext.text = LocalizationManager.GetTermTranslation("BUTTON/NEXT", false).ToUpper();
		int slashScore, bambooScore, timeScore, comboScore;
		// The out parameters come back in slash, time, bamboo, combo order, while the steps below
		// are queued as bamboo, time, slash, combo.
		miraTo.Math.CalculateScore(levelStats.slashCount, levelStats.levelTime, levelStats.shapePercentage, levelStats.maxCombo, levelSettings, currentLevelMode, out slashScore, out timeScore, out bambooScore, out comboScore);
		AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/BAMBOO", false), bambooScore);
		AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/TIME", false), timeScore);
		AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/SLASH", false), slashScore);
		// The combo step is queued only when it earns points; AddScoreAnimation drops only
		// negative scores, so zero bamboo, time or slash steps still appear.
		if (comboScore > 0) {
			AddScoreAnimation(string.Format(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/X_COMBO", false), levelStats.maxCombo), comboScore);
		}

		// All stars start hidden; ShowScoreStar activates them one at a time.
		foreach (GameObject star in this.stars)
		{
			star.SetActive(false);
		}
		// The total is the sum of queued steps, so a skipped negative score does not lower it;
		// e.g. 1200 bamboo, 800 time, 500 slash and 0 combo give 2500.
		this.totalScore = 0;
		this.scoreLabel.text = string.Empty;
		foreach (ScoreAnimItem current in this.scoreAnimSteps)
		{
			this.totalScore += current.score;
		}
		this.totalStar = miraTo.Math.CalculateLevelStar(this.totalScore);
		// userLevelProgress is read before LevelComplete below stores the new result, so stars is
		// the previous best. With a best of 1 and 3 earned, newStars is 2 and the reward is 2 ×
		// levelCompleteReward; matching or falling below the best pays 0 coins.
		int newStars = this.totalStar - userLevelProgress.stars;
		this.totalRewards = ((newStars > 0) ? this.GetRewardAmount(newStars) : 0);
		this.totalEnergyRewards = this.GetRewardEnergyAmount(this.totalStar);
		// Labels start at 0 so the count-ups begin from zero.
		this.SetReward(0);
		this.SetRewardEnergy(0);
		// Sprite name is the mode prefix plus the star count; e.g. Casual with 2 stars looks up
		// "Master Success 2".
		string name = ((currentLevelMode == LevelMode.Casual) ? "Master Success " : "Ninja Success ") + this.totalStar;
		this.masterSpriteRenderer.sprite = assetManager.GetSprite(name);
		this.dataManager.LevelComplete(this.levelSetName, currentLevelMode, this.level, this.totalScore, this.totalStar, this.totalRewards);
		this.gameController.musicManager.Play("Level Complete");
		// This reward is shown when the animation chain ends, or earlier if the player tries to
		// leave.
		this.levelRewardDataToShow = this.dataManager.rewardManager.GetLevelReward(this.level, this.levelSetName, currentLevelMode);
		AchievementManager.LevelCompleted(this.level, this.gameController);
		AnalyticsManager.LevelCompleted(this.levelSetName, currentLevelMode, this.level, this.totalScore);
		// The share panel and share button start hidden.
		this.share.SetActive(false);
		this.btnShare.gameObject.SetActive(false);
		this.ShowResultDetails(slashScore, bambooScore, timeScore, comboScore);
	}

	/// <summary>
	/// Fills the four breakdown labels with their localization keys; the second parameter receives
	/// the bamboo score.
	/// </summary>
	private void ShowResultDetails (int slashScore, int percentScore, int timeScore, int comboScore) 
	{
		labelSlash.Init ("LEVEL_COMPLETE/SLASH", slashScore);
		labelBomboo.Init("LEVEL_COMPLETE/BAMBOO", percentScore);
		labelTime.Init("LEVEL_COMPLETE/TIME", timeScore);
		labelCombo.Init("LEVEL_COMPLETE/COMBO", comboScore);
	}

	/// <summary>
	/// Negative scores are dropped; zero is kept as a step.
	/// </summary>
	private void AddScoreAnimation(string title, int score)
	{
		if (score < 0)
		{
			return;
		}
		this.scoreAnimSteps.Add(new CNLevelCompletePopupContent.ScoreAnimItem(title, score));
	}
	/// <summary>
	/// Entry point of the score chain; resets the running total to 0 and starts at step 0.
	/// </summary>
	private void PlayScoreAnimation()
	{
		this.isScoreAnimPlaying = true;
		this.scoreAnimScore = 0;
		this.PlayScoreAnim(0);
	}
	private void PlayScoreAnimNextStep()
	{
		this.PlayScoreAnim(this.scoreAnimStep + 1);
	}
	/// <summary>
	/// Step 0 counts at once with its title already visible; later steps first fade the new title
	/// in, and that fade's completion calls ShowScoreAnimation. With an empty list the else branch
	/// runs at once, and the chain goes straight to the total title.
	/// </summary>
	private void PlayScoreAnim(int step)
	{
		if (this.scoreAnimSteps.Count > step)
		{
			this.scoreAnimStep = step;
			this.scoreTitleLabel.text = this.scoreAnimSteps[step].title;
			if (step > 0)
			{
				this.FadeScoreTitle(0f, 1f, "ShowScoreAnimation");
				return;
			}
			this.ShowScoreAnimation();
			return;
		}
		else
		{
			this.scoreAnimStep = 0;
			this.OnScoreAnimationDidFinish();
		}
	}

	/// <summary>
	/// Sets alpha to from at once, then tweens it to to over 0.15 s and sends the named method to
	/// this GameObject when done, so the string must match a method here. Fading in also pops the
	/// scale from 1.3 back to its current value.
	/// </summary>
	private void FadeScoreTitle(float from, float to, string onCompleteFunction)
	{
		Color color = this.scoreTitleLabel.color;
		color.a = from;
		this.scoreTitleLabel.color = color;
		Color endValue = color;
		endValue.a = to;
		Tweener tweener = HOTween.To(this.scoreTitleLabel, 0.15f, new TweenParms().Prop("color", endValue).OnComplete(this.gameObject, onCompleteFunction, null));
		if (from < to)
		{
			Tweener tweener2 = HOTween.From(this.scoreTitleLabel.transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1.3f, 1.3f, 1f)));
		}
	}
	/// <summary>
	/// Counts from the running total up by this step's score; e.g. after 1200 and 800 steps, a 500
	/// step tweens 2000 to 2500.
	/// </summary>
	private void ShowScoreAnimation()
	{
		int score = this.scoreAnimSteps[this.scoreAnimStep].score;
		int from = this.scoreAnimScore;
		int to = this.scoreAnimScore + score;
		this.ShowScoreAnimation(from, to);
	}
	private void ShowScoreAnimation(int from, int to)
	{
		// Setting and drawing the start value first avoids a stale number before the tween's first
		// update.
		this.scoreAnimScore = from;
		this.OnScreAnimationUpdate();
		Tweener tweener = HOTween.To(this, 0.75f, new TweenParms().Prop("scoreAnimScore", to).OnUpdate(new TweenDelegate.TweenCallback(this.OnScreAnimationUpdate)).OnComplete(this.gameObject, "OnScoreAnimationDidFinish", null));
	}
	private void OnScreAnimationUpdate()
	{
		// "n0" gives group separators and no decimals, e.g. 2500 shows as 2,500 in an English
		// culture.
		this.scoreLabel.text = this.scoreAnimScore.ToString("n0");
	}
	private void OnScoreAnimationDidFinish()
	{
		// Fades the current title out, then either advances to the next step or, after the last
		// one, shows the total title.
		this.FadeScoreTitle(1f, 0f, (this.scoreAnimSteps.Count > this.scoreAnimStep + 1) ? "PlayScoreAnimNextStep" : "ShowScoreTotalTitle");
	} 
	/// <summary>
	/// Writes the final total directly, fades the total title in and chains to PlayRewardAnimation.
	/// Clearing isScoreAnimPlaying means FinishAnimations no longer has to snap the score.
	/// </summary>
	private void ShowScoreTotalTitle()
	{
		this.scoreTitleLabel.text = this.GetScoreTotalTitle();
		this.scoreLabel.text = this.totalScore.ToString("n0");
		this.FadeScoreTitle(0f, 1f, "PlayRewardAnimation");
		this.isScoreAnimPlaying = false;
	}
	private string GetScoreTotalTitle()
	{
		return LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/TOTAL", false);
	}
	/// <summary>
	/// Started alongside the score chain by OnEnterScreen.
	/// </summary>
	private IEnumerator PlayScoreStarAnimation()
	{
		this.isStarAnimPlaying = true;
		float totalScoreAnimTime = this.scoreAnimSteps.Count * 0.7f;
		float delay = totalScoreAnimTime - 1.75f;
		delay = 0;
		if (delay > 0f)
		{
			yield return base.StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		}
		if (this.totalStar > 0)
		{
			// Starts the star chain at index 0; 0.65 s is the wait between successive stars.
			base.StartCoroutine(this.ShowScoreStar(0, 0.65f));
		}
	}
	private IEnumerator ShowScoreStar(int index, float delay)
	{
		// Stops once isStarAnimPlaying is cleared by FinishAnimations or OnWillExitScreen, so a
		// coroutine still waiting does not restart a star.
		if (!this.isStarAnimPlaying)
		{
			yield break;
		}
		this.playingStarAnimIndex = index;
		this.stars[index].SetActive(true);
		Transform t = this.stars[index].transform;
		Transform bgT = this.starBgs[index].transform;
		float animTime = 0f;
		Vector3 startScale;
		// High quality uses a larger start scale (7) and a longer drop (0.3 s) than other levels
		// (2.5 and 0.2 s).
		if (this.qualityLevel == QualityManager.QualityLevel.High)
		{
			animTime = 0.3f;
			startScale = new Vector3(7f, 7f, 1f);
		}
		else
		{
			animTime = 0.2f;
			startScale = new Vector3(2.5f, 2.5f, 1f);
		}
		// The From tween starts the star one unit nearer in z and eases it back to its resting
		// position.
		Vector3 pos = t.localPosition;
		pos.z -= 1;
		Tweener tweener4 = HOTween.From(t, animTime, new TweenParms().Prop("localPosition", pos).Ease(EaseType.EaseOutSine));
		t.localScale = startScale;
		// Shrinks the star to its background's scale; completion passes the index to
		// OnScoreStarAnimDidFinish.
		Tweener tweener5 = HOTween.To(t, animTime, new TweenParms().Prop("localScale", bgT.localScale).Ease(EaseType.EaseOutSine).OnComplete(new TweenDelegate.TweenCallbackWParms(this.OnScoreStarAnimDidFinish), new object[]
		{
			index
		}));
		// Runs from 2000 (high quality) or 70 degrees down to the background's z angle, and is
		// written onto the star each update.
		this.starAnimRotation = ((this.qualityLevel == QualityManager.QualityLevel.High) ? 2000f : 70f);
		Tweener tweener6 = HOTween.To(this, animTime, new TweenParms().Prop("starAnimRotation", bgT.localRotation.eulerAngles.z).Ease(EaseType.EaseInOutSine).OnUpdate(new TweenDelegate.TweenCallbackWParms(this.OnScoreStarRotationAnimUpdate), new object[]
		{
			t
		}));
		// The star also starts at a random 4000–5000 degree angle that is tweened toward the
		// background's rotation.
		t.localRotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(4000f, 5000f));
		Tweener tweener7 = HOTween.To(t, animTime, new TweenParms().Prop("localRotation", bgT.localRotation).Ease(EaseType.EaseInOutSine));
		SpriteRenderer renderer = this.stars[index].GetComponent<SpriteRenderer>();
		// Fades the star in from transparent over half the drop time.
		Tweener tweener8 = HOTween.From(renderer, animTime * 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseOutSine));
		// Schedules the next star only while index is below totalStar - 1; with 3 stars the drops
		// are 0, 1 and 2.
		if (index < this.totalStar - 1)
		{
			yield return base.StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
			base.StartCoroutine(this.ShowScoreStar(index + 1, delay));
		}
	}
	/// <summary>
	/// parms[0] is the star transform passed when the rotation tween was created.
	/// </summary>
	private void OnScoreStarRotationAnimUpdate(TweenEvent data)
	{
		((Transform)data.parms[0]).localRotation = Quaternion.Euler(0f, 0f, this.starAnimRotation);
	}
	/// <summary>
	/// On landing, particles burst (150 on high quality, 50 otherwise), the popup shakes and the
	/// star's sound plays. The star is reparented under its background so it follows the idle
	/// pulse. The last star ends the star stage and starts the idle animations.
	/// </summary>
	private void OnScoreStarAnimDidFinish(TweenEvent data)
	{
		int index = (int)data.parms[0];
		this.starParticles[index].gameObject.SetActive(true);
		this.starParticles[index].Emit((this.qualityLevel == QualityManager.QualityLevel.High) ? 150 : 50);
		this.stars[index].transform.parent = this.starBgs[index].transform;
		this.popup.Shake(0.075f, 0.35f, 0f);
		this.soundManager.Play(this.soundStars[index]);
		this.playingStarAnimIndex = -1;
		if (index == this.totalStar - 1)
		{
			this.isStarAnimPlaying = false;
			this.PlayStarIdleAnimation();
		}
	}
	/// <summary>
	/// Fixed to indexes 0–2, so starBgs needs three entries. Each cycle totals 6.2 s, e.g. 2 + 0.3
	/// + 0.2 + 0.3 + 3.4, so the three pulses stay 0.2 s apart.
	/// </summary>
	private void PlayStarIdleAnimation()
	{
		this.PlayStarIdleAnimation(0, 2f, 3.4f);
		this.PlayStarIdleAnimation(1, 2.2f, 3.2f);
		this.PlayStarIdleAnimation(2, 2.4f, 3f);
	}
	/// <summary>
	/// Grows the background by 3% and back, looping forever with Restart; the scale captured at
	/// call time is the base.
	/// </summary>
	private void PlayStarIdleAnimation(int starIndex, float startDelay, float endDelay)
	{
		Transform starBg = this.starBgs[starIndex].transform;
		Vector3 localScale = starBg.localScale;
		Tweener grow = HOTween.To(starBg, 0.3f, new TweenParms().Prop("localScale", localScale * 1.03f).Ease(EaseType.EaseInOutSine));
		Tweener shrink = HOTween.To(starBg, 0.3f, new TweenParms().Prop("localScale", localScale).Ease(EaseType.EaseInOutSine));
		Sequence sequence = new Sequence(new SequenceParms());
		sequence.AppendInterval(startDelay);
		sequence.Append(grow);
		sequence.AppendInterval(0.2f);
		sequence.Append(shrink);
		sequence.AppendInterval(endDelay);
		sequence.loops = -1;
		sequence.loopType = LoopType.Restart;
		sequence.Play();
	}

	/// <summary>
	/// With no coin reward, skips straight to the energy stage; otherwise counts rewardAnimReward
	/// up to totalRewards over 0.3 s.
	/// </summary>
	private void PlayRewardAnimation()
	{
		this.isRewardAnimPlaying = true;
		if (this.totalRewards <= 0)
		{
			this.OnRewardAnimationDidFinish();
			return;
		}
		Tweener tweener = HOTween.To(this, 0.3f, new TweenParms().Prop("rewardAnimReward", this.totalRewards).OnUpdate(new TweenDelegate.TweenCallback(this.OnRewardAnimationUpdate)).OnComplete(this.gameObject, "OnRewardAnimationDidFinish", null));
	}
	private void OnRewardAnimationUpdate()
	{
		this.SetReward(this.rewardAnimReward);
	}
	private void OnRewardAnimationDidFinish()
	{
		this.isRewardAnimPlaying = false;
		// The energy total comes from the game controller here, replacing the value from Init
		// before it is shown.
		this.totalEnergyRewards = this.gameController.energyRewards;
		this.isEnRewardAnimationPlaying = true;

		Tweener tweener = HOTween.To(this, 0.3f, new TweenParms().Prop("energyAnimReward", this.totalEnergyRewards).OnUpdate(new TweenDelegate.TweenCallback(this.OnEnergyAnimationUpdate)).OnComplete(this.gameObject, "OnAllAnimationDidFinish", null));
	}

	private void OnEnergyAnimationUpdate()
	{
		this.SetRewardEnergy(this.energyAnimReward);
	}
		
	/// <summary>
	/// Last link of the chain; shows any pending level reward automatically.
	/// </summary>
	private void OnAllAnimationDidFinish()
	{
		this.isEnRewardAnimationPlaying = false;
		if (this.levelRewardDataToShow != null)
		{
			this.ShowLevelRewardsPopup();
		}
	}
	private void SetReward(int coinCount)
	{
		this.rewardLabel.text = coinCount.ToString();
		float spacing = 0.05f;
		float textWidth = Utils.GetTextWidth(this.rewardLabel, true);
		float x = this.rewardIcon.GetComponent<Renderer>().bounds.size.x;
		float totalWidth = textWidth + x + spacing;
	}
	private void SetRewardEnergy(int energyCount)
	{
		this.rewardEnergyLabel.text = energyCount.ToString();
		float spacing = 0.05f;
		float textWidth = Utils.GetTextWidth(this.rewardEnergyLabel, true);
		float x = this.rewardEnergyIcon.GetComponent<Renderer>().bounds.size.x;
		float totalWidth = textWidth + x + spacing;
	}
	/// <summary>
	/// Coins per newly earned star times their count; e.g. levelCompleteReward 10 and 2 new stars
	/// give 20.
	/// </summary>
	private int GetRewardAmount(int starCount)
	{
		return this.dataManager.basicSettings.levelCompleteReward * starCount;
	}

	/// <summary>
	/// Looks up energy by total stars; a negative count or one at or past the table length gives 0,
	/// e.g. a 4-entry table covers 0–3 stars.
	/// </summary>
	private int GetRewardEnergyAmount(int totalStars = 0)
	{
		int[] energyReward = this.dataManager.levelCompleteEnergyReward;
		if (totalStars < energyReward.Length && totalStars >= 0)
		{
			return energyReward[totalStars];
		}
		return 0;
	}

	//This method fast forwards running animations
	//If any animation had to be finished, it returns true
	private bool FinishAnimations()
	{
		// Stages cascade: snapping the stars forces the score, reward and energy to be snapped
		// too, because the tweens driving that chain are stopped.
		bool starsFinished = false;
		if (this.isStarAnimPlaying)
		{
			// Each earned star is placed at rest under its background, as a normal landing would,
			// but without particles or shake.
			for (int i = 0; i < this.totalStar; i++)
			{
				Transform star = this.stars[i].transform;
				Transform starBg = this.starBgs[i].transform;
				SpriteRenderer starRenderer = this.stars[i].GetComponent<SpriteRenderer>();
				HOTween.Kill(star);
				HOTween.Kill(starRenderer);
				star.parent = starBg;
				star.localPosition = Vector3.zero;
				star.localScale = Vector3.one;
				star.localRotation = Quaternion.identity;
				starRenderer.color = Color.white;
				star.gameObject.SetActive(true);
			}

			if (playingStarAnimIndex > 0)
				this.soundManager.Play(this.soundStars[playingStarAnimIndex]);
			this.isStarAnimPlaying = false;
			starsFinished = true;
		}
		bool scoreFinished = false;
		if (starsFinished || this.isScoreAnimPlaying)
		{
			// Stops title fades and pops, then shows the total title at full alpha and normal
			// scale.
			HOTween.Kill(this.scoreTitleLabel);
			HOTween.Kill(this.scoreTitleLabel.transform);
			Color color = this.scoreTitleLabel.color;
			color.a = 1f;
			this.scoreTitleLabel.color = color;
			this.scoreTitleLabel.transform.localScale = Vector3.one;
			this.scoreTitleLabel.text = this.GetScoreTotalTitle();
			this.scoreLabel.text = this.totalScore.ToString("n0");
			this.isScoreAnimPlaying = false;
			scoreFinished = true;
		}
		bool rewardFinished = false;
		if (starsFinished || scoreFinished || this.isRewardAnimPlaying)
		{
			// The coin and energy labels jump straight to their final totals.
			this.isRewardAnimPlaying = false;
			rewardFinished = true;
			this.SetReward(this.totalRewards);
		}

		bool energyFinished = false;
		if (starsFinished || scoreFinished || rewardFinished || this.isEnRewardAnimationPlaying)
		{
			this.isEnRewardAnimationPlaying = false;
			energyFinished = true;
			this.SetRewardEnergy(this.totalEnergyRewards);
		}

		if (starsFinished || scoreFinished || rewardFinished || energyFinished)
		{
			// Kills tweens targeting this component: the score, coin and energy count-ups and the
			// star rotation.
			HOTween.Kill(this);
			return true;
		}
		return false;
	}
	/// <summary>
	/// Delayed variant, used after a forced finish so the snapped results stay visible briefly.
	/// </summary>
	private IEnumerator ShowLevelRewardsPopup(float delay)
	{
		yield return base.StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		this.ShowLevelRewardsPopup();
	}
	/// <summary>
	/// Clearing the field after showing means the reward popup appears once.
	/// </summary>
	private void ShowLevelRewardsPopup()
	{
		if (this.levelRewardDataToShow == null)
		{
			return;
		}
		Popup popup = PopupManager.CreateLevelReward(this.levelRewardDataToShow);
		popup.Show(true, true);
		this.levelRewardDataToShow = null;
	}
	/// <summary>
	/// Returns early while a level reward is pending, so the press that shows it does not also
	/// navigate. When animations were cut short, navigation waits 0.5 s so the final values can be
	/// seen.
	/// </summary>
	private void On_ButtonUp(Button button)
	{
		if (button == null)
		{
			return;
		}
		bool animationForceToFinish;
		if (!this.TryToLeavePage(out animationForceToFinish))
		{
			return;
		}
		// Buttons are told apart by their buttonName string.
		string buttonName = button.buttonName;
		if (buttonName == "Restart")
		{
			Yodo1SDK.CustomEvent("Clear_Click_Restart", string.Empty, null);
			base.StartCoroutine(this.RestartGame((!animationForceToFinish) ? 0f : 0.5f));
			this.LogEvent("Restart");
			sharePicture.sprite = null;
		}
		else if (buttonName == "Share")
		{
			Yodo1SDK.CustomEvent("Clear_Share", null, null);
			share.SetActive(true);
			shareScoreLabel.text = totalScore.ToString();
			shareLevelLabel.text = level.ToString();
			// The captured image path and a message formatted with level and score go to the share
			// call; the outcome arrives in ShareCallBack.
			string imagePath = ShareCamera.Instance.StartCapture();
			SNSShareData snsdata = new SNSShareData();
			snsdata.image = imagePath;
			snsdata.status = string.Format(LocalizationManager.GetTermTranslation("MESSAGES/SHARE", false), level, totalScore);
			print(snsdata.status);
			Yodo1SDK.Share(ShareCallBack, snsdata);
		}
		else if (buttonName == "ShareClose")
		{
			ShareCannel();
		}
		else if (buttonName == "Next")
		{
			base.StartCoroutine(this.GotoTheNextLevel((!animationForceToFinish) ? 0f : 0.5f));
			Yodo1SDK.CustomEvent("Clear_Click_Next", string.Empty, null);
			if (level == 1)
			{
				AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_NextLevel");
			}
			this.LogEvent("Next");
			sharePicture.sprite = null;
		}
	}

	/// <summary>
	/// Success keeps the share panel open with the page buttons disabled; failure closes the panel
	/// and re-enables them.
	/// </summary>
	void ShareCallBack(bool isSuccess)
	{
		if (!isSuccess)
		{
			Yodo1SDK.CustomEvent("Clear_Share_Faild", null, null);
			ShareCannel();
		}
		else
		{
			Yodo1SDK.CustomEvent("Clear_Share_Success", null, null);
			ShareOpen();
		}

		AppleReviewManager.ShowSharePopup(isSuccess);
	}

	void ShareOpen()
	{
		btnRestart.isActive = false;
		btnNext.isActive = false;
		btnShare.isActive = false;
		share.SetActive(true);
	}

	void ShareCannel()
	{
		btnRestart.isActive = true;
		btnNext.isActive = true;
		btnShare.isActive = true;
		share.SetActive(false);
	}

	/// <summary>
	/// Returns to the map at the same level, records it as the retry level, then closes the popup.
	/// </summary>
	private IEnumerator RestartGame(float delay)
	{
		yield return base.StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		this.gameController.GoBackToMap(this.level, true, false);
		this.dataManager.userRetryLevel = this.level;
		this.popup.Close(true, true);
	}
	/// <summary>
	/// Same path as the Next button, used by the physical back button.
	/// </summary>
	private void PressedNextLevel(bool isAnmationFinished = false)
	{
		base.StartCoroutine(this.GotoTheNextLevel((!isAnmationFinished) ? 0f : 0.5f));
		Yodo1SDK.CustomEvent("Clear_Click_Next", string.Empty, null);
		if (this.level == 1)
		{
			AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_NextLevel");
		}
		this.LogEvent("Next");
		sharePicture.sprite = null;
	}

	/// <summary>
	/// The next level is clamped to the level count; e.g. finishing level 60 of 60 stays on 60.
	/// </summary>
	private IEnumerator GotoTheNextLevel(float delay)
	{
		yield return base.StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		int nextLevel = Mathf.Min(this.level + 1, this.dataManager.GetTotalLevelCount(this.gameController.levelSetName));
		this.dataManager.userNextLevel = nextLevel;
		this.gameController.GoBackToMap(nextLevel, true, true);
	}
	private void LogEvent(string eventName)
	{
        AnalyticsManager.LogEvent("UI:LevelComplete:" + eventName);
	}
	public override void OnButtonStatusChanged(bool enabled)
	{
		this.btnRestart.isActive = enabled;
		this.btnNext.isActive = enabled;
		this.btnShare.isActive = enabled;
	}
	/// <summary>
	/// Closing also passes through TryToLeavePage first, so a pending reward is shown instead.
	/// </summary>
	public override void OnCloseButtonPressed()
	{
		bool animationForceToFinish;
		if (!this.TryToLeavePage(out animationForceToFinish))
		{
			return;
		}
		this.gameController.GoBackToMap(false);
		this.LogEvent("Close");
	}
	/// <summary>
	/// Always snaps running animations first. Returns false only when a level reward is pending,
	/// showing it after 0.25 s if animations were just snapped, or at once otherwise.
	/// </summary>
	private bool TryToLeavePage(out bool animationForceToFinish)
	{
		animationForceToFinish = this.FinishAnimations();
		if (this.levelRewardDataToShow != null)
		{
			if (animationForceToFinish)
			{
				base.StartCoroutine(this.ShowLevelRewardsPopup(0.25f));
			}
			else
			{
				this.ShowLevelRewardsPopup();
			}
			return false;
		}
		return true;
	}
	/// <summary>
	/// Starts the score chain and the star coroutine in parallel; Init must already have run.
	/// </summary>
	public override void OnEnterScreen()
	{
		base.OnEnterScreen();
		this.PlayScoreAnimation();
		base.StartCoroutine(this.PlayScoreStarAnimation());
	}
	/// <summary>
	/// Kills tweens on this component and, if stars are mid-drop, on their transforms and
	/// renderers; clearing the flag also stops ShowScoreStar coroutines that are waiting.
	/// </summary>
	public override void OnWillExitScreen()
	{
		base.OnWillExitScreen();
		HOTween.Kill(this);
		if (this.isStarAnimPlaying)
		{
			GameObject[] array = this.stars;
			foreach (GameObject gameObject in array)
			{
				HOTween.Kill(gameObject.transform);
				HOTween.Kill(gameObject.GetComponent<Renderer>());
			}
			this.isStarAnimPlaying = false;
		}
	}
	/// <summary>
	/// Back goes straight to the next-level path.
	/// </summary>
	public override void OnPhysicalBackButtonPressed()
	{
		base.OnPhysicalBackButtonPressed();
		this.PressedNextLevel(false);
	}
}
