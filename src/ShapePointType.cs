/// <summary>
/// What the edge starting at a shape point is. Level data stores 0 for a plain edge and anything
/// else for an iron one (read as Circular), the game checks those points for Iron, and the boss looks
/// for free (NoAction) edges among the plain ones; so the names pair up by value.
/// </summary>
public enum ShapePointType {
	Normal = 0,
	NoAction = Normal,
	Iron = 1,
	Circular = Iron
}
