/// <summary>
/// The game quality at which the objects on the shape get their extras (shadows).
/// </summary>
public static class InnerStarQualityType {
	public const QualityManager.QualityLevel high = QualityManager.QualityLevel.High;
}
