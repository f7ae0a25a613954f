/*
 * Chooses, launches and pools bonuses after a cut, then turns touches into power-ups and tracks
 * missed bonuses to drive a touch tutorial and reminder. SetBonuses builds, for each level, a list
 * of unlocked types with their thresholds and one inactive instance of each. ThrowBonus filters
 * that list by the cut percentage, the active power-up and which stars can be affected, picks one
 * type, and computes a launch that GenerateBonus performs after a delay. Bonus instances call back
 * OnBonusTouched or OnBonusMissed, and both update the miss count through SetBonusMissCount. That
 * count is saved in OnDestroy and restored in Start, and tutorial events switch the tutorial and
 * reminder flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using miraTo;

/// <summary>
/// Pairs a bonus type with its threshold from the level data; ThrowBonus offers the type only when
/// the cut percentage is at least this value.
/// </summary>
internal struct BonusSettings
{
	public BonusType type;
	public float percentage;

	public BonusSettings(BonusType type, float percantage)
	{
		this.type = type;
		percentage = percantage;
	}
}

/// <summary>
/// Bundles the launch arguments because GenerateBonus is started by name and takes one parameter.
/// </summary>
internal struct BonusThrowData
{
	public BonusType type;
	public Vector3 position;
	public Vector3 force;
	public float delay;

	public BonusThrowData(BonusType type, Vector3 position, Vector3 force, float delay)
	{
		this.type = type;
		this.position = position;
		this.force = force;
		this.delay = delay;
	}
}

public class BonusController : MonoBehaviour
{
	private DataManager dataManager;
	private LevelStats levelStats;
	private List<Star> stars;

	/// <summary>
	/// Pool of instances, reused whenever inactive; the tmp lists are scratch lists cleared after
	/// use so each throw avoids new allocations.
	/// </summary>
	private List<Bonus> bonuses = new List<Bonus>(5);
	private List<BonusSettings> bonusSettings;
	private List<BonusSettings> tmpQuickList = new List<BonusSettings>(5);
	private List<BonusSettings> tmpBiggestList = new List<BonusSettings>(5);
	private List<BonusSettings> tmpBonuses = new List<BonusSettings>(5);

	private Transform bonusContainer;
	private bool interactionEnable;
	private bool isTutorialEnabled;
	private bool isBonusTouchTutorialEnabled;
	private bool isBonusTouchReminderEnabled;

	private bool priorityBiggestPercentageBonus;
	private float bonusPriorityPercentageToleration;
	private bool bonusTouchHelperEnabled;
	private int bonusMissCountForTouchReminder;
	private int bonusMissCountForResetTouchTutorial;

	/// <summary>
	/// Starts at −1 so the first SetBonusMissCount call in Start passes the equality check even
	/// when the stored count is 0.
	/// </summary>
	private int _bonusMissCount = -1;

	[Header("Linked Objects")]
	public GameController gameController;

	public PowerUpController powerUpController;
	public AssetManager assetManager;
	public TutorialManager tutorialManager;

	[Header("Settings")]
	public float bonusGenerateDelay = 1;

	public float bonusGenerateZ = -0.5f;
	public Vector3 bonusGenerateForceMin = new Vector3(25, 300, -5);
	public Vector3 bonusGenerateForceMax = new Vector3(50, 350, -20);

	private void Awake()
	{
		this.dataManager = DataManager.Instance;
	}

	private void Start()
	{
		this.stars = this.gameController.stars;
		this.levelStats = this.gameController.levelStats;

		var settings = this.dataManager.basicSettings;

		this.priorityBiggestPercentageBonus = settings.priorityBiggestPercentageBonus;
		this.bonusPriorityPercentageToleration = settings.bonusPriorityPercentageToleration;

		this.bonusMissCountForResetTouchTutorial = settings.bonusMissCountForResetTouchTutorial;
		this.bonusMissCountForTouchReminder = settings.bonusMissCountForTouchReminder;
		var bonusTouchReminderLevelLimit = settings.bonusTouchReminderLevelLimit;
		var lastFinishedLevel = Mathf.Max(
			this.dataManager.GetLastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual),
			this.dataManager.GetLastFinishedLevel(Level.mainLevelSetName, LevelMode.Ninja)
		);
		// A limit of 0 or less turns the helper on for everyone; otherwise the player must have
		// finished a level beyond it, e.g. limit 5 needs level 6.
		this.bonusTouchHelperEnabled = bonusTouchReminderLevelLimit <= 0 || bonusTouchReminderLevelLimit < lastFinishedLevel;

		// If the helper is off, SetBonusMissCount returns at once and the count stays −1.
		this.SetBonusMissCount(this.dataManager.bonusMissCountForReminder);
	}

	public void SetBonuses(int level, List<LevelBonusData> data)
	{
		if (this.bonusSettings == null)
		{
			this.bonusSettings = new List<BonusSettings>();
		}
		else
		{
			this.bonusSettings.Clear();
		}

		// Instances from the previous level are destroyed before the new set is built.
		if (this.bonuses.Count > 0)
		{
			foreach (var bonus in this.bonuses)
			{
				Destroy(bonus.gameObject);
			}
			this.bonuses.Clear();
		}

		if (this.bonusContainer == null)
		{
			this.bonusContainer = new GameObject("- Bonuses").transform;
		}

		var unlokedBonus = false;
		foreach (var item in data)
		{
			if (item.enabled)
			{
				var type = item.type;
				var isUnlocked = this.dataManager.IsBonusUnlocked(type);

				// Unlocks a type once its unlock level is reached; the save happens once, after
				// the loop.
				if (!isUnlocked && this.dataManager.GetBonusUnlockLevel(type) <= level)
				{
					this.dataManager.BonusUnlocked(type, false);
					isUnlocked = true;
					unlokedBonus = true;
				}

				if (isUnlocked)
				{
					var bonus = this.CreateBonus(type);
					if (bonus != null)
					{
						// Created inactive so the first GetBonus for this type reuses it.
						bonus.gameObject.SetActive(false);
						this.bonuses.Add(bonus);
						this.bonusSettings.Add(new BonusSettings(type, item.percentage));
					}
				}
			}
		}

		// Starts only with at least one bonus, no active tutorial, and the bonus-touch tutorial
		// not yet completed.
		if (this.CanStartBonusTouchTutorial())
		{
			this.isBonusTouchTutorialEnabled = true;
		}

		if (unlokedBonus)
		{
			this.dataManager.SaveUserData();
		}
	}

	private Bonus CreateBonus(BonusType type)
	{
		var prefab = this.assetManager.GetBonusPrefab(type);
		if (prefab == null)
		{
			return null;
		}

		var obj = Instantiate(prefab);
		obj.transform.parent = this.bonusContainer;
		obj.name = "Bonus - " + type;

		var bonus = obj.GetComponent<Bonus>();
		bonus.controller = this;

		return bonus;
	}

	/// <summary>
	/// Reactivates and resets the first inactive instance of the type; if there is none, it creates
	/// another and adds it to the pool.
	/// </summary>
	private Bonus GetBonus(BonusType type)
	{
		foreach (var bonus in this.bonuses)
		{
			var go = bonus.gameObject;
			if (go.activeSelf == false && bonus.type == type)
			{
				go.SetActive(true);
				bonus.Reset();
				return bonus;
			}
		}

		var newBonus = this.CreateBonus(type);
		this.bonuses.Add(newBonus);

		return newBonus;
	}

	public void ThrowBonus(float percantage, IntersectionPoint point1, IntersectionPoint point2, Vector3 shapeForce)
	{
		// Nothing is thrown without configured bonuses or without stars.
		if (this.bonusSettings == null || this.bonusSettings.Count == 0 || this.stars.Count == 0)
		{
			return;
		}

		// A type qualifies when its threshold is reached and it is not the power-up already
		// active.
		foreach (var item in this.bonusSettings)
		{
			if (item.percentage <= percantage && this.powerUpController.activeBonus != item.type)
			{
				this.tmpQuickList.Add(item);
			}
		}

		if (this.tmpQuickList.Count > 0)
		{
			var explodes = 0;
			var freezes = 0;
			var bambooUsables = 0;

			// Only stars in Normal status count; Bomb, Bamboo and Ice are then dropped when no
			// star could be affected, while other types pass unchanged.
			foreach (var star in this.stars)
			{
				if (star.coreStatus != Star.StarStatus.Normal) continue;

				if (star.explodable)
				{
					++explodes;
				}
				if (star.changableToBamboo)
				{
					++bambooUsables;
				}
				if (star.freezable)
				{
					++freezes;
				}
			}

			foreach (var item in this.tmpQuickList)
			{
				if (item.type == BonusType.Bomb && explodes == 0) continue;
				if (item.type == BonusType.Bamboo && bambooUsables == 0) continue;
				if (item.type == BonusType.Ice && freezes == 0) continue;

				this.tmpBonuses.Add(item);
			}

			this.tmpQuickList.Clear();
		}

		if (this.tmpBonuses.Count > 0)
		{
			var addBonus = this.priorityBiggestPercentageBonus ? this.GetBigestPercentageBonus(this.tmpBonuses) :
				this.tmpBonuses[UnityEngine.Random.Range(0, this.tmpBonuses.Count)];

			this.tmpBonuses.Clear();

			// Only the x of the normalized shape force is used, as a direction that is multiplied
			// by a random horizontal strength.
			shapeForce.Normalize();

			// Launch point is the midpoint of the two intersection points, at a fixed depth.
			var position = new Vector3(
				(point1.x + point2.x) * 0.5f,
				(point1.y + point2.y) * 0.5f,
				this.bonusGenerateZ
			);

			var screenHeight = Device.orthoScreenHeight;
			// With y running from −h/2 to h/2, the ratio is 1 at the bottom and 0 at the top; with
			// the defaults and h = 10, y = −5 gives 350, y = 0 gives 325, and y = 5 gives 300, so
			// lower launches are pushed harder.
			var ratio = 1 - (screenHeight * 0.5f + position.y) / screenHeight;
			var yForce = (this.bonusGenerateForceMax.y - this.bonusGenerateForceMin.y) * ratio + this.bonusGenerateForceMin.y;

			if (this.isBonusTouchTutorialEnabled)
			{
				// The tutorial throw gets only 75% of the upward impulse.
				yForce *= 0.75f;
			}

			var force = new Vector3(
				shapeForce.x * UnityEngine.Random.Range(this.bonusGenerateForceMin.x, this.bonusGenerateForceMax.x),
				yForce,
				UnityEngine.Random.Range(this.bonusGenerateForceMin.z, this.bonusGenerateForceMax.z)
			);

			var throwData = new BonusThrowData(addBonus.type, position, force,
				(this.isBonusTouchTutorialEnabled ? 0.2f : this.bonusGenerateDelay));

			// Started by name so StopNewGeneratedBonuses can stop pending throws with
			// StopCoroutine by the same name.
			this.StartCoroutine("GenerateBonus", throwData);
		}
	}

	/// <summary>
	/// Picks at random among the bonuses within the tolerance of the highest threshold; e.g.
	/// thresholds 30, 25, 10 with tolerance 5 give a cutoff of 25, so either 30 or 25. The list
	/// must not be empty; ThrowBonus calls it only when it has entries.
	/// </summary>
	private BonusSettings GetBigestPercentageBonus(List<BonusSettings> bonuses)
	{
		var count = bonuses.Count;
		var maxValue = bonuses[0].percentage;

		for (int i = 1; i < count; ++i)
		{
			var value = bonuses[i].percentage;
			if (value > maxValue)
			{
				maxValue = value;
			}
		}

		var toleration = this.bonusPriorityPercentageToleration;
		maxValue -= toleration;

		this.tmpBiggestList.Clear();
		for (int i = 0; i < count; ++i)
		{
			if (bonuses[i].percentage >= maxValue)
			{
				this.tmpBiggestList.Add(bonuses[i]);
			}
		}

		return this.tmpBiggestList[UnityEngine.Random.Range(0, this.tmpBiggestList.Count)];
	}

	public void StopNewGeneratedBonuses()
	{
		this.StopCoroutine("GenerateBonus");
	}

	private IEnumerator GenerateBonus(BonusThrowData data)
	{
		if (data.delay > 0)
		{
			yield return new WaitForSeconds(data.delay);
		}

		var bonusType = data.type;
		var bonus = this.GetBonus(bonusType);
		// Tutorial or reminder mode is set before Throw, because Throw checks the tutorial flag to
		// decide the starting rotation.
		bonus.isActive = this.interactionEnable;

		if (this.isBonusTouchTutorialEnabled)
		{
			bonus.BonusTouchTutorialEnabled();
		}
		else if (this.isBonusTouchReminderEnabled)
		{
			bonus.RemindBonusTouch();
		}

		bonus.Throw(data.position, data.force);

		if (this.isBonusTouchTutorialEnabled)
		{
			this.StartBonusTouchTutorial();
		}

		this.levelStats.BonusThrowed(bonusType);

		if (this.isBonusTouchTutorialEnabled)
		{
			// In the tutorial the thrown event is sent 0.1 s later rather than immediately.
			this.StartCoroutine(this.SendMsgdelayBonusThrowed(bonus));
		}
		else
		{
			EventManager.BonusThrowed(bonus);
		}
	}

	private IEnumerator SendMsgdelayBonusThrowed(Bonus bonus)
	{
		yield return new WaitForSeconds(0.1f);
		EventManager.BonusThrowed(bonus);
	}

	private void UseBombBonus()
	{
		this.powerUpController.UseBombPowerUp(true);
	}

	private void UseBuddhaBonus()
	{
		this.powerUpController.UseBuddhaPowerUp();
	}

	private void UseIceBonus()
	{
		this.powerUpController.UseIcePowerUp();
	}

	private void UseBambooBonus()
	{
		this.powerUpController.UseBambooPowerUp();
	}

	private void UseShieldBonus()
	{
		this.powerUpController.AddShieldPowerUp(true, true);
		if (!this.isTutorialEnabled)
		{
			AchievementManager.ShieldBonusUsed();
		}
	}

	/// <summary>
	/// Returns early when nothing changes; otherwise pushes the flag to every pooled instance,
	/// active or not.
	/// </summary>
	public void SetInteractionEnabled(bool enabled)
	{
		if (this.interactionEnable == enabled) return;

		this.interactionEnable = enabled;
		foreach (var bonus in this.bonuses)
		{
			bonus.isActive = enabled;
		}
	}

	/// <summary>
	/// Only the five listed types trigger a power-up; any touch still resets the miss count and is
	/// recorded.
	/// </summary>
	public void OnBonusTouched(Bonus bonus)
	{
		var type = bonus.type;
		switch (type)
		{
			case BonusType.Bomb:
				this.UseBombBonus();
				break;

			case BonusType.Buddha:
				this.UseBuddhaBonus();
				break;

			case BonusType.Ice:
				this.UseIceBonus();
				break;

			case BonusType.Bamboo:
				this.UseBambooBonus();
				break;

			case BonusType.Shield:
				this.UseShieldBonus();
				break;
		}
		this.SetBonusMissCount(0);
		this.levelStats.BonusUsed(type);
		this.dataManager.BonusUsed(type);
		EventManager.BonusUsed(bonus);
	}

	public void OnBonusMissed(Bonus bonus)
	{
		this.SetBonusMissCount(this._bonusMissCount + 1);
		this.levelStats.BonusMissed(bonus.type);
	}

	/// <summary>
	/// Ignored when the helper is off or the count is unchanged. The tutorial reset takes
	/// precedence over the reminder; e.g. reset 6 and reminder 3 mean 3–5 turn the reminder on, 6
	/// resets the tutorial and, if it can start, sets the count to 0 and turns the reminder off. If
	/// it can't start, the count stays at 6 and the reminder flag is left as it was. Counts below 3
	/// turn the reminder off. A threshold of 0 or less switches its rule off.
	/// </summary>
	private void SetBonusMissCount(int count)
	{
		if (!this.bonusTouchHelperEnabled || this._bonusMissCount == count) return;

		this._bonusMissCount = count;

		if (this.bonusMissCountForResetTouchTutorial > 0 && count >= this.bonusMissCountForResetTouchTutorial)
		{
			this.dataManager.ResetTutorial(Tutorial.TUTORIAL_BONUS_TOUCH, true);

			if (this.CanStartBonusTouchTutorial())
			{
				this._bonusMissCount = 0;
				this.isBonusTouchTutorialEnabled = true;
				this.isBonusTouchReminderEnabled = false;

				AnalyticsManager.LogEvent("Tutorial:BonusTouch:Restart");
			}
		}
		else if (this.bonusMissCountForTouchReminder > 0 && count >= this.bonusMissCountForTouchReminder)
		{
			if (!this.isBonusTouchReminderEnabled)
			{
				this.isBonusTouchReminderEnabled = true;
				AnalyticsManager.LogEvent("Tutorial:BonusTouch:Reminder");
			}
		}
		else
		{
			this.isBonusTouchReminderEnabled = false;
		}
	}

	private bool CanStartBonusTouchTutorial()
	{
		return this.bonuses.Count > 0 &&
					!this.gameController.tutorialManager.hasActiveTutorial &&
					!this.dataManager.IsTutorialCompleted(Tutorial.TUTORIAL_BONUS_TOUCH);
	}

	private void StartBonusTouchTutorial()
	{
		if (!this.tutorialManager.hasActiveTutorial)
		{
			this.tutorialManager.SetTutorial(Tutorial.TUTORIAL_BONUS_TOUCH);
			this.tutorialManager.StartTutorial();
		}
	}

	/// <summary>
	/// Any tutorial marks tutorial mode, which blocks the shield achievement; another tutorial also
	/// cancels a pending bonus-touch tutorial.
	/// </summary>
	private void OnTutorialStart(string tutorialName)
	{
		this.isTutorialEnabled = true;
		if (tutorialName != Tutorial.TUTORIAL_BONUS_TOUCH)
		{
			this.isBonusTouchTutorialEnabled = false;
		}
	}

	private void OnTutorialComplete(string tutorialName)
	{
		this.isTutorialEnabled = false;
		if (tutorialName == Tutorial.TUTORIAL_BONUS_TOUCH)
		{
			this.isBonusTouchTutorialEnabled = false;

			var settings = this.dataManager.basicSettings;
			var bonusTouchReminderStartCount = this.dataManager.bonusTouchReminderStartCountForNewBonuses;
			// After the bonus-touch tutorial, the miss count is raised to the reminder threshold
			// so the reminder shows, at most as many times as the stored counter allows.
			if (this.dataManager.bonusTouchReminderStartCountForNewBonuses < settings.bonusTouchReminderMaxStartCountForNewUnlockedBonus)
			{
				if (this._bonusMissCount < this.bonusMissCountForTouchReminder)
				{
					this.SetBonusMissCount(this.bonusMissCountForTouchReminder);
				}
				this.dataManager.SetBonusTouchReminderStartCountForNewBonuses(bonusTouchReminderStartCount + 1, false);
			}
		}
	}

	#region Event Handling

	/// <summary>
	/// OnDisable and OnDestroy both remove these handlers.
	/// </summary>
	private void OnEnable()
	{
		EventManager.OnTutorialStart += this.OnTutorialStart;
		EventManager.OnTutorialComplete += this.OnTutorialComplete;
	}

	private void OnDisable()
	{
		this.UnregisterEvents();
	}

	private void OnDestroy()
	{
		// Saves the count so that Start can restore it in the next scene.
		this.dataManager.SetBonusMissCountForReminder(this._bonusMissCount, false);
		this.UnregisterEvents();
	}

	private void UnregisterEvents()
	{
		EventManager.OnTutorialStart -= this.OnTutorialStart;
		EventManager.OnTutorialComplete -= this.OnTutorialComplete;
	}

	#endregion Event Handling
}
