/*
 * Holds Inspector references for a ramp diagnostic panel: a scanner selection scroll view with its
 * content and box prefab, a start section with energy cost, duration and scanner displays, and a
 * running section with timer and speed-up controls. No behavior is defined here.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_C_VehicleOnRampPanel_Diagnostic : MonoBehaviour
{
    [Header("DiagnosticPanel (scaner list)")]
    public GameObject Diagnostic_Panel;
    public GameObject DiagnosticScannerSelect_ScrollView;
    public Transform DiagnosticScannerSelect_ScrollView_Content;
    public GameObject prefab_DiagnosticScannerBox;

    public Text txt_StartDiagnostic_InfoBox;
    public Button btn_StartDiagnostic;


    public Text txt_StartDiagnostic_EnergyCost;
    public Text txt_StartDiagnostic_Duration;

    public Image img_StartDiagnostic_Scanner;
    public Image img_StartDiagnostic_EnergyCost;
    public Image img_StartDiagnostic_Duration;


    /// <summary>
    /// Header attributes only group the fields under labels in the Unity Inspector and have no
    /// effect at runtime.
    /// </summary>
    [Header("RunningDiagnosticContainer")]
    public GameObject RunningDiagnosticContainer;
    public GameObject RunningDiagnosticSpeedUpPanel;
    public Image img_RunningDiagnosticImage;
    public Text txt_DiagnosticScannerName;
    public Text txt_RunningDiagnosticTimer;

    public Text txt_SpeedUpValue;
    public Text txt_ReduceValue;
    public Text txt_SpeedUpTimer;

    public Button btn_ReduceDiagnosticTime;

}
