/*
 * Decides when to play slash and miss sounds from touch input. While the drag direction stays
 * steady, touch moves add up the drag vector; a miss sound plays once that length passes 100 and
 * the drag then pauses for 0.2 s, turns sharply, or ends. Crossing a shape turns miss tracking
 * off. After a slice, adding up stops until the direction turns by more than 90 degrees. Both
 * sounds are limited to one per 0.1 s.
 */
using UnityEngine;
using miraTo;
public class SlashSoundHelper 
{
	private const float minMissLength = 100f;
	private const float minMissTime = 0.1f; //Fast slash to suppress miss sound.
	private const float minSlashTime = 0.1f;

	private GameSoundManager _soundManager;
	
	private Vector2 lastTouchPos = Vector2.zero;
	private Vector2 missGestureLength = Vector2.zero;
	private float lastMissTime = 0;
	private float touchWaitTime = 0;
	/// <summary>
	/// -1 means no angle has been recorded yet in this touch.
	/// </summary>
	private float lastTouchAngle = -1;
	private bool isNeedChangeAngle = false;
	private bool isMissSoundEnabled = true;
	private float lastSlashTime = 0;
	private int slashSoundIndex = 1;
	
	public SlashSoundHelper(GameSoundManager soundManager) 
	{
		_soundManager = soundManager;
	}

	public void OnTouchStart(Vector2 position) 
	{
		lastTouchPos = position;
		lastTouchAngle = -1;
		missGestureLength = Vector2.zero;
		isNeedChangeAngle = false;
		//set miss sound enabled
  		isMissSoundEnabled = true;
  	}
  	
	public void OnTouchMove(Vector2 position) 
	{
		if (isMissSoundEnabled) 
		{
			// Previous minus current, so the vector points against the motion.
			Vector2 direction = lastTouchPos - position;
			if (!isNeedChangeAngle && direction.x ==0 && direction.y ==0) 
			{
				// Time.deltaTime assumes one call per frame while the finger holds still.
				touchWaitTime += Time.deltaTime;
				if (touchWaitTime > 0.2f && missGestureLength.magnitude > minMissLength) 
				{
					PlayMissSound();
					touchWaitTime = 0;
					missGestureLength = Vector2.zero;
				}
			}
			else 
			{
				touchWaitTime = 0;
				//Left: -180 to 0
				//Right: 0 to 180
				float angle = Math.Angle2D(1, 0, direction.x, direction.y);
				// Wraps negative angles into 0 to 360.
				if (angle < 0) angle += 360;
				if (isNeedChangeAngle )
				{
					// After a slice, only a turn of more than 90 degrees starts tracking again.
					if (Mathf.Abs(lastTouchAngle - angle) > 90) 
					{
						isNeedChangeAngle = false;
					}
				}
				else if (lastTouchAngle == -1 || Mathf.Abs(lastTouchAngle - angle) < minMissLength) 
				{
					missGestureLength += direction;
				}
				else if (missGestureLength.magnitude > minMissLength) 
				{
					PlayMissSound();
					missGestureLength = Vector2.zero;
				}
				
				lastTouchAngle = angle;
			}
		}
		
		lastTouchPos = position;
	}
	
	public void OnTouchEnd(Vector2 position) 
	{
		// A long drag that ends without touching a shape plays a miss sound.
		if (missGestureLength.magnitude > minMissLength) 
		{
			PlayMissSound();
		}
	}
	
	public void OnShapeIntersectionStart() 
	{
		isMissSoundEnabled = false;
	}
	
	public void OnShapeIntersectionEnd() 
	{
		isMissSoundEnabled = true;
		missGestureLength = Vector2.zero;
	}
  	
  	public void OnShapeSliced(float slashLength) 
  	{
  		PlaySlashSound(slashLength);
  		
  		isNeedChangeAngle = true;
  		missGestureLength = Vector2.zero;
  	}
  	
  	public void OnSlashInteruppted() 
  	{
  		isNeedChangeAngle = true;
  		missGestureLength = Vector2.zero;
  	}
  	
  	private void PlaySlashSound(float slashLength) 
  	{
  		var time = Time.time;
		// Slashes within 0.1 s of the last one make no sound. Length picks the base sound: over 3
		// gives 4, over 1.25 gives 2, else 0. The index alternates 0 and 1 on top, so a length of
		// 2 plays 2 and then 3.
		if (time - lastSlashTime > minSlashTime) 
		{
			lastSlashTime = time;
			var slashType = 0;
			
			if (slashLength > 3) 
			{
				slashType = 4;
			}
			else if (slashLength > 1.25f) 
			{
				slashType = 2;					
			}
			
			slashSoundIndex = slashSoundIndex == 0 ? 1 : 0;
			
			_soundManager.PlaySlashSound(slashType + slashSoundIndex);
		}
  	}

	private void PlayMissSound() 
	{
		var time = Time.time;
		if (time - lastMissTime > minMissTime) 
		{
			lastMissTime = time;
			_soundManager.PlaySlashMiss();
		}
	}
}
