/// <summary>
/// Opens the recycling factory and keeps the material the player picked there.
/// </summary>
public class RecyclingFactoryController : JaldeRexSingleton<RecyclingFactoryController>
{
    public delegate void RecyclingFactoryAction();

    public static event RecyclingFactoryAction OnRecyclingFactoryClicked;

    public StaticMiscellaneousItem SelectedMiscellaneousItem;

    public void On_RecyclingFactoryClicked() { OnRecyclingFactoryClicked?.Invoke(); }

    public void SelectMiscellaneousItem(StaticMiscellaneousItem Item)
    {
        SelectedMiscellaneousItem = Item;
    }
}
