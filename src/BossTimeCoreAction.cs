/// <summary>
/// The time attack of a boss: it turns the shape back, one removed piece at a time (newest first),
/// through the shape's history, which it turns on.
/// </summary>
public class BossTimeCoreAction
{
    #region Variables

    /// <summary>
    /// A slice of a larger share of the shape than this breaks a running time attack.
    /// </summary>
    public static float minSlicePercent = 0.1f;

    private BoundaryShape boundaryShape;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="BossTimeCoreAction"/> class.
    /// </summary>
    /// <param name="shape">Shape to turn back.</param>
    public BossTimeCoreAction(BoundaryShape shape)
    {
        this.boundaryShape = shape;
        this.boundaryShape.EnableHistory();
    }

    #endregion

    #region Rewind Methods

    /// <summary>
    /// Determines if a removed piece can come back
    /// </summary>
    public bool CanRewindTime()
    {
        return this.boundaryShape.IsReadyForGetBackPiece();
    }

    /// <summary>
    /// pieceArea is the share (0-100) of the shape, as it is after, that came back: the same
    /// measure a slice hits the boss with.
    /// </summary>
    /// <param name="pieceArea">Share of the shape that came back (0 when none did).</param>
    public bool RewindTimeForOnePiece(out float pieceArea)
    {
        float areaBefore = this.boundaryShape.currentArea;
        bool isRewound = this.boundaryShape.GetBackRemovedPiece();
        pieceArea = isRewound ? (this.boundaryShape.currentArea - areaBefore) / this.boundaryShape.currentArea * 100f : 0f;
        return isRewound;
    }

    /// <summary>
    /// Determines if no removed piece is left to come back
    /// </summary>
    public bool AllPiecesAreItsPlace()
    {
        return this.boundaryShape.IsHistoryEmpty();
    }

    #endregion
}
