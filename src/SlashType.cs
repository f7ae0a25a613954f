public enum SlashType
{
	Normal,
	PowerSlash,
	BossMid,
	BossHi
}
