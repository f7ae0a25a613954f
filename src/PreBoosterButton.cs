/*
 * Shows a booster or pre-booster icon with a count badge. The two SetBoosterType overloads each
 * compare against their own stored type. They swap the icon sprite and reset the badge only when
 * that type changes, and they hide the badge whenever the type is None. None uses a 0.93 icon
 * scale and any real booster uses 0.5. The count property routes through SetCount, which pushes
 * only changed values to the badge.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class PreBoosterButton : Button
{
	public SpriteRenderer icon;

	public CNBoosterButtonBadge badge;

	public Tip tip;

	public int a;

	public List<BoosterSpriteItem> sprites = new List<BoosterSpriteItem>();

	public List<PreBoosterSpriteItem> preSprites = new List<PreBoosterSpriteItem>();

	private BoosterType _boosterType = BoosterType.None;

	private PreBoosterType _preBoosterType = PreBoosterType.None;

	/// <summary>
	/// Starts at -1 so the first SetCount with any other value, including 0, updates the badge.
	/// </summary>
	private int _count = -1;

	public PreBoosterType preBoosterType
	{
		get
		{
			return this._preBoosterType;
		}
	}

	public BoosterType boosterType
	{
		get
		{
			return this._boosterType;
		}
	}

	public int count
	{
		get
		{
			return this._count;
		}
		set
		{
			this.SetCount(value);
		}
	}

	public void SetBoosterType(BoosterType type)
	{
		if (this._boosterType != type)
		{
			this._boosterType = type;
			this.icon.sprite = BoosterSpriteItem.GetSprite(this.sprites, type);
			if (type != BoosterType.None)
			{
				this.icon.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			}
			else
			{
				this.icon.transform.localScale = new Vector3(0.93f, 0.93f, 1f);
			}
			this.badge.Reset();
		}
		// Runs even when the type is unchanged, so None always keeps the badge hidden.
		if (type == BoosterType.None)
		{
			this.badge.Hide();
		}
	}

	public void SetBoosterType(PreBoosterType type)
	{
		if (this._preBoosterType != type)
		{
			this._preBoosterType = type;
			this.icon.sprite = PreBoosterSpriteItem.GetSprite(this.preSprites, type);
			if (type != PreBoosterType.None)
			{
				this.icon.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			}
			else
			{
				this.icon.transform.localScale = new Vector3(0.93f, 0.93f, 1f);
			}
			this.badge.Reset();
		}
		if (type == PreBoosterType.None)
		{
			this.badge.Hide();
		}
	}

	public void UseSoftCoin(bool use)
	{
		this.badge.UseSoftCoin(use);
	}

	public void SetCount(int count)
	{
		if (count != this._count)
		{
			this._count = count;
			this.badge.number = count;
		}
	}

	/// <summary>
	/// Reports the icon renderer's world bounds rather than the button's own extent.
	/// </summary>
	public override Vector3 size
	{
		get
		{
			return this.icon.bounds.size;
		}
	}
}
