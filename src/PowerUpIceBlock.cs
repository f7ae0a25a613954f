/*
 * Freezes a star inside an ice block. Init parents the block to the star, sets the star's inner
 * speed factor, plays scale tweens and fades the ice in. Each LateUpdate counts time and pins the
 * star's z so it sits inside the block. In the last shakeDuration seconds it also shakes the star
 * and steps through the crack sprites. When time reaches duration, the star is restored, fragments
 * and smoke are spawned, and the block detaches and destroys itself. Level complete, game over and
 * the ice-bonus tutorial stop the countdown.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class PowerUpIceBlock : StarAddOn 
{
	private const float freezedStarScale = 0.95f;
	private Transform starTransform;
	private GameSoundPlayer soundPlayer;

	private float time;
	private float duration;
	private float shakeDuration = 4;
	private float breakSpeed = 0.8f;

	[HeaderAttribute("Linked Objects")]
	public Transform iceBlock;
	public SpriteRenderer shatter;

	private Material iceMaterial;
	private Renderer iceRenderer;

	public ParticleSystem smoke;

	[HeaderAttribute("Prefabs")]
	public GameObject explodeSmokePrefab;
	public GameObject[] explodePieces;

	[HeaderAttribute("Sprites")]
	public Sprite[] shatterSprites;
	private int shatterSpriteIndex = -1;

	[HeaderAttribute("Sounds")]
	public AudioClip soundFreeze;
	public AudioClip soundCrack;
	public AudioClip soundExplode;

	private float starZ;
	private float iceHeight;

	private bool isActive = true;
	[System.NonSerialized]
	public Color _iceColor;

	private bool isShatterStarted;



	void Awake()
	{
		soundPlayer = GetComponent<GameSoundPlayer>();
	}


	public void Init(Star aStar, float aDuration, Vector3 offset, Vector3 scale)
	{
		Init(aStar);

		duration = aDuration;
		starTransform = aStar.transform;
		transform.parent = starTransform;
		transform.localPosition = offset;
		transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0, 360f));

		iceRenderer = iceBlock.GetComponent<Renderer>();
		iceMaterial = iceRenderer.material;
		star._SetInnerSpeedFactor(0, star.currentSpeed/breakSpeed, null);

		iceHeight = iceRenderer.bounds.size.z;

		// starZ is the star boundary's front z, minus the offset scaled by the frozen star scale,
		// minus half the scaled ice depth. LateUpdate reapplies it every frame.
		starZ = star.boundaryShape.frontZ - offset.z*freezedStarScale - iceHeight*scale.z*0.5f;

		// The block starts at 1.5 times its scale and shrinks to the given scale in 0.15s. Then
		// the star shrinks to 0.75 and settles at freezedStarScale. The Sequence plays these three
		// tweens one after another.
		transform.localScale = scale * 1.5f;
		var iceScaleTween = HOTween.To(transform, 0.15f, new TweenParms().Prop("localScale", scale).Ease(EaseType.Linear));

		var starShrinkTween = HOTween.To(star.transform, 0.05f, new TweenParms().Prop("localScale", new Vector3(0.75f, 0.75f, 0.75f)).Ease(EaseType.EaseInSine));
		var starFreezeTween = HOTween.To(star.transform, 0.1f, new TweenParms().Prop("localScale", new Vector3(freezedStarScale, freezedStarScale, freezedStarScale)).Ease(EaseType.EaseInSine));

		var seq = new Sequence(new SequenceParms());
		seq.intId = miraTo.Config.tweenIdGame;
		seq.Append(iceScaleTween);
		seq.Append(starShrinkTween);
		seq.Append(starFreezeTween);
		seq.Play();

		// HOTween animates the _iceColor field by name, not the material. OnIceCubeColorAnimUpdate
		// therefore copies the field into the material on each step, taking alpha from 0 to the
		// material's starting alpha.
		this._iceColor = iceMaterial.color;
		Color endColor = this._iceColor; 
		this._iceColor.a = 0;
		iceMaterial.color = this._iceColor;
		HOTween.To(this, 0.15f, new TweenParms().Prop("_iceColor", endColor).OnUpdate(OnIceCubeColorAnimUpdate));

		soundPlayer.Play(soundFreeze);

		var gameController = star.gameController;
        // With isActive false, LateUpdate never advances time, so the block does not break on its
        // own.
        if (gameController.isTutorialEnabled && gameController.tutorialManager.currentTutorialName == Tutorial.TUTORIAL_ICE_BONUS)
            isActive = false;
    }

    void LateUpdate()
	{
		Vector3 localPosition = starTransform.localPosition;
		if (isActive)
		{
            float dt = Time.deltaTime;
            time += dt;
			if (time >= duration)
			{
				UnFreeze();
			}
			else if (time > duration-shakeDuration)
			{
				// durationRatio rises from 0 to 1 across the shake window. For example, with
				// duration 10, shakeDuration 4 and time 8, the ratio is 1-2/4=0.5. With 4 sprites
				// that gives index 2 and a shake range of 0.0045. Because time at or past duration
				// goes to UnFreeze, the index stays below Length.
				float durationRatio = 1-(duration-time)/shakeDuration;
				ChangeShatterSprite((int)(durationRatio*shatterSprites.Length));
                float shakeRamge = durationRatio * 0.009f;
				// The offset is a random magnitude times a sign. Random.Range(0,2) returns 0 or 1,
				// so Mathf.Pow gives +1 or -1.
				localPosition.x += Random.Range(0f, 1f) * shakeRamge * Mathf.Pow(-1, Random.Range(0,2));
				localPosition.y += Random.Range(0f, 1f) * shakeRamge * Mathf.Pow(-1, Random.Range(0, 2));
				if (!isShatterStarted)
				{
					isShatterStarted = true;
					soundPlayer.Play(soundCrack);
				}
			}
		}
		// z is pinned even when inactive, so the star stays inside the block after the countdown
		// stops.
		localPosition.z = starZ;
		starTransform.localPosition = localPosition;
	}

	private void ChangeShatterSprite(int index)
	{
		if(shatterSpriteIndex == index) return;
		shatterSpriteIndex = index;

        shatter.sprite = shatterSprites[index];
    }

	private void OnIceCubeColorAnimUpdate()
	{
		iceMaterial.color = _iceColor;
	}


	private void UnFreeze()
	{
		// The star is restored first. Explode then reads the block's bounds and transform. Detach
		// comes last because it destroys this object.
		star.transform.localScale = Vector3.one;
		star._SetInnerSpeedFactor(1, 1, null);
		star.OnFreezeDidFinish();
		Explode();
		Detach();
	}

	private void Explode()
	{
		int explodePiecesLength = explodePieces.Length;
		Vector3 iceSize = iceRenderer.bounds.size;
		float iceAvgSize = (iceSize.x+iceSize.y)*0.5f;
		Vector3 iceInitPosition = transform.position;
		Vector3 iceScale = transform.localScale;

		// Always 15 fragments, cycling through the prefabs. Each is placed at random within a
		// square of side iceAvgSize around the block, and scaled by block scale times prefab scale
		// times 0.7 to 1. Each gets an impulse of 4 to 6 along a direction taken from its offset,
		// plus a negative z push.
		for (int i = 0; i < 15; i++)
		{
			GameObject fragment = Instantiate(explodePieces[i%explodePiecesLength]);
			Transform fragTransfrom = fragment.transform;
			Vector3 fragPosition = iceInitPosition + new Vector3(iceAvgSize*0.5f-Random.Range(0, iceAvgSize), iceAvgSize*0.5f-Random.Range(0, iceAvgSize), 0);
			fragTransfrom.position = fragPosition;

			float randomScale = Random.Range(0.7f, 1f);
			Vector3 fragScale = fragTransfrom.localScale;
			fragTransfrom.localScale = new Vector3(iceScale.x*fragScale.x*randomScale, iceScale.y*fragScale.y*randomScale, iceScale.z*fragScale.z*randomScale);

			fragment.AddComponent<Remover>();
			Rigidbody rigidbody = fragment.AddComponent<Rigidbody>();

			float forceValue = Random.Range(4f, 6f);
			float forceXdir = fragPosition.x - iceInitPosition.x;
			float forceYdir = fragPosition.y - iceInitPosition.y;
			float forceAngle = miraTo.Math.Angle2D(1, 0, forceXdir, forceYdir) * Mathf.Deg2Rad;
			rigidbody.AddForce(new Vector3(Mathf.Cos(forceAngle)*forceValue, Mathf.Sin(forceAngle)*forceValue, Random.Range(-1f, -2f)), ForceMode.Impulse);

			rigidbody.AddTorque(new Vector3(Random.Range(0f, 15f), Random.Range(0f, 15f), Random.Range(0f, 15f)), ForceMode.Impulse);
		}

		GameObject explodeSmoke = Instantiate(explodeSmokePrefab);
		Transform explodeTransfrom = explodeSmoke.transform;
		explodeTransfrom.position = iceInitPosition;
		star.soundManager.Play(soundExplode);
	}

	public override void OnStarDetached()
	{
		base.OnStarDetached();
		transform.localPosition = Vector3.zero;

		Vector3 blockScale = transform.localScale;
		// The block's depth is stretched so the ice matches the star's z size, then every axis is
		// scaled by 1.1. For example, star z 2 and iceHeight 1 give a z scale of 2, then 2.2.
		blockScale.z = star.size.z / iceHeight;
		blockScale *= 1.1f;
		transform.localScale = blockScale;
		soundPlayer.Stop(0, 0);
	}

	public override void Detach()
	{
		base.Detach();
		Destroy(gameObject);
	}

	#region Game Over Notification

	void OnLevelComplete()
	{
		// This only stops the countdown; LateUpdate keeps pinning the star's z.
		isActive = false;
	}
	
	void OnGameOver()
	{
		isActive = false;
	}
	
	void OnEnable()
	{
		EventManager.OnLevelComplete += OnLevelComplete;
		EventManager.OnGameOver += OnGameOver;
	}
	
	void OnDisable()
	{
		UnregisterEvents();
	}
	
	void OnDestroy()
	{
		UnregisterEvents();
	}
	
	void UnregisterEvents()
	{
		EventManager.OnLevelComplete -= OnLevelComplete;
		EventManager.OnGameOver -= OnGameOver;
	}
	#endregion
}
