/// <summary>
/// Level editor names for shape point types.
/// </summary>
public static class PointType {
	public const ShapePointType Cutable = ShapePointType.Normal;
}
