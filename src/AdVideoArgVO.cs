/// <summary>
/// Carries a reward amount and an eligibility flag, set together through Init.
/// </summary>
public class AdVideoArgVO
{
	public int rewardNum;
	public bool adVideoEnableIndex;

	public void Init(int rewardNumArg, bool adVideoEnableIndexArg)
	{
		rewardNum = rewardNumArg;
		adVideoEnableIndex = adVideoEnableIndexArg;
	}
}
