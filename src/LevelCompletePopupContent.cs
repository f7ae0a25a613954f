/*
 * Runs the level-complete popup. Init reads the finished level's stats, splits the score into
 * bamboo, time, slash and optional combo parts, derives stars and a coin reward, passes the result
 * to the data manager and reports it. When the popup enters the screen, two chains run side by
 * side. One counts up each score part in turn, then shows the total and counts up the coins. The
 * other drops stars one by one and then starts idle pulses. Leaving first snaps any running chain
 * to its end state, and a pending level reward popup is shown instead of leaving.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class LevelCompletePopupContent : PopupContent {
	
	/// <summary>
	/// Used only to estimate the length of the score sequence in PlayScoreStarAnimation.
	/// </summary>
	private const float scoreTitleAnimTime = 0.1f;
	private const float scoreAnimTime = 0.5f;
	
	private GameController gameController;
	private DataManager dataManager;
	private SoundManager soundManager;
	
	private QualityManager.QualityLevel qualityLevel;
	
	private int level;
	
	private int totalScore;
	private int totalStar;
	private int totalRewards;
	
	/// <summary>
	/// HOTween tweens these fields through Prop by their name strings, so renaming one breaks its
	/// tween silently; NonSerialized keeps Unity from saving them with the object.
	/// </summary>
	[System.NonSerialized]
	public int scoreAnimScore;
	/// <summary>
	/// Index into scoreAnimSteps of the part now shown; PlayScoreAnim sets it and
	/// ShowScoreAnimation reads it.
	/// </summary>
	private int scoreAnimStep;
	[System.NonSerialized]
	public int rewardAnimReward;
	[System.NonSerialized]
	public float starAnimRotation;
	/// <summary>
	/// Each flag is true while its chain runs; FinishAnimations uses them to decide what to snap to
	/// its end state.
	/// </summary>
	private bool isStarAnimPlaying;
	private bool isScoreAnimPlaying;
	private bool isRewardAnimPlaying;
	
	/// <summary>
	/// Score parts in display order, filled by Init; totalScore is their sum.
	/// </summary>
	private List<ScoreAnimItem> scoreAnimSteps = new List<ScoreAnimItem>();
	/// <summary>
	/// Non-null while a level reward popup is still to be shown; cleared once shown so it appears
	/// only once.
	/// </summary>
	private RewardData levelRewardDataToShow;
	
	/// <summary>
	/// -1 when no star is mid-drop, otherwise the star whose drop has started but not finished, so
	/// a forced finish can still play its sound.
	/// </summary>
	private int playingStarAnimIndex = -1;
	
	[Header("Sounds")]
	public AudioClip[] soundStars;
	
	[Header("Linked Objects")]
	public GameObject[] stars;
	public GameObject[] starBgs;
	public ParticleSystem[] starParticles;
	
	public SpriteRenderer masterSpriteRenderer;
	
	public TMPro.TextMeshPro scoreTitleLabel;
	public TMPro.TextMeshPro scoreLabel;
	
	public TMPro.TextMeshPro rewardTitleLabel;
	public TMPro.TextMeshPro rewardLabel;
	public Transform rewardIcon;
	
	public StandardButton btnRestart;
	public StandardButton btnNext;
	
	/// <summary>
	/// Must run before OnEnterScreen, since it fills scoreAnimSteps, totalScore, totalStar and
	/// totalRewards that the animations read.
	/// </summary>
	public void Init(GameController controller) {
		
		gameController = controller;
		
		soundManager = controller.soundManager;
		dataManager = DataManager.Instance;
		
		// get quality level for resource balance
		qualityLevel = QualityManager.qualitySettings.gameQuality;
		
		//
		// Get game result values
		//
		string levelSetName = gameController.levelSetName;
		LevelMode levelMode = gameController.levelMode;
		level = gameController.level;

		AssetManager assetManager = (AssetManager)FindObjectOfType(typeof(AssetManager));
		
		LevelSettings levelSettings = dataManager.GetLevelData(levelSetName, level).settings;

		// get current user data
		LevelProgressData levelProgressData = dataManager.GetUserLevelProgress(levelSetName, levelMode, level);
		
		// Header
		popup.SetTitleText(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_X"), level));
		
		// Reward
		rewardTitleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/REWARDS");
		
		btnNext.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/NEXT").ToUpper();
		
		
		LevelStats levelStats = gameController.levelStats;
		
		int slashScore;
		int timeScore;
		int bambooScore;
		int comboScore;
		// Fills the four parts from the level stats, settings and mode.
		miraTo.Math.CalculateScore(levelStats.slashCount, levelStats.levelTime, levelStats.shapePercentage, levelStats.maxCombo, levelSettings, levelMode, out slashScore, out timeScore, out bambooScore, out comboScore);

		// Score titles
		AddScoreAnimation(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/BAMBOO"), bambooScore);
		AddScoreAnimation(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/TIME"), timeScore);
		AddScoreAnimation(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/SLASH"), slashScore);
		if(comboScore > 0) {
			AddScoreAnimation(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/X_COMBO"), levelStats.maxCombo), comboScore);
		}
		
		// Stars stay hidden until ShowScoreStar activates them one by one.
		foreach(GameObject star in stars) {
			star.SetActive(false);
		}
		
		// calculate total score
		totalScore = 0;
		foreach(ScoreAnimItem item in scoreAnimSteps) {
			totalScore += item.score;
		}
		
		// calculate total achieved stars from the total score
		totalStar = miraTo.Math.CalculateLevelStar(totalScore);
		
		// Only stars beyond the stored count earn coins, e.g. stored 1 and now 3 gives 2 times
		// levelCompleteReward; with no gain the reward is 0.
		int newlyEarnedStars = totalStar - levelProgressData.stars;
		totalRewards = (newlyEarnedStars > 0) ? GetRewardAmount(newlyEarnedStars) : 0;
		
		// Lays out the label at 0 before the coin count-up starts.
		SetReward(0);
		
		// Sprite name is built from mode and star count, e.g. Casual with 2 stars gives "Master
		// Success 2".
		string starSprite = (levelMode == LevelMode.Casual) ? ("Master Success " + totalStar) : ("Ninja Success " + totalStar);
		masterSpriteRenderer.sprite = assetManager.GetSprite(starSprite);
		
		dataManager.LevelComplete(levelSetName, levelMode, level, totalScore, totalStar, totalRewards);
		gameController.musicManager.Play("Level Complete");
		
		// When non-null, this reward popup is shown after the coin count-up or when the player
		// tries to leave.
		levelRewardDataToShow = dataManager.rewardManager.GetLevelReward(level, levelSetName, levelMode);
		
		//
		// Records
		//
		AchievementManager.LevelCompleted(level, gameController);

		//analyse
		AnalyticsManager.LevelCompleted(levelSetName, levelMode, level, totalScore);
	} // Init
	
	
	/// <summary>
	/// Negative parts are ignored, so they add nothing to totalScore either.
	/// </summary>
	private void AddScoreAnimation(string title, int score) {
		
		if(score < 0) {
			return;
		}
		
		scoreAnimSteps.Add(new ScoreAnimItem(title, score));
		
	} // AddScoreAnimation
	
	//
	// Score animations
	//
	
	private void PlayScoreAnimation() {
		
		// The running counter starts at 0; each step adds its part on top.
		isScoreAnimPlaying = true;
		scoreAnimScore = 0;
		
		PlayScoreAnim(0);
		
	} // PlayScoreAnimation
	
	private void PlayScoreAnimNextStep() {
		
		PlayScoreAnim(scoreAnimStep + 1);
		
	} // PlayScoreAnimNextStep
	
	/// <summary>
	/// The first part counts up at once; later parts fade their title in first and count up from
	/// the fade's completion callback. Past the end the step resets and the chain moves on, so an
	/// empty list goes straight to the total title.
	/// </summary>
	private void PlayScoreAnim(int step) {
		
		if(scoreAnimSteps.Count > step) {
			scoreAnimStep = step;
			
			scoreTitleLabel.text = scoreAnimSteps[step].title;
			
			if(step > 0) {
				
				FadeScoreTitle(0f, 1f, "ShowScoreAnimation");
				
			} else {
				
				ShowScoreAnimation();
				
			} // step > 0
			
		} else {
			
			scoreAnimStep = 0;
			OnScoreAnimationDidFinish();
			
		} // scoreAnimSteps.Count > step
		
	} // PlayScoreAnim
	
	/// <summary>
	/// The callback is named by string and invoked on this GameObject, so it must match a method
	/// name here. Only a fade-in also pops the title from 1.3 scale down to its current scale.
	/// </summary>
	private void FadeScoreTitle(float from, float to, string onCompleteFunction) {
		
		Color color = scoreTitleLabel.color;
		
		color.a = from;
		scoreTitleLabel.color = color;
		
		Color toColor = color;
		toColor.a = to;
		
		HOTween.To(scoreTitleLabel, 0.15f, new TweenParms().Prop("color", toColor).OnComplete(this.gameObject, onCompleteFunction));

		if(from < to) {
			HOTween.From(scoreTitleLabel.transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1.3f, 1.3f, 1f)));
		} // from < to
		
	} // FadeScoreTitle
	
	/// <summary>
	/// Counts on from the running sum, e.g. bamboo 500 then time 300 counts 500 to 800.
	/// </summary>
	private void ShowScoreAnimation() {
		
		int animScore = scoreAnimSteps[scoreAnimStep].score;
		
		int fromScore = scoreAnimScore;
		int toScore = scoreAnimScore + animScore;
		
		ShowScoreAnimation(fromScore, toScore);
		
	} // ShowScoreAnimation
	
	private void ShowScoreAnimation(int from, int to) {
		
		// update score label
		scoreAnimScore = from;
		OnScreAnimationUpdate();
		
		// Each part counts for 0.75 s, refreshing the label on every tween update.
		HOTween.To(this, 0.75f, new TweenParms().Prop("scoreAnimScore", to).OnUpdate(OnScreAnimationUpdate).OnComplete(this.gameObject, "OnScoreAnimationDidFinish") );
		
	} // ShowScoreAnimation
	
	private void OnScreAnimationUpdate() {
		
		// "n0" gives group separators and no decimals.
		scoreLabel.text = scoreAnimScore.ToString("n0");
		
	} // OnScreAnimationUpdate
	
	private void OnScoreAnimationDidFinish() {
		
		// After the title fades out, either the next part starts or the total title appears.
		FadeScoreTitle(1f, 0f, (scoreAnimSteps.Count > scoreAnimStep + 1) ? "PlayScoreAnimNextStep" : "ShowScoreTotalTitle");
		
	} // OnScoreAnimationDidFinish
	
	/// <summary>
	/// The score flag is cleared here while the total title fades in; its fade completion starts
	/// the coin count-up, so coins always follow the score chain.
	/// </summary>
	private void ShowScoreTotalTitle() {
		
		scoreTitleLabel.text = GetScoreTotalTitle();
		scoreLabel.text = totalScore.ToString("n0");
		
		FadeScoreTitle(0f, 1f, "PlayRewardAnimation");
		
		isScoreAnimPlaying = false;
		
	} // ShowScoreTotalTitle
	
	private string GetScoreTotalTitle() {
		
		return I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/TOTAL");
		
	} // GetScoreTotalTitle
	
	/// <summary>
	/// Runs alongside the score chain; stars are spaced 0.65 s apart, with the first shown at once.
	/// </summary>
	private IEnumerator PlayScoreStarAnimation() {
		
		isStarAnimPlaying = true;
		
		// wait until score animation is finished
		float totalScoreAnimTime = scoreAnimSteps.Count * (scoreTitleAnimTime + scoreAnimTime + scoreTitleAnimTime);
		float delay = totalScoreAnimTime - 1.75f;
		delay = 0f;	// don't wait
		
		if(delay > 0f) {
			yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
		}
		
		if(totalStar > 0) {
			StartCoroutine(ShowScoreStar(0, 0.65f));
		}
		
	} // PlayScoreStarAnimation
	
	/// <summary>
	/// Each star starts the next one after a real-time delay that ignores time scale; a cleared
	/// flag stops the chain at the next star.
	/// </summary>
	private IEnumerator ShowScoreStar(int index, float delay) {
		
		// If the score anim is not playing, exit the animation.
		if(!isStarAnimPlaying) {
			// don't wait. just exit the animation for the user's touch
			yield break;
		}
		
		playingStarAnimIndex = index;
		
		stars[index].SetActive(true);
		
		Transform t = stars[index].transform;
		Transform bgT = starBgs[index].transform;
		
		float animTime;
		Vector3 startScale;
		
		//increase the animation time and distance when it is high quality device
		if(qualityLevel == QualityManager.QualityLevel.High) {
			animTime = 0.3f;
			startScale = new Vector3(7f, 7f, 1f);
		} else {
			animTime = 0.2f;
			startScale = new Vector3(2.5f, 2.5f, 1f);
		}
	
		Vector3 pos = t.localPosition;
		// The star moves in from one unit lower z back to its place.
		pos.z--;
		
		HOTween.From(t, animTime, new TweenParms().Prop("localPosition", pos).Ease(EaseType.EaseOutQuad));
		
		t.localScale = startScale;
        // Scales down to the background's scale; completion receives the index.
        HOTween.To(t, animTime, new TweenParms().Prop("localScale", bgT.localScale).Ease(EaseType.EaseOutQuad).OnComplete(OnScoreStarAnimDidFinish, index));
		
		// Spins from 2000 or 70 degrees to the background's z angle, applied to the star on each
		// update.
		starAnimRotation = (qualityLevel == QualityManager.QualityLevel.High) ? 2000f : 70;
		
		HOTween.To(this, animTime, new TweenParms().Prop("starAnimRotation", bgT.localRotation.eulerAngles.z).Ease(EaseType.EaseOutSine).OnUpdate(OnScoreStarRotationAnimUpdate, t));
		
		t.localRotation = Quaternion.Euler(0f, 0f, Random.Range(4000f, 5000f));
		HOTween.To(t, animTime, new TweenParms().Prop("localRotation", bgT.localRotation).Ease(EaseType.EaseOutSine));
		
		SpriteRenderer r = stars[index].GetComponent<SpriteRenderer>();
		// Fades in from transparent over half the fly-in time.
		HOTween.From(r, animTime * 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseOutQuad));
		
		// show the next star unless this is the last one
		if(index < totalStar - 1) {
            yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
			StartCoroutine(ShowScoreStar(index + 1, delay));
		}
		
	} // ShowScoreStar
	
	/// <summary>
	/// parms[0] is the star transform passed with the rotation tween.
	/// </summary>
	private void OnScoreStarRotationAnimUpdate(TweenEvent data) {
		
		Transform t = (Transform) data.parms[0];
		t.localRotation = Quaternion.Euler(0f, 0f, starAnimRotation);
		
	} // OnScoreStarRotationAnimUpdate
	
	/// <summary>
	/// Runs when a star lands: emits 150 or 50 particles, shakes the popup and plays the sound for
	/// that index.
	/// </summary>
	private void OnScoreStarAnimDidFinish(TweenEvent data) {
		
		int index = (int) data.parms[0];
		starParticles[index].gameObject.SetActive(true);
		//increase the amount of particles for high quality device
        starParticles[index].Emit((qualityLevel == QualityManager.QualityLevel.High) ? 150 : 50);
		
		// Parented under its background so the idle pulse on the background also scales the star.
		stars[index].transform.parent = starBgs[index].transform;
		
		popup.Shake(0.075f, 0.35f);
		
		soundManager.Play(soundStars[index]);
		
		playingStarAnimIndex = -1;
		
		// Only the last star clears the flag and starts the idle pulses.
		if(index == totalStar - 1) {
			// The last star animation is finished. star idle animation starts.
			isStarAnimPlaying = false;
			PlayStarIdleAnimation();
		}
		
	} // OnScoreStarAnimDidFinish
	
	/// <summary>
	/// Every cycle lasts 6.2 s (e.g. 2 + 0.3 + 0.2 + 0.3 + 3.4), so the stagger between the three
	/// stars stays fixed while they loop.
	/// </summary>
	private void PlayStarIdleAnimation() {
		
		PlayStarIdleAnimation(0, 2f, 3.4f);
		PlayStarIdleAnimation(1, 2.2f, 3.2f);
		PlayStarIdleAnimation(2, 2.4f, 3);
		
	} // PlayStarIdleAnimation
	
	private void PlayStarIdleAnimation(int starIndex, float startDelay, float endDelay) {
		
		Transform t = starBgs[starIndex].transform;
		Vector3 scale = t.localScale;
		
		Tweener t1 = HOTween.To(t, 0.3f, new TweenParms().Prop("localScale", scale * 1.03f).Ease(EaseType.EaseOutSine) );
		Tweener t2 = HOTween.To(t, 0.3f, new TweenParms().Prop("localScale", scale).Ease(EaseType.EaseOutSine) );
		
		Sequence seq = new Sequence(new SequenceParms());
		seq.AppendInterval(startDelay);
		seq.Append(t1);
		seq.AppendInterval(0.2f);
		seq.Append(t2);
		seq.AppendInterval(endDelay);
		
		// -1 loops forever.
		seq.loops = -1;
		seq.loopType = LoopType.Restart;
		
		seq.Play();
		
	} // PlayStarIdleAnimation
	
	/// <summary>
	/// rewardAnimReward counts from its current value to totalRewards in 0.3 s; with no reward the
	/// finish step runs at once.
	/// </summary>
	private void PlayRewardAnimation() {
		
		isRewardAnimPlaying = true;
		
		if(totalRewards <= 0) {
			OnRewardAnimationDidFinish();
			return;
		}
		
		HOTween.To(this, 0.3f, new TweenParms().Prop("rewardAnimReward", totalRewards).OnUpdate(OnRewardAnimationUpdate).OnComplete(this.gameObject, "OnRewardAnimationDidFinish"));
		
	} // PlayRewardAnimation
	
	private void OnRewardAnimationUpdate() {
		
		SetReward(rewardAnimReward);
		
	} // OnRewardAnimationUpdate
	
	/// <summary>
	/// Shows the pending level reward popup automatically at the end of the coin count-up.
	/// </summary>
	private void OnRewardAnimationDidFinish() {
		
		isRewardAnimPlaying = false;
		
		if(levelRewardDataToShow != null) {
			ShowLevelRewardsPopup();
		}
		
	} // OnRewardAnimationDidFinish
	
	/// <summary>
	/// Centres label and icon as one group. E.g. label 0.6, icon 0.3, spacing 0.05: total 0.95,
	/// label x -0.175, icon x 0.325, leaving a 0.05 gap.
	/// </summary>
	private void SetReward(int coinCount) {
		
		rewardLabel.text = coinCount.ToString();
		
		float spacing = 0.05f;
		
		float labelWidth = Ixtefen.Utils.GetTextWidth(rewardLabel);
		float iconWidth = rewardIcon.GetComponent<Renderer>().bounds.size.x;		
		
		float totalWidth = labelWidth + iconWidth + spacing;
		
		float labelX = -totalWidth * 0.5f + labelWidth * 0.5f;
		
		Transform transform;
		
		transform = rewardLabel.transform;
		Vector3 pos = transform.localPosition;
		pos.x = labelX;
		transform.localPosition = pos;

		transform = rewardIcon;
		pos = transform.localPosition;
		pos.x = totalWidth * 0.5f - iconWidth * 0.5f;
		transform.localPosition = pos;
		
	} // SetReward
	
	/// <summary>
	/// E.g. levelCompleteReward 10 and 2 new stars gives 20.
	/// </summary>
	private int GetRewardAmount(int starCount) {
		
		return dataManager.basicSettings.levelCompleteReward * starCount;
		
	} // GetRewardAmount
	
	/// <summary>
	/// Snapping cascades: forcing the stars also forces score and reward, and forcing the score
	/// also forces the reward. Returns true if anything was snapped.
	/// </summary>
	private bool FinishAnimations() {
		
		bool isStarForcedToFinish = false;
		bool isScoreForcedToFinish = false;
		bool isRewardForcedToFinish = false;

		if(isStarAnimPlaying) {
			//
			//  score star animation!!!
			//
			
			int i;
			
			for(i = 0; i < totalStar; i++) {
				
				Transform t = stars[i].transform;
				Transform bgT = starBgs[i].transform;
				SpriteRenderer r = stars[i].GetComponent<SpriteRenderer>();
				
				// position, scale and rotation
				HOTween.Kill(t);
				HOTween.Kill(r);
				
				// Puts each earned star in its landed state under its background with an identity
				// local transform.
				t.parent = bgT.transform;
				t.localPosition = Vector3.zero;
				t.localScale = Vector3.one;
				t.localRotation = Quaternion.identity;
				
				// alpha
				r.color = Color.white;
				
				// active
				t.gameObject.SetActive(true);
			
			} // star count
			
			// The star whose drop was cut short still gets its sound.
			if(playingStarAnimIndex >= 0) {
				// play star animation sound
				soundManager.Play(soundStars[playingStarAnimIndex]);
			}
			
			isStarAnimPlaying = false;
			isStarForcedToFinish = true;
			
		} // isStarAnimPlaying
		
		if(isStarForcedToFinish || isScoreAnimPlaying) {
			//
			// score animation!!!
			//
			
			HOTween.Kill(scoreTitleLabel);
			HOTween.Kill(scoreTitleLabel.transform);
			
			// score title
			Color c = scoreTitleLabel.color;
			c.a = 1f;
			scoreTitleLabel.color = c;
			
			scoreTitleLabel.transform.localScale = Vector3.one;
			scoreTitleLabel.text = GetScoreTotalTitle();
			scoreLabel.text = totalScore.ToString("n0");
			
			isScoreAnimPlaying = false;
			isScoreForcedToFinish = true;
			
		} // isScoreAnimPlaying
		
		// The coin label jumps to its final value; the pending reward popup is left for
		// TryToLeavePage.
		if(isStarForcedToFinish || isScoreForcedToFinish || isRewardAnimPlaying) {
			//
			// reward animation!!!
			//
			isRewardAnimPlaying = false;
			isRewardForcedToFinish = true;
			
			SetReward(totalRewards);
			
		} // isRewardAnimPlaying
		
		if(isStarForcedToFinish || isScoreForcedToFinish || isRewardForcedToFinish) {
			//
			// kill unexpected animations
			//
			HOTween.Kill(this);
			
			return true;
		} // forced to finish
		
		return false;
		
	} // FinishAnimations
	
	/// <summary>
	/// Waits in real time, ignoring time scale.
	/// </summary>
	private IEnumerator ShowLevelRewardsPopup(float delay) {
		
		yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));

		ShowLevelRewardsPopup();
		
	} // ShowLevelRewardsPopup
	
	/// <summary>
	/// Guard and clearing make repeated calls show the popup only once.
	/// </summary>
	private void ShowLevelRewardsPopup() {

		// check if shown
		if(levelRewardDataToShow == null) {
			return;
		}
		
		Popup popup = PopupManager.CreateLevelReward(levelRewardDataToShow);
		popup.Show(true);
		
		levelRewardDataToShow = null;

	} // ShowLevelRewardsPopup
	
	//
	// Lisners
	//
	
	void On_ButtonUp(Button button) {
		
		// Buttons act only once TryToLeavePage allows; after a forced finish the action waits 0.5
		// s so the final state is seen.
		if(button == null) {
			return;
		}

		bool animationForceToFinish;
		if(TryToLeavePage(out animationForceToFinish) == false) {
			return;
		}
		
		switch(button.buttonName) {
			
		case "Restart":
			StartCoroutine(RestartGame(animationForceToFinish ? 0.5f : 0f));
			LogEvent("Restart");
			break;
			
		case "Next":			
			StartCoroutine(GotoTheNextLevel(animationForceToFinish ? 0.5f : 0f));
			LogEvent("Next");
			break;
		} // button.name
		
	} // On_ButtonUp
	
	private IEnumerator RestartGame(float delay) {
		
		yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));

		// The controller's ReStartGame runs as the close callback after this popup closes.
		gameController.HardReset(); 
		popup.SetCloseCallBack(gameController.gameObject, "ReStartGame");
		popup.Close(true);
		
	} // RestartGame
	
	private IEnumerator GotoTheNextLevel(float delay) {
		
		yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));

		// Clamped to the set's level count, e.g. level 30 of 30 stays 30.
		int nextLevel = Mathf.Min(level + 1, dataManager.GetTotalLevelCount(gameController.levelSetName));
		gameController.GoBackToMap(nextLevel, true);
		
	} // GotoTheNextLevel
	
	private void LogEvent(string eventName) {
		
		AnalyticsManager.LogEvent("UI:LevelComplete:" + eventName);
		
	} // LogEvent
	
	
	// popup content events
	public override void OnButtonStatusChanged(bool enabled) {
		
		btnRestart.isActive = enabled;
		btnNext.isActive = enabled;
		
	} // OnButtonStatusChanged
	
	
	// popup content events
	public override void OnCloseButtonPressed() {
		
		bool animationForceToFinish;
		if(TryToLeavePage(out animationForceToFinish)) {
			gameController.GoBackToMap(false);
			
			LogEvent("Close");
		} // TryToLeavePage
		
	} // OnCloseButtonPressed
	
	/// <summary>
	/// With a pending reward, the first leave attempt shows the reward popup and blocks; that call
	/// clears the pending reward, so the next attempt leaves. After a forced finish the popup waits
	/// 0.25 s.
	/// </summary>
	private bool TryToLeavePage(out bool animationForceToFinish) {
		
		animationForceToFinish = FinishAnimations();
		
		if(levelRewardDataToShow != null) {
			if(animationForceToFinish) {
				StartCoroutine(ShowLevelRewardsPopup(0.25f));
			} else {
				ShowLevelRewardsPopup();
			}
			return false;
		}
		return true;
		
	} // TryToLeavePage
	
	/// <summary>
	/// Starts both chains together; Init must have run.
	/// </summary>
	public override void OnEnterScreen() {
		
		base.OnEnterScreen();
		
		PlayScoreAnimation();
		StartCoroutine(PlayScoreStarAnimation());
		
	} // OnEnterScreen
	
	public override void OnWillExitScreen() {
		
		base.OnWillExitScreen();
		
		// Clearing the star flag also makes a waiting ShowScoreStar stop at its check.
		HOTween.Kill(this);
		
		// if the animation is playing, forcely stop the animation.
		if(isStarAnimPlaying) {
			
			foreach(GameObject obj in stars) {
				HOTween.Kill(obj.transform);
				HOTween.Kill(obj.GetComponent<Renderer>());
			}
			
			isStarAnimPlaying = false;
		}
		
	} // OnWillExitScreen
	
} // LevelCompletePopupContent
