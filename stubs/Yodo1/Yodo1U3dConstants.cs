// Stand-in for the Yodo1 Unity SDK's constants (namespace Yodo1U3dConstants): the values src and its SDK facade use.
namespace Yodo1U3dConstants
{
	public enum PayStatus { PayCannel, PaySuccess }
	public enum PayType { PayTypeChannel, PayTypeSMS, PayTypeWechat, PayTypeAlipay }
	public enum AdEvent { AdEventShowFail, AdEventFinish }
	public enum ShareType { ShareTypeNone }
	public enum BannerAdAlign { CenterBottom }
	public enum GameType { OFFLINE }
	public enum LoginType { }
	public enum ChannelOrientation { }
	public enum UCEnvironment { }
}

// Namespaces of the SDK that src only imports.
namespace Yodo1 { }
namespace Yodo1.Android.Module { }
namespace Yodo1.AntiAddiction { }
namespace Yodo1SDKJson { }
