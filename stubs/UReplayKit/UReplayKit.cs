// Stand-in for the iOS ReplayKit plugin: screen recording is not supported on this machine.
public static class UReplayKit
{
	public static bool IsReplayKitSupported { get { return false; } }
	public static bool IsRecordingAvailable { get { return false; } }
	public static bool IsRecording { get { return false; } }

	public static bool StartRecording(bool enableMicrophone) { return false; }
	public static void StopRecording() { }
	public static void Discard() { }
	public static void Preview() { }
}
