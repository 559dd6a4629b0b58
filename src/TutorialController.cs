/// <summary>
/// Tells the tutorial windows which step the player has reached.
/// </summary>
public class TutorialController : JaldeRexSingleton<TutorialController>
{
    public delegate void TutorialControllerIntAction(int Step);

    public static event TutorialControllerIntAction OnTutorialStepCompleted;

    public void On_TutorialStepCompleted(int Step)
    {
        OnTutorialStepCompleted?.Invoke(Step);
    }
}
