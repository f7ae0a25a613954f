/// <summary>
/// Outcome of trying to enter a level: success, or too few coins or energy.
/// </summary>
public enum EnterLevelCause
{
    Succeed,
    NoEnoughCoin,
    NoEnoughEnergy
}
