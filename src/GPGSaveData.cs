/// <summary>
/// Holds the player, garage and track JSON strings as one record.
/// </summary>
public class GPGSaveData : BaseDataClass<GPGSaveData>
{
    public string playerData;
    public string garageData;
    public string trackData;
}
