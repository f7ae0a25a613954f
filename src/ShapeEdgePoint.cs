/// <summary>
/// Index of a shape point together with the length of its edge
/// </summary>
internal struct ShapeEdgePoint
{
    /// <summary>
    /// This is an index into shapePoints. The length is the edge from that point to the next.
    /// </summary>
    public int index;
    public float length;

    public ShapeEdgePoint(int index, float length)
    {
        this.index = index;
        this.length = length;
    }
}
