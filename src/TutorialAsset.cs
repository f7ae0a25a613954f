using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Base of the tutorial hint assets. It starts transparent, fades in over _assetAnimShowTime on
/// Show and, after _assetDuration seconds (-1: until Hide), fades out; when a fade out ends it
/// sends itself to the method set by SetCallback.
/// </summary>
public class TutorialAsset : MonoBehaviour
{
	protected float _assetAnimShowTime;
	protected int _assetDuration;

	GameObject receiverObject;
	string receiverAnimDidFinishMethodName;

	protected virtual void Awake()
	{
		UpdateAlpha(0f, 0f, false, true);
	}

	public void SetCallback(GameObject receiver, string methodName)
	{
		receiverObject = receiver;
		receiverAnimDidFinishMethodName = methodName;
	}

	public void Show()
	{
		UpdateAlpha(1f, _assetAnimShowTime, true, true);
		if (_assetDuration >= 0)
		{
			Invoke("HideAfterDuration", _assetAnimShowTime + _assetDuration);
		}
	}

	public void Hide(float time)
	{
		CancelInvoke("HideAfterDuration");
		UpdateAlpha(0f, time, time > 0f, false);
	}

	void HideAfterDuration()
	{
		Hide(_assetAnimShowTime);
	}

	/// <summary>
	/// Sets the alpha of the sprites below this object; silence skips the callback at the end.
	/// </summary>
	protected virtual void UpdateAlpha(float alpha, float time, bool withAnimation, bool silence)
	{
		foreach (Transform item in transform)
		{
			SpriteRenderer spriteRenderer = item.GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				Color color = spriteRenderer.color;
				color.a = alpha;
				if (withAnimation)
				{
					HOTween.To(spriteRenderer, time, new TweenParms().Prop("color", color));
				}
				else
				{
					spriteRenderer.color = color;
				}
			}
		}

		if (!silence)
		{
			Invoke("OnAnimDidFinish", withAnimation ? time : 0f);
		}
	}

	void OnAnimDidFinish()
	{
		if (receiverObject != null)
		{
			receiverObject.SendMessage(receiverAnimDidFinishMethodName, this);
		}
	}
}
