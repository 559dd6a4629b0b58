/*
 * Base for numbered tutorial windows, with progress kept in PlayerPrefs. Each window takes its
 * step number from its object name and opens when loaded company data or a completed step points
 * at that number. The saved "TutorialStep" defaults to 1 and "TutorialSkip" to 0, so a new profile
 * starts at step 1 with the tutorial enabled. Subclasses subscribe to game events after the base
 * Awake, then call TutorialStepCompleted or TutorialSkipped, both of which close the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialWindowController : WindowController
{
    //***
    //Číslo tutoriálního windowu
    //***
    public int TutorialStep = 1;

    //***
    //bool rozhodující, zda je tutoriál právě na svém posledním kroku
    //***
    public bool TutorialStepLast = false;

    //***
    //Získání referencí
    //***
    Text txt_Title;
    Button btn_OK;
    Button btn_SkipTutorial;

    //***
    //Získání referencí a kliknutí
    //***
    public override void Awake()
    {
        Company.OnCompanyDataLoaded += Company_OnCompanySelected;
        TutorialController.OnTutorialStepCompleted += TutorialController_OnTutorialStepCompleted;

        // Takes the third underscore-separated part of the object name, so a name like A_B_7 gives
        // step 7 and overrides the inspector value. Fewer than three parts, or a non-numeric part,
        // throws.
        TutorialStep = int.Parse(name.Split('_')[2]);

        txt_Title = transform.Find("Container/Window/txt_Title").GetComponent<Text>();
        btn_OK = transform.Find("Container/Window/Background_Inner/btn_OK").GetComponent<Button>();
        btn_SkipTutorial = transform.Find("Container/Window/Background_Inner/btn_SkipTutorial").GetComponent<Button>();


        txt_Title.text = "Tutorial\nStep "+ TutorialStep;

        btn_SkipTutorial.onClick.RemoveAllListeners();
        btn_SkipTutorial.onClick.AddListener(TutorialSkipped);

        btn_OK.onClick.RemoveAllListeners();
        btn_OK.onClick.AddListener(CloseWindow);

        // The flag is read only here, so it must be set before Awake. The OK button then closes
        // the window and completes the step, in that order.
        if (TutorialStepLast)
        {
            btn_OK.onClick.AddListener(TutorialStepCompleted);
        }

        base.Awake();
    }

    //***
    //Callback po zvolení firmy
    //***
    private void Company_OnCompanySelected(int IntValue)
    {
        if (PlayerPrefs.GetInt("TutorialSkip", 0) == 0)
        {
            if (PlayerPrefs.GetInt("TutorialStep", 1) == TutorialStep)
            {
                OpenWindow();
            }
        }
    }

    //***
    //Metoda, která ukončí jeden Tutoriální step
    //***
    public virtual void TutorialStepCompleted()
    {
        if (PlayerPrefs.GetInt("TutorialStep", 1) == TutorialStep)
        {
            // Progress moves only from the matching step, so a repeat call or a stale window just
            // closes. For example, step 4 saves 5 and passes 5 to the controller.
            PlayerPrefs.SetInt("TutorialStep", TutorialStep + 1);
            PlayerPrefs.Save();

            JaldeRexSingleton<TutorialController>.Instance.On_TutorialStepCompleted(TutorialStep + 1);

            TutorialController.OnTutorialStepCompleted -= TutorialController_OnTutorialStepCompleted;
        }
        CloseWindow();
    }
    //***
    //Metoda, která skončí Tutoriál jésliže ho uživatl přeskočil
    //***
    public virtual void TutorialSkipped()
    {
        PlayerPrefs.SetInt("TutorialSkip", 1);
        PlayerPrefs.Save();

        TutorialController.OnTutorialStepCompleted -= TutorialController_OnTutorialStepCompleted;

        CloseWindow();
    }

    //***
    //Callback na dokončení jendoho kroku Tutorialu a zjištění,zda se 
    //nenačte nový Tutoriální window
    //***
    private void TutorialController_OnTutorialStepCompleted(int IntValue)
    {
        if (PlayerPrefs.GetInt("TutorialSkip", 0) == 0)
        {
            if (IntValue == TutorialStep)
            {
                OpenWindow();
            }
        }
    }

    //***
    //Metoda, která otevře Turorial Window
    //***
    public override void OpenWindow()
    {
        if (PlayerPrefs.GetInt("TutorialStep", 1) == TutorialStep)
        {
            base.OpenWindow();
        }
       
    }
}
