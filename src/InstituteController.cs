/// <summary>
/// Opens the institute, on its main page or on the tab that teaches one skill.
/// </summary>
public class InstituteController : JaldeRexSingleton<InstituteController>
{
    public delegate void InstituteAction();
    public delegate void InstituteIntAction(int SkillID);

    public static event InstituteAction OnInstituteClicked;
    public static event InstituteIntAction OnOpenSkillLearnTabClicked;

    public void On_InstituteClicked() { OnInstituteClicked?.Invoke(); }

    public void On_OpenSkillLearnTabClicked(int SkillID) { OnOpenSkillLearnTabClicked?.Invoke(SkillID); }
}
