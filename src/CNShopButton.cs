/*
 * Places the shop button near the top-left of the screen and slides it right by the UI content
 * margin over 0.2 s, at one of two heights. It starts on the low row in Awake. OnMoveMapMenuBtnPos
 * picks the high row when passed true and the low row otherwise. A tap opens the shop popup on its
 * first tab.
 */
using UnityEngine;
using Holoville.HOTween;

public class CNShopButton : MonoBehaviour
{
	
	#region sys
	void Awake()
	{
		ShowLow();
	}
	#endregion
	#region tween
	public void ShowLow()
	{
		float orthoWidth = Device.orthoScreenWidth * 0.5f;
		float orthoHeight = Device.orthoScreenHeight * 0.5f;


        // The low row sits 2.97 units below the top edge and the high row 1.45, so the high row is
        // 1.52 units higher.
        float deltaY = 2.9699998f;
        float deltaX = 0.4f;

		Vector3 toPos = new Vector3(-orthoWidth + miraTo.Config.uiContentMargin + deltaX, orthoHeight - deltaY, 0.0f);
		Vector3 fromPos = new Vector3(-orthoWidth + deltaX, orthoHeight - deltaY, 0.0f);
		
		this.transform.localPosition = fromPos;
		HOTween.To(this.transform, 0.2f, new TweenParms().Prop("localPosition", toPos));
	}
	
	public void ShowHigh()
	{
		float orthoWidth = Device.orthoScreenWidth * 0.5f;
		float orthoHeight = Device.orthoScreenHeight * 0.5f;

		float deltaY = 1.4499998f;
        float deltaX = 0.4f;
        
		Vector3 toPos = new Vector3(-orthoWidth + miraTo.Config.uiContentMargin + deltaX, orthoHeight - deltaY, 0.0f);
		Vector3 fromPos = new Vector3(-orthoWidth + deltaX, orthoHeight - deltaY, 0.0f);
		
		this.transform.localPosition = fromPos;
		HOTween.To(this.transform, 0.2f, new TweenParms().Prop("localPosition", toPos));
	}
	#endregion
	public void OnMoveMapMenuBtnPos(bool index){
		if(index)
		{
			ShowHigh();
		}
		else
		{
			ShowLow();
		}
	}


    void On_ButtonUp(Button button)
    {
	    // The content is cast with "as" to CNShopContent. If it is another type, the cast yields
	    // null and the ShowTab call throws.
	    Popup shopPopup = PopupManager.CreateShop("CNShopButton");
		(shopPopup.content as CNShopContent).ShowTab(0);
		
        shopPopup.Show(true, true);
    }
}
