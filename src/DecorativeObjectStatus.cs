/// <summary>
/// Decorative object states: normal or kicked, with Normal as zero.
/// </summary>
public enum DecorativeObjectStatus
{
    Normal,
    Kicked
}
