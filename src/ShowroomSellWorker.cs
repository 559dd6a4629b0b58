/// <summary>
/// One running sale in the showroom.
/// </summary>
public class ShowroomSellWorker
{
    public int VehicleID;
    public float SecondsToSell;
    public float SecondsToSellLeft;
}
