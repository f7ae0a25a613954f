/*
 * One dashboard cell: an icon, a label and a plus button over a background that UseLongBg can swap
 * for a wider one. SetActive tweens _darkness between 0 and 0.35, and UpdateDarkness greys the
 * renderers on each tween step. Button-up events forward "Plus" presses to
 * Dashboard.OnCellButtonPressed and send a custom SDK event chosen by cellName.
 */
using UnityEngine;
using TMPro;
using Holoville.HOTween;

public class DashboardCell : MonoBehaviour
{
	[HeaderAttribute("Sprites")]
	public Sprite iconSprite;
	public Sprite bgSprite;
	public Sprite longBgSprite;

	[HeaderAttribute("Linked Object")]
	public SpriteRenderer icon;
	public TextMeshPro label;
	public Button button;
	public SpriteRenderer bg;
	public Dashboard dashboard;
	public string cellName;

	private Material buttonMaterial;
	private bool isActive = true;

	/// <summary>
	/// Public and named to match the HOTween property string "_darkness"; renaming it breaks the
	/// tween.
	/// </summary>
	[System.NonSerialized]
	public float _darkness = 0f;

	private Color color = Color.white;

	public float bgWidth
	{
		get
		{
			return bgSprite.bounds.size.x;
		}
	}

	public float longBgWidth
	{
		get
		{
			return longBgSprite.bounds.size.x;
		}
	}

	public Vector2 size
	{
		get
		{
			return bg.sprite.bounds.size;
		}
	}

	private void Awake()
	{
		icon.sprite = iconSprite;
		// Renderer.material gives this renderer its own material instance, so tinting it leaves
		// other renderers' materials unchanged.
		buttonMaterial = button.GetComponent<Renderer>().material;
	}

	public void SetText(string text)
	{
		label.text = text;
	}

	public void SetActive(bool active)
	{
		if(isActive == active)
		{
			return;
		}
		isActive = active;
		button.isActive = active;

		HOTween.To(this, 0.3f, new TweenParms()
			.Prop("_darkness", isActive ? 0f : 0.35f)
			.OnUpdate(UpdateDarkness));
	}

	public void UseLongBg()
	{
		bg.sprite = longBgSprite;
		// Icon, button and label offsets are measured from the long background's half-width; the
		// collider values are fixed.
		float longBgX = longBgSprite.bounds.size.x /2;
		Vector3 iconPos = icon.transform.localPosition;
		iconPos.x = -longBgX + 0.36f;
		icon.transform.localPosition = iconPos;

		Vector3 btnPos = button.transform.localPosition;
		btnPos.x = longBgX -0.08f;
		button.transform.localPosition = btnPos;

		Vector3 textPos = label.transform.localPosition;
		textPos.x = longBgX - 0.4f;
		label.transform.localPosition = textPos;

		BoxCollider2D collider = button.GetComponent<BoxCollider2D>();
		collider.offset = new Vector2(-0.89f, 0f);
		collider.size = new Vector2(2.19f, 0.53f);
	}

	private void UpdateDarkness()
	{
		// Darkness 0.35 gives RGB 0.65, with alpha left at 1.
		color.r = color.g = color.b = 1f - _darkness;

		Color c = color;
		label.color = c;
		bg.color = c;
		buttonMaterial.color = c;
		icon.color = c;
	}

	#region Button Events
	private void On_ButtonUp(Button button)
	{
		if(!isActive)
		{
			return;
		}
		if(button.buttonName == "Plus")
		{
			dashboard.OnCellButtonPressed(cellName);
		}

		// The event is sent for any button on an active cell, not only Plus.
		if(cellName == "Energy")
		{
			Yodo1SDK.CustomEvent("Menu_Click_Energy", "", null);
		}
		else if(cellName == "Soft Coin")
		{
			Yodo1SDK.CustomEvent("Menu_Click_Yinyang", "", null);
		}
		else if(cellName == "Hard Coin")
		{
			Yodo1SDK.CustomEvent("Menu_Click_Coin", "", null);
		}
	}
	#endregion
}
