/// <summary>
/// Pack categories; the limited packs form one kind here rather than three.
/// </summary>
public enum PackType
{
    StartPack,
    LimitPack,
    SuperValuePack,
    LuxuryPack
}
