/*
 * Runs the in-level power-ups and boosters: exploding, freezing or turning stars to bamboo, the
 * Buddha timer, shields, thunderbolt, power slash, dragon breath and extra slash or bamboo. The
 * game controller makes the actual board changes. Timed effects and the shield stock appear as HUD
 * timers and counters, kept in one ordered icon list that fixes each icon's slot in a row laid out
 * leftward from a start position. Pickup effects play through one shared show controller that is
 * created on demand; its per-animation callback reveals or bumps the matching HUD icon, and its
 * all-done callback releases it. Thunderbolt takes two steps: select points are spawned on iron
 * pieces and one is selected, automatically or by touch, then a confirm or cancel call removes or
 * releases it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Holoville.HOTween;

public class PowerUpController : MonoBehaviour
{
		public static readonly float buddhaTimeFactor = 0.3f;
		
		/// <summary>
		/// The Buddha duration in seconds runs from buddhaExtendedDuration on an early use down to
		/// buddhaDuration; see UseBuddhaPowerUp.
		/// </summary>
		private static readonly float buddhaExtendedDuration = 5f;
		private static readonly float buddhaDuration = 3f;
		
		/// <summary>
		/// Length in seconds of the timer started by the parameterless UsePowerSlashPowerUp.
		/// </summary>
		public static readonly float powerSlashDuration = 60f;
		
		/// <summary>
		/// Names under which the timer and counter are found again by FindTimer, GetCounter,
		/// CountOnCounter and ChangeCounterNumber.
		/// </summary>
		public const string buddhaTimerName = "BuddhaTimer";
		public const string powerSlashTimerName = "PowerSlashTimer";
		public const string shieldCounterName = "ShieldCounter";
		
		public GameController gameController;
	
		private DataManager dataManager;
		private GameSoundManager soundManager;
		
		/// <summary>
		/// Shields owned right now. This rises as soon as a shield is granted, while the HUD
		/// counter's number only rises when its show animation finishes, so the two can differ for
		/// a moment.
		/// </summary>
		private int _shieldCount = 0;
		/// <summary>
		/// Read once in Start from the basic settings; zero or less turns the lengthened Buddha
		/// duration off.
		/// </summary>
		private int extendedBuddhaDurationMaxUseCount;
		/// <summary>
		/// Both counts start from the totals stored in the data manager and grow during this
		/// session. buddhaUseCount drives the Buddha duration, and shieldUseCount == 0 marks a
		/// first-ever shield, which gets the intro flag and the info popup.
		/// </summary>
		private int buddhaUseCount;
		private int shieldUseCount;
		
		[Header("Prefabs")]
		public GameObject timerPrefab;
		public GameObject counterPrefab;
		public GameObject powerupShowPrefab;
		
		public BoosterType activeBooster {
			get {
				return _activeBooster;
			}
		}
		/// <summary>
		/// Select points spawned for the current thunderbolt choice; null when none are shown, and
		/// every user of it checks for that.
		/// </summary>
		private List<ObstacleSelectPoint> obstaclePoints;
		
		public BonusType activeBonus {
			get {
				return _activeBonus;
			}
		}
			
		public int shieldCount {
			get {
				return _shieldCount;
			}
		}
		private BonusType _activeBonus = BonusType.None;
		private BoosterType _activeBooster = BoosterType.None;
	
		/// <summary>
		/// timers and counters hold each kind for lookup by name, while hudIcons holds both in
		/// display order; an icon's index in hudIcons is its slot in the HUD row.
		/// </summary>
		private List<PowerUpHudTimer> timers = new List<PowerUpHudTimer>();
		private List<PowerUpHudCounter> counters = new List<PowerUpHudCounter>();
		private List<PowerUpHudIcon> hudIcons = new List<PowerUpHudIcon>();
	
		/// <summary>
		/// Right-hand anchor of the HUD row, set by SetIconStartPosition; iconOffset is the extra
		/// gap between neighbouring icons.
		/// </summary>
		private Vector3 _iconStartPosition = Vector3.zero;
		public float iconOffset = 0f;
	
		/// <summary>
		/// Iron edge or obstacle currently blinking as the thunderbolt target. Confirm removes it,
		/// while cancel only stops the blink.
		/// </summary>
		private BaseObstacle selectedObstacle = null;
		
		/// <summary>
		/// Single show controller shared by all pickup animations while any are running; it becomes
		/// null again once OnPowerUpShowAllAnimDidFinish fires.
		/// </summary>
		private PowerUpShowController _powerUpShowCtrl = null;
	
		private AssetManager assetManager;

		private List<Star> stars;
		private List<IronEdge> ironEdges;
		private List<Obstacle> obstacles;

    /// <summary>
    /// Set by the tutorial event handlers. Tutorial mode stops automatic thunderbolt preselection
    /// and fixes the ice target. selectedObstacleForTutorial limits which select point reacts to
    /// touch, the confirm flag keeps all points inactive on resume, and willShowPowerSlashInfo
    /// shows the power slash info once.
    /// </summary>
    private bool isTutorialModeEnabled = false;
    private BaseObstacle selectedObstacleForTutorial = null;
    private bool isTunderboltConfirmTutorialEnabled = false;
    private bool willShowPowerSlashInfo = false;

		void Start ()
		{
				// Caches the game controller's lists by reference, so later changes to those lists
				// are seen here; gameController must be assigned before Start runs. Shield uses
				// from bonuses and from boosters are summed into one count.
				dataManager = DataManager.Instance;
			assetManager = gameController.assetManager;
			soundManager = gameController.soundManager;
			stars = gameController.stars;
			ironEdges = gameController.ironEdges;
			obstacles = gameController.obstacles;
			extendedBuddhaDurationMaxUseCount = dataManager.basicSettings.extendedBuddhaDurationMaxUseCount;
			buddhaUseCount = dataManager.BonusUseCount(BonusType.Buddha);
			shieldUseCount = dataManager.BonusUseCount(BonusType.Shield) + dataManager.BoosterUseCount(BoosterType.Shield);
    }
    
    public Vector2 iconStartPosition {
			get {
				return _iconStartPosition;
			}
    }
    
    /// <summary>
    /// Shifts x by a fixed -0.147111 before storing it, so x = 2 becomes 1.852889; z keeps its old
    /// value. Icons already placed do not move until ReorderHudIcons runs.
    /// </summary>
    public void SetIconStartPosition(float x, float y) {
			float ofset = -0.147111f;
			x += ofset;
			_iconStartPosition.x = x;
			_iconStartPosition.y = y;
    }
    
    /// <summary>
    /// Picks one random explodable star and has the game controller explode it. Returns false when
    /// the controller reports no explodable stars or when no star in the list qualifies.
    /// </summary>
    public bool UseBombPowerUp(bool isBonus) {
			bool used = false;
			
			if (gameController.explodableStarCount > 0) {
					
					int starCount = stars.Count;
					List<Star> suitableStarList = new List<Star>(starCount);
					Star star = null;
					for (int index=0; index<starCount; index++) {
							star = stars[index];
							if (star.explodable)
									suitableStarList.Add(star);
					}
					starCount = suitableStarList.Count;
					
					if (starCount > 0) {
							System.Random random = new System.Random();
							// This loop runs exactly once, so one star is chosen; Next(0,
							// starCount) returns a value from 0 to starCount - 1.
							for (int index=1; index>0; index--) {
									int randomIndex = random.Next(0, starCount);
									gameController.ExplodeStarByPowerUp(suitableStarList[randomIndex], isBonus);
							}
							used = true;
					}
			}
			
			return used;
    }
    
    /// <summary>
    /// Only one bonus runs at a time, so a call while any bonus is active does nothing, including a
    /// second Buddha.
    /// </summary>
    public void UseBuddhaPowerUp() {
			if (_activeBonus != BonusType.None)
				return;
			
			_activeBonus = BonusType.Buddha;
			
			float duration = buddhaDuration;
			// Lerps from the longer to the shorter duration by how far the use count is toward the
			// cap. With a cap of 4: use 0 gives 5 s, use 2 gives 4 s and use 4 gives 3 s, while a
			// later use skips this and keeps 3 s. The float cast avoids integer division.
			if (extendedBuddhaDurationMaxUseCount > 0 && buddhaUseCount <= extendedBuddhaDurationMaxUseCount) {
					duration = Mathf.Lerp(buddhaExtendedDuration, buddhaDuration, (float)buddhaUseCount / extendedBuddhaDurationMaxUseCount);
			}
			
			// The timer calls back by method name when it finishes or is interrupted, and both
			// callbacks clear the active bonus. Because it does not live the whole level,
			// StopImpermanentTimers and RemoveImpermanentHudIcons act on it.
			AddTimer(buddhaTimerName,
		          duration,
		          assetManager.GetSprite("Buddha Timer Icon"),
		          "OnBuddhaPowerUpDidFinished",
		          "OnBuddhaPowerUpInteruppted",
			          false,
			          false);
			
			gameController.OnBuddhaPowerUpStart();
			
			// Counted after the duration is chosen, so this use's own number sets its length.
			buddhaUseCount += 1;
			
			soundManager.Play("Booster Buddha");
    }
    private void OnBuddhaPowerUpDidFinished(PowerUpHudTimer timer) {
			_activeBonus = BonusType.None;
			
			gameController.OnBuddhaPowerUpDidFinish();
    }
    private void OnBuddhaPowerUpInteruppted(PowerUpHudTimer timer) {
			_activeBonus = BonusType.None;
			
			gameController.OnBuddhaPowerUpInterrupted();
    }
    
		/// <summary>
		/// The first time, creates the shield counter hidden with number 1.
		/// OnPowerUpShowAnimDidFinish reveals it when the flight animation ends, or bumps its
		/// number if it is already visible. The shield count and the change event are updated at
		/// once. Always returns true.
		/// </summary>
		public bool AddShieldPowerUp(bool isBonus, bool fastIntro = false) {
			PowerUpHudCounter counter = GetCounter(shieldCounterName);
			if (counter == null) {
					counter = AddCounter(shieldCounterName, 0, 1, assetManager.GetSprite("Shield Counter Icon"), false, true);
					counter.gameObject.SetActive(false);
			}
			
			PowerUpShowController powerUpShowCtrl;
			powerUpShowCtrl = CreatePowerUpShowController();
			powerUpShowCtrl.PlayAnimation(BoosterType.Shield, counter.transform.position, fastIntro, shieldUseCount == 0);
			
			_shieldCount += 1;
				
			soundManager.Play("Booster Shield Intro");
				
			EventManager.ShieldCountChanged(_shieldCount);
			
			return true;
		}
    
    /// <summary>
    /// Works like AddShieldPowerUp, but without the fast intro choice and without raising
    /// ShieldCountChanged.
    /// </summary>
    public void UsePreShieldPowerUp() {
			PowerUpHudCounter counter = GetCounter(shieldCounterName);
			if (counter == null) {
					counter = AddCounter(shieldCounterName, 0, 1, assetManager.GetSprite("Shield Counter Icon"), false, true);
					counter.gameObject.SetActive(false);
			}
			
			PowerUpShowController powerUpShowCtrl;
			powerUpShowCtrl = CreatePowerUpShowController();
			powerUpShowCtrl.PlayAnimation(BoosterType.Shield, counter.transform.position, false, shieldUseCount == 0);
			
			_shieldCount += 1;
				
			soundManager.Play("Booster Shield Intro");
    }
    
    /// <summary>
    /// Spends one shield if any are owned. The HUD number is lowered only while it is above zero,
    /// and ChangeCounterNumber hides the counter once it reaches zero.
    /// </summary>
    public void UseShieldPowerUp() {
			if (_shieldCount <= 0)
					return;
			
			_shieldCount--;
			
			int count = CountOnCounter(shieldCounterName);
			if (count > 0) {
					count -= 1;
					
					PowerUpHudCounter counter = ChangeCounterNumber(shieldCounterName, count);
			} else {
					if (_powerUpShowCtrl != null)	// If showController is active then shield acquired recently and animation is running. Remove it.
							_powerUpShowCtrl.RemoveAnimation(BoosterType.Shield);
			}
			
			GameObject shieldAnimation = Instantiate(assetManager.GetGameObject("Shield Use Animation"));
			
			soundManager.Play("Booster Shield Break");
			
			// Counting the use turns off the first-shield intro flag and the info popup for later
			// shields.
			shieldUseCount += 1;
				
			EventManager.ShieldCountChanged(_shieldCount);
		}
    
    /// <summary>
    /// Turns one random star into bamboo, chosen from stars that can change to bamboo, are
    /// unscathed and are not already bamboo; does nothing when none qualifies.
    /// </summary>
    public void UseBambooPowerUp() {
			int starCount = stars.Count;
			if (starCount > 0) {
					
					List<Star> suitableStarList = new List<Star>(starCount);
					Star star = null;
					for (int index=0; index<starCount; index++) {
							star = stars[index];
							if (star.changableToBamboo && star.coreStatus == CoreStatus.Unscathed && star.type != StarType.Bamboo)
									suitableStarList.Add(star);
					}
					starCount = suitableStarList.Count;
					
					if (starCount > 0) {
							System.Random random = new System.Random();
							for (int index=1; index>0; index--) {
									int randomIndex = random.Next(0, starCount);
									gameController.ChageStarToBambooByPowerUp(suitableStarList[randomIndex]);
							}
					}
			}
    }
    
    /// <summary>
    /// Freezes one random freezable, unscathed star. During the ice bonus tutorial, the first
    /// qualifying star in list order is taken instead.
    /// </summary>
    public void UseIcePowerUp() {
			int starCount = stars.Count;
			if (starCount > 0) {
					
					List<Star> suitableStarList = new List<Star>(starCount);
					Star star = null;
					for (int index=0; index<starCount; index++) {
							star = stars[index];
							if (star.freezable && star.coreStatus == CoreStatus.Unscathed)
									suitableStarList.Add(star);
					}
					starCount = suitableStarList.Count;
					
					if (starCount > 0) {
              // True outside tutorial mode, or in tutorial mode when the current tutorial is not
              // the ice bonus one.
              if (!isTutorialModeEnabled || isTutorialModeEnabled && gameController.tutorialManager.currentTutorialName !=Tutorial.TUTORIAL_ICE_BONUS) {
                System.Random random = new System.Random();
                for (int index=1; index>0; index--) {
                    int randomIndex = random.Next(0, starCount);
                    gameController.FreezeStarByPowerUp(suitableStarList[randomIndex]);
                }
              } else {
                gameController.FreezeStarByPowerUp(suitableStarList[0]);
              }
					}
			}
    }
    
    /// <summary>
    /// Returns false without showing anything when the game controller reports no iron objects.
    /// Otherwise the default target is the longest iron edge or, if there are no edges, the iron
    /// obstacle with the largest area. A confirm or cancel call must follow to hide the select
    /// points.
    /// </summary>
    public bool UseThunderboltPowerUp() {
			if (gameController.ironObjectCount == 0)
					return false;
				
			BaseObstacle obstacle = GetLongestIronEdge();
			
			if (obstacle == null) {
					obstacle = GetBiggestObstacle();
			}
			
			ShowObstacleSelectPoints();
				
			// Preselection is skipped in tutorial mode and while the thunderbolt booster tutorial
			// is current, which leaves the choice to a touch on a point.
			if (!isTutorialModeEnabled && gameController.tutorialManager.currentTutorialName != Tutorial.TUTORIAL_THUNDERBOLT_BOOSTER) {
				SelectObstacle(obstacle);
		   }
			
			return true;
    }
    /// <summary>
    /// Has the game controller remove the selected target, then hides the points and clears the
    /// selection. The points are told to disappear here, not destroyed directly.
    /// </summary>
    public void ConfirmThunderboltPowerUpSelection() {
		gameController.RemoveObstacleByThunderbolt(selectedObstacle);
		    
		HideObstacleSelectPoints();
		    
		selectedObstacle = null;
    }
    /// <summary>
    /// Stops the blink and drops the points without removing anything.
    /// </summary>
    public void CancelThunderboltPowerUp() {
		DeselectObstacle();
		    
		HideObstacleSelectPoints();
		    
		selectedObstacle = null;
    }
    
    /// <summary>
    /// Spawns one select point at the world centre of each iron edge and each Iron or FlatIron
    /// obstacle. Each point is parented to its piece so it moves with it, and its touch is wired
    /// back to OnIronEdgeTouched on this object.
    /// </summary>
    void ShowObstacleSelectPoints() {
			GameObject pointPrefab = assetManager.GetGameObject("Obstacle Select Point");
			
			int pointCount = ironEdges.Count + obstacles.Count;
			obstaclePoints = new List<ObstacleSelectPoint>(pointCount);
			
			int index = 0;
			
			foreach(IronEdge edge in ironEdges) {
					GameObject point = Instantiate(pointPrefab);
					point.transform.position = edge.GetShapeWorldCenterPoint();
					point.transform.parent = edge.transform;
					
					ObstacleSelectPoint selectPointComp = point.GetComponent<ObstacleSelectPoint>();
					selectPointComp.Init(edge, gameObject, 0.0f, "OnIronEdgeTouched");
					obstaclePoints.Add(selectPointComp);
					
					index += 1;
			}
			
			foreach(Obstacle obstacle in obstacles) {
					if (obstacle.type == ObstacleType.Iron || obstacle.type == ObstacleType.FlatIron) {
							GameObject point = Instantiate(pointPrefab);
							point.transform.position = obstacle.GetShapeWorldCenterPoint();
							point.transform.parent = obstacle.transform;
					
							ObstacleSelectPoint selectPointComp = point.GetComponent<ObstacleSelectPoint>();
							selectPointComp.Init(obstacle, gameObject, 0.0f, "OnIronEdgeTouched");
							obstaclePoints.Add(selectPointComp);
							
							index += 1;
					}
			}
    }
    /// <summary>
    /// Asks every point to disappear and forgets the list; when no points are shown, it only clears
    /// the field.
    /// </summary>
    void HideObstacleSelectPoints() {
			if (obstaclePoints != null) {
					foreach(ObstacleSelectPoint point in obstaclePoints) {
							point.Dissapear();
					}
			}
			
			obstaclePoints = null;
    }
    /// <summary>
    /// Linear search by reference; returns null when no points exist or none belongs to the
    /// obstacle.
    /// </summary>
    ObstacleSelectPoint GetObstacleSelectPoint(BaseObstacle obstacle) {
			if (obstaclePoints != null) {
					foreach(ObstacleSelectPoint point in obstaclePoints) {
							if (point.obstacle == obstacle) {
									return point;
							}
					}
			}
			return null;
    }

    /// <summary>
    /// Compares squared lengths, which orders edges the same way as real lengths without square
    /// roots; on a tie the earlier edge wins.
    /// </summary>
    IronEdge GetLongestIronEdge() {
			if (ironEdges.Count == 0)
					return null;
				
			IronEdge result = ironEdges[0];
			IronEdge tempEdge = null;
			for (int i=1; i<ironEdges.Count; ++i) {
					tempEdge = ironEdges[i];
					if (result.lengthSqr < tempEdge.lengthSqr) {
							result = tempEdge;
					}
			}
			return result;
    }
    
    /// <summary>
    /// Removes one random iron edge at once, with no select points and no confirmation.
    /// </summary>
    public void UsePreThunderboltBooster() {
			gameController.RemoveObstacleByThunderbolt(GetRandomIronEdge());
    }
    
    /// <summary>
    /// Scales Unity's random value by the edge count and truncates it, so with 4 edges a value of
    /// 0.6 gives index 2.
    /// </summary>
    IronEdge GetRandomIronEdge() {
			if (ironEdges.Count == 0)
				return null;
			
			int index = (int)(UnityEngine.Random.value*ironEdges.Count);
			
			return ironEdges[index];
    }
    
    /// <summary>
    /// Counts only Iron and FlatIron obstacles. The one with the largest current shape area wins,
    /// the earlier one on a tie, and null means there are none.
    /// </summary>
    BaseObstacle GetBiggestObstacle() {
			int obstacleCount = obstacles.Count;
			if (obstacleCount == 0)
					return null;
				
			List<Obstacle> ironObstacles = new List<Obstacle>(obstacleCount);
			foreach(Obstacle obstacle in obstacles) {
					if (obstacle.type == ObstacleType.Iron || obstacle.type == ObstacleType.FlatIron) {
							ironObstacles.Add(obstacle);
					}
			}
			
			if (ironObstacles.Count == 0)
					return null;
				
			Obstacle result = ironObstacles[0];
			float resultArea = result.shape.currentArea;
			for (int i=1; i<ironObstacles.Count; ++i) {
					float area = ironObstacles[i].shape.currentArea;
					if (resultArea < area) {
							result = ironObstacles[i];
							resultArea = area;
					}
			}
			return result;
    }
    
    /// <summary>
    /// Moving the selection stops the old target's blink with 0.5 and deselects its point before
    /// the new target blinks. Choosing the current target again does nothing.
    /// </summary>
    void SelectObstacle(BaseObstacle obstacle) {
			if (obstacle == selectedObstacle)
					return;
			
			if (selectedObstacle != null) {
					selectedObstacle.StopBlink(0.5f);
					
					ObstacleSelectPoint deselctedPoint = GetObstacleSelectPoint(selectedObstacle);
					if (deselctedPoint != null)
							deselctedPoint.Deselected();
			}
			
			obstacle.StartBlink();
			
			ObstacleSelectPoint selectPoint = GetObstacleSelectPoint(obstacle);
			if (selectPoint != null)
					selectPoint.Selected();
			
			selectedObstacle = obstacle;
    }
    
    /// <summary>
    /// Unlike SelectObstacle, this does not reset the select point's selected state;
    /// CancelThunderboltPowerUp hides the points right after.
    /// </summary>
    void DeselectObstacle() {
			if (selectedObstacle == null)
					return;
			
			selectedObstacle.StopBlink(0.5f);
			selectedObstacle = null;
    }
	    
	    /// <summary>
	    /// Only one booster runs at a time, so this returns false if any booster is active. The 60
	    /// s timer lives the whole level and stays hidden until its show animation finishes, when
	    /// OnPowerUpShowAnimDidFinish reveals it.
	    /// </summary>
	    public bool UsePowerSlashPowerUp() {
				if (activeBooster != BoosterType.None){
            return false;
        }
			
				_activeBooster = BoosterType.PowerSlash;
				
				PowerUpHudTimer timer = AddTimer(powerSlashTimerName,
				          powerSlashDuration,
				          assetManager.GetSprite("PowerSlash Timer Icon"),
				          "OnPowerSlashBoosterDidFinish",
				          "OnPowerSlashBoosterInterrupted",
                	          true,
                	          true);
				timer.gameObject.SetActive(false);
				
				PowerUpShowController powerUpShowCtrl;
				powerUpShowCtrl = CreatePowerUpShowController();
				powerUpShowCtrl.PlayAnimation(BoosterType.PowerSlash, timer.transform.position, false, false);
			
				gameController.OnPowerSlashPowerUpStart();
			
				return true;
	    }
	    
	    /// <summary>
	    /// Variant with a given length. If a booster is active, a running power slash timer is
	    /// stopped and replaced when its duration is no longer than the new one, and the call is
	    /// refused otherwise. For example, a 30 s timer gives way to a 60 s request but not to a 20
	    /// s one.
	    /// </summary>
	    public bool UsePowerSlashPowerUp(float time) {
				if (activeBooster != BoosterType.None){
					PowerUpHudTimer _timer = FindTimer(powerSlashTimerName);
					print (_timer.duration);
					if (_timer.duration <= time){
						_timer.StopTimer();
					}else
						return false;
				}
			
				_activeBooster = BoosterType.PowerSlash;
				
				PowerUpHudTimer timer = AddTimer(powerSlashTimerName,
				          time,
				          assetManager.GetSprite("PowerSlash Timer Icon"),
				          "OnPowerSlashBoosterDidFinish",
				          "OnPowerSlashBoosterInterrupted",
                	          true,
                	          true);
				timer.gameObject.SetActive(false);
				
				PowerUpShowController powerUpShowCtrl;
				powerUpShowCtrl = CreatePowerUpShowController();
				powerUpShowCtrl.PlayAnimation(BoosterType.PowerSlash, timer.transform.position, false, false);
			
				gameController.OnPowerSlashPowerUpStart();
			
				return true;
	    }
	    
	    /// <summary>
	    /// Finishing and interruption both free the booster slot; they differ only in which game
	    /// controller handler they call.
	    /// </summary>
	    private void OnPowerSlashBoosterDidFinish(PowerUpHudTimer timer) {
			_activeBooster = BoosterType.None;
	        
			gameController.OnPowerSlashPowerUpDidFinished();
	    }
	    
	    private void OnPowerSlashBoosterInterrupted(PowerUpHudTimer timer) {
			_activeBooster = BoosterType.None;

			gameController.OnPowerSlashPowerUpInterrupted();
	    }
	    
	    /// <summary>
	    /// Always reports success; the game controller does all the work.
	    /// </summary>
	    public bool UseDragonBreathPowerUp() {
			gameController.OnDragonBreathPowerUpUsed();
			return true;
	    }
	    
	    /// <summary>
	    /// With the animation, the game controller is told later, from OnPowerUpShowAnimDidFinish,
	    /// with true; without it, the controller is told at once with false.
	    /// </summary>
	    public bool UseExtraSlashPowerUp(bool showAnimation, Vector3 slashCounterPosition) {
			if (showAnimation) {
					PowerUpShowController powerUpShowCtrl;
					powerUpShowCtrl = CreatePowerUpShowController();
					powerUpShowCtrl.PlayAnimation(BoosterType.ExtraSlash, slashCounterPosition, false);
			} else {
					gameController.OnExtraSlashPowerUpUsed(false);
			}
			return true;
	    }
	    
	    /// <summary>
	    /// The game controller's extra bamboo handler runs when the show animation finishes.
	    /// </summary>
	    public bool UseExtraBambooPowerUp(Vector3 ribbonPisition) {
			PowerUpShowController powerUpShowCtrl;
			powerUpShowCtrl = CreatePowerUpShowController();
			powerUpShowCtrl.PlayAnimation(BoosterType.ExtraBamboo, ribbonPisition, false);
			
			return true;
	    }
	
		/// <summary>
		/// Creates the show object only when none is alive, and calls OnPowerUpShowStart only then.
		/// A pickup during a running show joins the same controller, which keeps start and end
		/// calls paired.
		/// </summary>
		PowerUpShowController CreatePowerUpShowController() {
				if (_powerUpShowCtrl == null) {
						GameObject powerUpShowObj = Instantiate(powerupShowPrefab, Vector3.zero, Quaternion.identity);
						_powerUpShowCtrl = powerUpShowObj.GetComponent<PowerUpShowController>();
						_powerUpShowCtrl.controller = this;
						gameController.OnPowerUpShowStart();
				}
				return _powerUpShowCtrl;
		}
		
		/// <summary>
		/// Called by the show controller for each finished animation. For shields, while any
		/// remain, a hidden counter is revealed with its number unchanged, plus the info popup on a
		/// first-ever shield; a visible counter's number goes up by one instead.
		/// </summary>
		public void OnPowerUpShowAnimDidFinish(PowerUpShowAnimation animation) {
			BoosterType boosterType = animation.boosterType;
			
			if (boosterType == BoosterType.Shield) {
					if (_shieldCount > 0) {
							PowerUpHudCounter counter = GetCounter(shieldCounterName);
							if (counter != null) {
									GameObject counterObject = counter.gameObject;
									if (!counterObject.activeSelf) {
											counterObject.SetActive(true);
											
											if (shieldUseCount == 0) {
													GameObject shieldInfoPrefab = assetManager.GetGameObject("Shield Counter Info");
													ShieldCounterInfo shieldInfo = Instantiate(shieldInfoPrefab).GetComponent<ShieldCounterInfo>();
													shieldInfo.Init(gameController, counter);
													float delay = 0.2f;
													shieldInfo.Show(delay);
											}
									} else {
											ChangeCounterNumber(shieldCounterName, CountOnCounter(shieldCounterName)+1);
									}
							}
					}
			} else if (boosterType == BoosterType.PowerSlash) {
					// Reveals the hidden power slash timer. The info popup appears once after the
					// power slash tutorial has started, and then the flag is cleared.
					PowerUpHudTimer timer = FindTimer(powerSlashTimerName);
					if (timer != null) {
							timer.gameObject.SetActive(true);
							
							if (willShowPowerSlashInfo) {
								GameObject powerSlashInfoPrefab = assetManager.GetGameObject("Power Slash Info");
								PowerSlashInfo powerSlashInfo = Instantiate(powerSlashInfoPrefab).GetComponent<PowerSlashInfo>();
								powerSlashInfo.Init(gameController);
      					float delay = 0.2f;
								powerSlashInfo.Show(delay);
								willShowPowerSlashInfo = false;
							}
					}
			} else if (boosterType == BoosterType.ExtraBamboo) {
					gameController.OnExtraBambooPowerUpUsed();
			} else if (boosterType == BoosterType.ExtraSlash) {
					gameController.OnExtraSlashPowerUpUsed(true);
			}
		}
		
		/// <summary>
		/// Releasing the reference makes the next pickup create a fresh show controller and call
		/// OnPowerUpShowStart again.
		/// </summary>
		public void OnPowerUpShowAllAnimDidFinish() {
			_powerUpShowCtrl = null;
			
			gameController.OnPowerUpShowEnd();
		}
		
		/// <summary>
		/// Places the timer at the next slot: x = start.x - slot × (2 × size.x + iconOffset) -
		/// size.x, where slot is the icon count before adding. With start.x 5, size.x 0.5,
		/// iconOffset 0.1 and two icons present, x = 5 - 2.2 - 0.5 = 2.3.
		/// </summary>
		PowerUpHudTimer AddTimer(string name, float duration, Sprite iconSprite, string onTimerEndMethod, string onTimerInterruptedMethod, bool liveWholeLevel, bool afterPowerUpShowAnim) {
			GameObject timerObject = Instantiate(timerPrefab);
			PowerUpHudTimer powerUpTimer = timerObject.GetComponent<PowerUpHudTimer>();
			
			powerUpTimer.Init(name, duration, iconSprite, this, onTimerEndMethod, onTimerInterruptedMethod, afterPowerUpShowAnim);
			powerUpTimer.liveWholeLevel = liveWholeLevel;

			float timerPivotOffset = powerUpTimer.size.x;
			timerObject.transform.position = new Vector3(_iconStartPosition.x - hudIcons.Count * (timerPivotOffset*2f + iconOffset) - timerPivotOffset,														_iconStartPosition.y,
					_iconStartPosition.z);
			
			timers.Add(powerUpTimer);
			hudIcons.Add(powerUpTimer);
			return powerUpTimer;
		}
		
		/// <summary>
		/// Takes the timer out of both lists and destroys it; the remaining icons then slide to
		/// close the gap.
		/// </summary>
		public void RemoveTimer(PowerUpHudTimer timer) {
			timers.Remove(timer);
			hudIcons.Remove(timer);
			
			timer.DestroyGameObject();
			
			ReorderHudIcons();
		}
		
		/// <summary>
		/// Stops every timer not marked to live the whole level, but leaves it in the lists.
		/// </summary>
		public void StopImpermanentTimers()
		{
				for (int i = 0; i < timers.Count; i++)
				{
						PowerUpHudTimer timer = timers[i];
						if (!timer.liveWholeLevel)
						{
								timer.StopTimer();
						}
				}
		}

		/// <summary>
		/// Returns the first timer whose name matches, or null when there is none.
		/// </summary>
		PowerUpHudTimer FindTimer(string name) {
				foreach (PowerUpHudTimer timer in timers) {
						if (timer.name == name) {
								return timer;
						}
				}
				return null;
		}
		
		/// <summary>
		/// Appends the counter at the end of the row.
		/// </summary>
		PowerUpHudCounter AddCounter(string name, int count, Sprite icon, bool liveWholeLevel, bool afterPowerUpShowAnim) {
			return AddCounter (name, -1, count, icon, liveWholeLevel, afterPowerUpShowAnim);
		}

		/// <summary>
		/// An index of -1 appends; any other index inserts at that slot and then reorders the row
		/// so later icons shift. For an append, the slot is the icon count after adding, so with
		/// two icons already present the counter is placed at slot 3.
		/// </summary>
		PowerUpHudCounter AddCounter(string name, int index, int count, Sprite icon, bool liveWholeLevel, bool afterPowerUpShowAnim) {
			GameObject counterObject = Instantiate(counterPrefab);
			PowerUpHudCounter powerUpCounter = counterObject.GetComponent<PowerUpHudCounter>();

			powerUpCounter.Init(name, count, icon, this, afterPowerUpShowAnim);
			powerUpCounter.liveWholeLevel = liveWholeLevel;
			
			int order = 0;
			if (index == -1) {
					hudIcons.Add(powerUpCounter);
					order = hudIcons.Count;
			} else {
					hudIcons.Insert(index, powerUpCounter);
					order = index;
			}

			float timerPivotOffset = powerUpCounter.size.x;
			counterObject.transform.position = new Vector3(_iconStartPosition.x - order * (timerPivotOffset*2f + iconOffset) - timerPivotOffset,														_iconStartPosition.y,
					_iconStartPosition.z);
			
			counters.Add(powerUpCounter);
			
			if (index != -1)
			{
					ReorderHudIcons();
			}
			
			return powerUpCounter;
		}
		
		public void RemoveCounter(PowerUpHudCounter counter) {
			counters.Remove(counter);
			hudIcons.Remove(counter);
			
			counter.DestroyGameObject();
			
			ReorderHudIcons();
		}
		
		/// <summary>
		/// Sets the number on the named counter. At zero or below the counter is asked to
		/// disappear, but it stays in the lists here. Returns null if no counter has the name.
		/// </summary>
		PowerUpHudCounter ChangeCounterNumber(string name, int count) {
				PowerUpHudCounter searchedCounter = GetCounter(name);
				if (searchedCounter != null) {
						searchedCounter.count = count;
						if (count <= 0) {
								searchedCounter.Disapear();
						}
				}
				return searchedCounter;
		}
		
		bool CountersCountains(string name) {
			foreach(PowerUpHudCounter counter in counters) {
					if (counter.name == name) {
							return true;
					}
			}
			return false;
		}
		
		public PowerUpHudCounter GetCounter(string name) {
			foreach(PowerUpHudCounter counter in counters) {
					if (counter.name == name) {
							return counter;
					}
			}
			return null;
		}

		/// <summary>
		/// Returns 0 both for a counter showing zero and for a missing counter.
		/// </summary>
		int CountOnCounter(string name) {
				foreach(PowerUpHudCounter counter in counters) {
						if (counter.name == name) {
								return counter.count;
						}
				}
				return 0;
		}
		
		/// <summary>
		/// Destroys every HUD icon, including the level-long ones, and empties all three lists.
		/// </summary>
		public void RemoveAllHudIcons() {
			foreach(PowerUpHudTimer timer in timers) {
					timer.DestroyGameObject();
			}
			
			foreach(PowerUpHudCounter counter in counters) {
					counter.DestroyGameObject();
			}
			
			timers.Clear();
			counters.Clear();
			hudIcons.Clear();
		}
		
		/// <summary>
		/// Removes only icons not marked to live the whole level. Removing from the list being
		/// walked shifts later items down, so i steps back to visit the item that moved into the
		/// freed index.
		/// </summary>
		public void RemoveImpermanentHudIcons() {
			if (timers.Count == 0 && counters.Count == 0)
					return;
			
			for (int i=0; i<timers.Count; i++) {
					PowerUpHudTimer timer = timers[i];
					if (!timer.liveWholeLevel) {
							timers.Remove(timer);
							hudIcons.Remove(timer);
							
							timer.DestroyGameObject();
							i--;
					}
			}
			
			
			for (int i=0; i<counters.Count; i++) {
					PowerUpHudCounter counter = counters[i];
					if (!counter.liveWholeLevel) {
							counters.Remove(counter);
							hudIcons.Remove(counter);
							
							counter.DestroyGameObject();
							i--;
					}
			}
			
			ReorderHudIcons();
		}
		
		/// <summary>
		/// Tweens each icon whose x differs from its slot position over 0.4 s, delaying the nth
		/// moved icon by n × 0.05 s, so three moved icons start at 0, 0.05 and 0.1 s. Only x
		/// changes, and the tween carries the game tween id from config.
		/// </summary>
		void ReorderHudIcons ()
		{
				int offset = 0;
				for (int i = 0; i < hudIcons.Count; ++i) {
						PowerUpHudIcon hudIcon = hudIcons [i];

						Vector3 hudPosition = hudIcon.transform.position;

						float timerPivotOffset = hudIcon.size.x;
						float destPosX = _iconStartPosition.x - i * (timerPivotOffset * 2f + iconOffset) - timerPivotOffset;
						if (hudPosition.x != destPosX) {
								hudPosition.x = destPosX;
								HOTween.To (hudIcon.transform, 0.4f, new TweenParms ().IntId (miraTo.Config.tweenIdGame).Prop ("position", hudPosition).Delay (offset * 0.05f).Ease (EaseType.EaseInOutSine));
								offset++;
						}
							
				}
		}
		
		/// <summary>
		/// Handles the game reset event: drops shields and short-lived icons, resumes timers and
		/// interaction, and clears the thunderbolt target without stopping its blink.
		/// </summary>
		void Reset ()
		{
				_shieldCount = 0;
				RemoveImpermanentHudIcons();
				Resume();
				selectedObstacle = null;
		}

		public void Clear()
		{
		    RemoveAllHudIcons();
		}

		/// <summary>
		/// Pauses every timer and makes all select points ignore touches.
		/// </summary>
		void Pause ()
		{
				foreach (PowerUpHudTimer timer in timers)
				{
						timer.PauseTimer();
				}
				
				SetInteractionEnabled(false);
		}
		
		/// <summary>
		/// Resuming respects the tutorial: during the iron select step only the tutorial target's
		/// point is touchable, and during the confirm step the points stay inactive.
		/// </summary>
		void Resume ()
		{
				foreach (PowerUpHudTimer timer in timers)
				{
						timer.ResumeTimer();
				}
        if (selectedObstacleForTutorial != null) {
            SetInteractionForObstacleTouchTutorial(selectedObstacleForTutorial);
        } else {
    				if (!isTunderboltConfirmTutorialEnabled)
    						SetInteractionEnabled(true);
        }
		}
		
		void SetInteractionEnabled(bool enabled) {
			if (obstaclePoints != null) {
					foreach(ObstacleSelectPoint point in obstaclePoints) {
							point.isActive = enabled;
					}
			}
		}

    /// <summary>
    /// Turns on only the point belonging to the given obstacle and turns off all the others.
    /// </summary>
    void SetInteractionForObstacleTouchTutorial(BaseObstacle selectedObstacle) {
      if (obstaclePoints != null) {
          foreach(ObstacleSelectPoint point in obstaclePoints) {
              point.isActive = point.obstacle == selectedObstacle ? true : false;
          }
      }
    }

		/// <summary>
		/// Callback named in ShowObstacleSelectPoints. During the tutorial iron select step, a
		/// touch also completes the current tutorial action.
		/// </summary>
		void OnIronEdgeTouched(ObstacleSelectPoint point) {
				SelectObstacle(point.obstacle);
        
        if (selectedObstacleForTutorial != null)
          gameController.tutorialManager.CurrentActionCompleted();
		}

    /// <summary>
    /// Any tutorial start enables tutorial mode; only the power slash booster tutorial also arms
    /// the info popup.
    /// </summary>
    void OnTutorialStart(string tutorialName) {
      isTutorialModeEnabled = true;

      if (tutorialName == Tutorial.TUTORIAL_POWER_SLASH_BOOSTER) {
        willShowPowerSlashInfo = true;
      }
    }

    void OnTutorialComplete(string tutorialName) {
      isTutorialModeEnabled = false;
    }

    /// <summary>
    /// For the iron select step, the target is picked by the same rule as in UseThunderboltPowerUp.
    /// Its centre is projected from the perspective camera to the screen and back through the
    /// orthographic camera to place the touch prompt. The confirm step blocks all select points
    /// until the action ends.
    /// </summary>
    void OnTutorialActionReady(TutorialAction action) {
      string name = action.name;
      
      if (name == "ThunderboltIronSelect") {
        selectedObstacleForTutorial = GetLongestIronEdge();
          
        if (selectedObstacleForTutorial == null) {
            selectedObstacleForTutorial = GetBiggestObstacle();
        }

        Vector3 screenPos = GameController.cameraPerspective.WorldToScreenPoint(selectedObstacleForTutorial.GetShapeWorldCenterPoint());
				Vector3 worldPos =  GameController.cameraOrthographic.ScreenToWorldPoint(screenPos);
         
       	((TutorialTouchAction)action).SetProperties(worldPos);
  			SetInteractionForObstacleTouchTutorial(selectedObstacleForTutorial);
      } else if (name == "ThunderboltConfirm") {
        isTunderboltConfirmTutorialEnabled = true;
        SetInteractionEnabled(false);
      }
    }

    /// <summary>
    /// Ending the select step only clears the tutorial target and leaves point activity as it was;
    /// ending the confirm step re-enables all points.
    /// </summary>
    void OnTutorialActionEnd(TutorialAction action) {
      string name = action.name;

     if (name == "ThunderboltIronSelect") {
          selectedObstacleForTutorial = null;
      } else if (name == "ThunderboltConfirm") {
        isTunderboltConfirmTutorialEnabled = false;
        SetInteractionEnabled(true);
      }
    }
    
		/// <summary>
		/// Each subscription is paired with a removal in UnregisterEvents, which both OnDisable and
		/// OnDestroy call; in C#, removing a handler that is not subscribed does nothing.
		/// </summary>
		void OnEnable ()
		{
				EventManager.OnGameReset += Reset;
				EventManager.OnGamePause += Pause;
				EventManager.OnGameResume += Resume;
       EventManager.OnTutorialStart += OnTutorialStart;
      EventManager.OnTutorialComplete += OnTutorialComplete;
      EventManager.OnTutorialActionReady += OnTutorialActionReady;
      EventManager.OnTutorialActionEnd += OnTutorialActionEnd;
		}
		
		void OnDisable ()
		{
			UnregisterEvents();
		}
		
		void OnDestroy ()
		{
			UnregisterEvents();
			Dispose();
		}
		
		void UnregisterEvents() {
			EventManager.OnGameReset -= Reset;
			EventManager.OnGamePause -= Pause;
			EventManager.OnGameResume -= Resume;
      EventManager.OnTutorialStart -= OnTutorialStart;
      EventManager.OnTutorialComplete -= OnTutorialComplete;
      EventManager.OnTutorialActionReady -= OnTutorialActionReady;
      EventManager.OnTutorialActionEnd -= OnTutorialActionEnd;
		}
		
		/// <summary>
		/// Clears the cached references; OnDestroy calls it after UnregisterEvents.
		/// </summary>
		private void Dispose() {
			gameController = null;
		
			dataManager = null;
			soundManager = null;

			stars = null;
			ironEdges = null;
			obstacles = null;
		}
}
