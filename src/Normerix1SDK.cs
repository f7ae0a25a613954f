/// <summary>
/// Older name of the publisher SDK entry, kept by a few popups; it forwards to Yodo1SDK.
/// </summary>
public class Normerix1SDK {

	public static PublishChannelCode publishChannelCode {
		get { return Yodo1SDK.publishChannelCode; }
	}

	public static void CustomEvent(string eventKey) {
		Yodo1SDK.CustomEvent(eventKey);
	}
}
