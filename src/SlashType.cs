/// <summary>
/// Slash kinds: NormalSlash aliases Normal (0), followed by PowerSlash, BossMid and BossHi.
/// </summary>
public enum SlashType
{
	Normal,
	NormalSlash = Normal,
	PowerSlash,
	BossMid,
	BossHi
}
