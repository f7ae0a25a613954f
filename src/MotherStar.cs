/*
 * Mother star that gives birth to up to three children and periodically calls them home.
 * UpdateLogic runs a status machine: Normal counts down to timed births, WaitingForCall counts
 * down to a call, StartCalling plays the call animation, and Calling collects returning children.
 * The named animation callbacks move it between the calling phases and back to Normal. Freezing or
 * an active tutorial pauses all of it. availableChildSlot counts free birth slots and is restored
 * only when a child returns.
 */
using UnityEngine;
using System.Collections.Generic;

public class MotherStar : Star {
	private MotherStarStatus status;
	private float nextBornTime;
	private float elapsedBornTime;
	private float childerenCallTime;

	private List<MotherChildStar> childeren;

	private int availableChildSlot = maxChildCount;

	private Animator anim;

	private bool isActionsEnable = true;
	//=========================

	[SerializeField]
	[Header("Mother Star Sounds")]
	private AudioClip soundBirth;
	[SerializeField]
	private AudioClip soundChildBack;
	[SerializeField]
	private AudioClip soundChildCall;

	public Transform ringContainer;

	private const int maxChildCount = 3;

	public MotherStar() {
	}

	protected override void Awake() {
		base.Awake();

		_type = StarType.Mother;

		childeren = new List<MotherChildStar>(maxChildCount);
		anim = GetComponent<Animator>();

		// The first birth comes 10 to 18 seconds after Awake.
		SetNextBornTime(10f, 18f);
	}

	protected override void UpdateLogic(float delta) {
		base.UpdateLogic(delta);
		if (_coreStatus == StarStatus.Freezed || !isActionsEnable) { return; }
	
		if (status == MotherStarStatus.Normal) {
			//--checkinf for born new child
			if (availableChildSlot > 0 && childeren.Count < maxChildCount) {
				//--check for next child bron
				elapsedBornTime += delta;
				if (elapsedBornTime >= nextBornTime) {
					//--create child
					Born();

					// While slots remain, births follow every 0.5–0.75 s, so three children come
					// in a quick burst; the last birth instead starts a 15–25 s wait before the
					// call.
					if (availableChildSlot > 0) {
						//--updating next born time
						SetNextBornTime(0.5f, 0.75f);
					} else {
						//--start waiting for call
						status = MotherStarStatus.WaitingForCall;
						childerenCallTime = Random.Range(15f, 25f);
					}
				}
			}
		} else if (status == MotherStarStatus.WaitingForCall) {
			//--check for call childeren
			childerenCallTime -= delta;
			if (childerenCallTime < 0) {
				StartChilderenCall();
			}
		} else if (status == MotherStarStatus.Calling) {
			//--check for children who get back
			for (int i = 0; i < childeren.Count; i++) {
				// A child removed by GetBackChild shifts the next one into index i, so that child
				// is checked on the following update.
				MotherChildStar child = childeren[i];
				// A child is collected only while GoingBack and only once it is within its own
				// radius of the mother.
				if (child.status == MotherChildStar.MotherChildStarStatus.GoingBack &&
					Vector3.Distance(_position, child.position) < child.radius) {

					GetBackChild(child);
				}
			}
		}
	}

	private void Born() {
		//-----create child star
		var child = _gameController.AddStar(StarType.MotherChild, position,
		                                    Mathf.Atan2(_velocity.y, _velocity.x) * Mathf.Rad2Deg - 180f, null, false, 1f) as MotherChildStar;
		// The child spawns at the mother's position at an angle 180 degrees from the mother's
		// heading, at scale 1.
		AddChild(child);
		availableChildSlot -= 1;

		//--play animation
		anim.Play("Born", -1, 0f);
		_soundManager.Play(soundBirth);
	}

	private void StartChilderenCall() {
		if (status == MotherStarStatus.StartCalling ||
			status == MotherStarStatus.Calling) { return; }

		//--update status
		status = MotherStarStatus.StartCalling;

		//--show ring
		ringContainer.gameObject.SetActive(true);

		//--play animation
		anim.Play("Child Call Start");
		_soundManager.Play(soundChildCall);
	}

