/// <summary>
/// The time attack of a boss: it turns the shape back, one removed piece at a time (newest first),
/// through the shape's history, which it turns on.
/// </summary>
public class BossTimeCoreAction
{
    /// <summary>
    /// A slice of a larger share of the shape than this breaks a running time attack.
    /// </summary>
    public static float minSlicePercent = 0.1f;

    private BoundaryShape boundaryShape;

    public BossTimeCoreAction(BoundaryShape shape)
    {
        boundaryShape = shape;
        boundaryShape.EnableHistory();
    }

    public bool CanRewindTime()
    {
        return boundaryShape.IsReadyForGetBackPiece();
    }

    /// <summary>
    /// pieceArea is the share (0-100) of the shape, as it is after, that came back: the same
    /// measure a slice hits the boss with.
    /// </summary>
    public bool RewindTimeForOnePiece(out float pieceArea)
    {
        float areaBefore = boundaryShape.currentArea;
        bool isRewound = boundaryShape.GetBackRemovedPiece();
        pieceArea = isRewound ? (boundaryShape.currentArea - areaBefore) / boundaryShape.currentArea * 100f : 0f;
        return isRewound;
    }

    public bool AllPiecesAreItsPlace()
    {
        return boundaryShape.IsHistoryEmpty();
    }
}
