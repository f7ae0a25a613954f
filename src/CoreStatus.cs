/// <summary>
/// Names for a star's core status.
/// </summary>
public static class CoreStatus {
	/// <summary> Not frozen, kicked or changing. </summary>
	public const Star.StarStatus Unscathed = Star.StarStatus.Normal;
}
