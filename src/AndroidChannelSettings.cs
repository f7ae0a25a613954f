/// <summary>
/// How an Android publishing channel takes payments. src holds no per-channel entries, so every
/// channel code (empty: the build's own channel) gets the defaults: payments through the channel,
/// with both carrier and quick pay offered.
/// </summary>
public class AndroidChannelSettings {

	public static AndroidPayChannel GetPayChannel(string channelCode = "") {
		return AndroidPayChannel.Channel;
	}

	public static AndroidPayMode GetPayMode(string channelCode) {
		return AndroidPayMode.Both;
	}
}
