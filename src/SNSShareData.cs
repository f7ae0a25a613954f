/// <summary>
/// Holds the settings for a share request: message text, target network name, image and QR-code
/// file names, a link and a white-background flag, each with a default. It also has string
/// constants naming popover arrow directions. JSONString is a read-only view that calls ToJSON on
/// every access.
/// </summary>
public class SNSShareData
{
	public const string UIPopoverArrowDirectionUp = "UIPopoverArrowDirectionUp";
	public const string UIPopoverArrowDirectionDown = "UIPopoverArrowDirectionDown";
	public const string UIPopoverArrowDirectionLeft = "UIPopoverArrowDirectionLeft";
	public const string UIPopoverArrowDirectionRight = "UIPopoverArrowDirectionRight";
	public const string UIPopoverArrowDirectionAny = "UIPopoverArrowDirectionAny";

	public string appIcon;
	public string status = "削削达人真是太棒啦!!";
	public string snsName = "all";
	public string image = "shareImage.png";
	public string qrLogo = "qrLogo.png";
	public string qrText = "长按识别二维码 \n 求挑战！求带走！";
	public string url = "https://store.example/app/id0000000000";
	public string shareLogo = "sharelogo.png";
	public bool whiteBackgroud = true;

	#region property

	public string JSONString{
		get{
			return this.ToJSON ();
		}
	}

	#endregion

	#region method

	public string ToJSON() {
		return string.Empty;
	}
		
	#endregion
}
