/*
 * Lays out a news popup with an optional image above a text label, loads that image from a cached
 * file, and tracks an in-app purchase through GSEventManager events. The image is read from disk,
 * turned into a centre-pivoted sprite, and passed to a success or failure callback, and both paths
 * end in UpdateStage so the label is placed either way. Purchase handlers act only while
 * purchaseStatus is Trying. A receipt recorded by OnIAPReceiptReceived must match the receipt on
 * the later success or failure event. Subscriptions are added in OnEnable and removed in OnDisable
 * and OnDestroy.
 */
using I2.Loc;
using System;
using System.IO;
using UnityEngine;
using Ixtefen;
using TMPro;

public class NewsContent : PopupContent
{
	private delegate void ImageLoadCompleted(Sprite sprite);

	private delegate void ImageLoadFailed();

	private enum PurchaseStatus
	{
		None,
		Trying,
		Done,
		Fail
	}

	private PurchaseStatus purchaseStatus;

	private string purchaseReceipt;

	[Header("Linked Objects")]
	public SpriteRenderer spriteRenderer;

	public TextMeshPro label;

	public StandardButton button;

	[Header("Sprites")]
	public Sprite purchaseIconSprite;

	public void Init()
	{
	}

	/// <summary>
	/// Stacks the content downward from y = 2.75. With a 300-pixel-tall texture, halfHeight is 1.5,
	/// so the sprite centre sits at 1.25 and the label at 1.25 - 1.5 - 0.2 = -0.45. With no sprite,
	/// the label sits at 2.5.
	/// </summary>
	private void UpdateStage()
	{
		float y = 2.75f;
		Sprite sprite = this.spriteRenderer.sprite;
		if (sprite != null)
		{
			// Dividing by 200 gives half the height in world units at 100 pixels per unit, the
			// default for Sprite.Create. It assumes the sprite's centre pivot.
			float halfHeight = sprite.texture.height / 200f;
			Vector3 spritePosition = this.spriteRenderer.transform.localPosition;
			y -= halfHeight;
			spritePosition.y = y;
			this.spriteRenderer.transform.localPosition = spritePosition;
			y -= halfHeight + 0.2f;
		}
		else
		{
			y -= 0.25f;
		}
		Vector3 localPosition = this.label.transform.localPosition;
		localPosition.y = y;
		this.label.transform.localPosition = localPosition;
	}

	private void LoadFromCache(string cachePath, ImageLoadCompleted onSuccess, ImageLoadFailed onError)
	{
		byte[] bytes = null;
		// Any read error, such as a missing file or denied access, is treated the same as no cache
		// and routes to onError.
		try
		{
			bytes = File.ReadAllBytes(cachePath);
		}
		catch (Exception)
		{
			bytes = null;
		}
		if (bytes != null)
		{
			// The 1x1 size is only a placeholder, because LoadImage resizes the texture to the
			// decoded image.
			Texture2D texture = new Texture2D(1, 1);
			texture.LoadImage(bytes);
			// The centre pivot (0.5, 0.5) matches UpdateStage, which positions the sprite by its
			// centre.
			Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			sprite.name = "From cache";
			onSuccess(sprite);
		}
		else
		{
			onError();
		}
	}

	private void OnCacheLoadCompleted(Sprite sprite)
	{
		this.spriteRenderer.sprite = sprite;
		this.UpdateStage();
	}

	/// <summary>
	/// The layout still runs on failure, so the label moves up to the no-image position.
	/// </summary>
	private void OnCacheLoadFailed()
	{
		this.UpdateStage();
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		this.button.isActive = enabled;
	}

	private void On_ButtonUp(Button button)
	{
		string buttonName = button.buttonName;
		if (buttonName == "Action")
		{
		}
	}

	private void GoUrl(string url)
	{
		if (!string.IsNullOrEmpty(url))
		{
			this.LogEvent("ClickURL");
		}
	}

	private void Dismiss()
	{
		this.popup.Close(true, true);
		this.LogEvent("Dismiss");
	}

	private void PurchaseItem(string purchaseId)
	{
		bool flag = this.purchaseStatus == PurchaseStatus.Done || string.IsNullOrEmpty(purchaseId);
	}

	private void PurchaseCompleted(bool succesfully)
	{
	}

	private void OnIAPReceiptReceived(DLPurchase purchase)
	{
		// A receipt is kept only during an active attempt, so one that arrives before or after is
		// ignored.
		bool flag = this.purchaseStatus == PurchaseStatus.Trying;
		if (flag)
		{
			this.purchaseReceipt = purchase.receipt;
		}
	}

	private void OnIAPPurchaseSucceed(DLPurchase purchase)
	{
		bool flag = this.purchaseStatus != PurchaseStatus.Trying;
		if (!flag)
		{
			// A success event is accepted only if a receipt was recorded and it equals the event's
			// receipt, which ties the event to this popup's purchase.
			bool flag2 = this.purchaseReceipt == null;
			if (!flag2)
			{
				bool flag3 = purchase.receipt != this.purchaseReceipt;
				if (!flag3)
				{
					// Leaving Trying makes any repeated success or failure events fall through the
					// first check.
					this.purchaseStatus = PurchaseStatus.Done;
					this.purchaseReceipt = null;
					this.PurchaseCompleted(true);
					this.LogPurchaseEvent("PurchaseComplete");
				}
			}
		}
	}

	private void OnIAPPurchaseFailed(DLPurchase purchase)
	{
		bool flag = this.purchaseStatus != PurchaseStatus.Trying;
		if (!flag)
		{
			bool flag2 = this.purchaseReceipt == null;
			if (!flag2)
			{
				bool flag3 = purchase.receipt != this.purchaseReceipt;
				if (!flag3)
				{
					this.purchaseStatus = PurchaseStatus.Fail;
					this.purchaseReceipt = null;
					this.PurchaseCompleted(false);
					this.LogPurchaseEvent("PurchaseFail");
				}
			}
		}
	}

	public override void OnCloseButtonPressed()
	{
		base.OnCloseButtonPressed();
		this.LogEvent("Close");
	}

	private void LogEvent(string eventName)
	{
	}

	private void LogPurchaseEvent(string eventName)
	{
	}

	private void OnEnable()
	{
		GSEventManager.OnIAPReceiptReceived += new GSEventManager.IAPValidation(this.OnIAPReceiptReceived);
		GSEventManager.OnIAPValidationSuccess += new GSEventManager.IAPValidation(this.OnIAPPurchaseSucceed);
		GSEventManager.OnIAPValidationFail += new GSEventManager.IAPValidation(this.OnIAPPurchaseFailed);
	}

	private void OnDisable()
	{
		this.UnsubscribeEvent();
	}

	private void OnDestroy()
	{
		this.UnsubscribeEvent();
	}

	private void UnsubscribeEvent()
	{
		// Removing a new delegate works because delegates compare by target and method. Removing
		// one that is already gone does nothing, so calling this from both OnDisable and OnDestroy
		// is harmless.
		GSEventManager.OnIAPReceiptReceived -= new GSEventManager.IAPValidation(this.OnIAPReceiptReceived);
		GSEventManager.OnIAPValidationSuccess -= new GSEventManager.IAPValidation(this.OnIAPPurchaseSucceed);
		GSEventManager.OnIAPValidationFail -= new GSEventManager.IAPValidation(this.OnIAPPurchaseFailed);
	}
}