	private void StopChilderenCall() {
		anim.Play("Child Call End");
	}

	private void PlayRingAnimation() {
		foreach (Transform r in ringContainer) {
			r.GetComponent<InnerRingAnimation>().Play();
		}
	}

	private void StopRingAnimation() {
		foreach (Transform r in ringContainer) {
			r.GetComponent<InnerRingAnimation>().Stop(false);
		}
	}

	/// <summary>
	/// With no children left when the start animation ends, nobody is called and the status stays
	/// StartCalling.
	/// </summary>
	private void OnChilderenCallStartAnimDidFinish() {
		if (childeren.Count > 0) {
			CallAllChilderen();
		}
	}

	private void OnChilderenCallStopAnimDidFinish() {
		//--update status
		status = MotherStarStatus.Normal;

		//--hide ring
		ringContainer.gameObject.SetActive(false);
		anim.SetBool("isLastChildBack", false);

		//--update next child birth
		if (availableChildSlot > 0) {
			SetNextBornTime(10f, 18f);
		}
	}

	private void CallAllChilderen() {
		status = MotherStarStatus.Calling;

		// Children are released 0.5 s apart in list order: three children get delays of 0, 0.5 and
		// 1 s.
		float delay = 0f;
		foreach (MotherChildStar child in childeren) {
			child.GoBack(delay);
			delay += 0.5f;
		}
	}

	private void GetBackChild(MotherChildStar child) {
		//--update
		availableChildSlot += 1;
		// RemoveChild clears the child's mother link first, so if the child is later destroyed its
		// OnDestroy does not call ChildDestroyed again.
		RemoveChild(child);

		//--remove child
		_gameController.RemoveStar(child);

		//--play animation
		anim.Play("Child Back", -1, 0f);
		if (childeren.Count == 0) {
			anim.SetBool("isLastChildBack", true);
		}
		_soundManager.Play(soundChildBack);
	}

	private void AddChild(MotherChildStar child) {
		child.mother = this;
		childeren.Add(child);
	}

	private void RemoveChild(MotherChildStar child) {
		child.mother = null;
		childeren.Remove(child);
	}

	private void SetNextBornTime(float min, float max) {
		nextBornTime = Random.Range(min, max);
		elapsedBornTime = 0f;
	}
	
	/// <summary>
	/// Called from a child's OnDestroy. It drops the child without restoring a slot. With no
	/// children left, a pending call falls back to Normal, while an ongoing call fires NoChilderen
	/// on the animator.
	/// </summary>
	public void ChildDestroyed(MotherChildStar child) {
		RemoveChild(child);

		if (childeren.Count == 0 &&
		    status == MotherStarStatus.WaitingForCall) {
			status = MotherStarStatus.Normal;
		} else if (childeren.Count == 0) {
			if (status == MotherStarStatus.StartCalling ||
			    status == MotherStarStatus.Calling) {
				anim.SetTrigger("NoChilderen");
			}
		}
	}
	//=========================

	private void OnTutorialStart(string tutorialName) {
		isActionsEnable = false;
	}

	private void OnTutorialComplete(string tutorialName) {
		isActionsEnable = true;
	}

	//=========================

	private void OnEnable() {
		EventManager.OnTutorialStart += OnTutorialStart;
		EventManager.OnTutorialComplete += OnTutorialComplete;
	}

	private void OnDisable() {
		UnregisterEvents();
	}

	protected void OnDestroy() {
		// Children are told first, so none keeps a link to a destroyed mother; any child already
		// returning is destroyed.
		foreach (MotherChildStar child in childeren) {
			child.MotherDied();
		}

		UnregisterEvents();
	}
	
	private void UnregisterEvents() {
		EventManager.OnTutorialStart -= OnTutorialStart;
		EventManager.OnTutorialComplete -= OnTutorialComplete;
	}

	private enum MotherStarStatus {
		Normal,
		WaitingForCall,
		StartCalling,
		Calling,
	}
}
