/// <summary>
/// An edge of a mesh being split; EdgeHit names the two edges a split makes.
/// </summary>
public class Edge {
}
