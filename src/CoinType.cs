/// <summary>
/// Currency kinds the game tells apart: Soft, Hard and Currency.
/// </summary>
public enum CoinType
{
    Soft,
    Hard,
    Currency
}
