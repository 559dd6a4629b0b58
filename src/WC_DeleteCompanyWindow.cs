/*
 * Asks the user to confirm a company deletion by picking a target number from three buttons. When
 * GameController raises the delete-confirm event, the handler reads the company's name by CID and
 * fills the buttons with the target and two different decoys. The button showing the target asks
 * GameController to delete the company and closes the window. Either decoy starts a new round that
 * rerolls the numbers and moves the target. RandomNumbers holds the values used in the current
 * round so that no two buttons show the same number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleSQL;

public class WC_DeleteCompanyWindow : WindowController
{
    public Text txt_CompanyName;
    public Text txt_RandomNumber;
    public Button btn_RandomNumberSelect_1;
    public Text txt_RandomNumberSelect_1;
    public Button btn_RandomNumberSelect_2;
    public Text txt_RandomNumberSelect_2;
    public Button btn_RandomNumberSelect_3;
    public Text txt_RandomNumberSelect_3;

    /// <summary>
    /// Cleared at the start of each round, then filled with the target and each decoy as it is
    /// drawn.
    /// </summary>
    List<int> RandomNumbers = new List<int>();

    public override void Awake()
    {
        // The event is reached through the GameController type, and OnDestroy removes this same
        // handler so the event never calls a destroyed window.
        GameController.OnCompanyDeleteConfirmClicked += GameController_OnCompanyDeleteConfirmClicked; 
        base.Awake();
    }

    private void OnDestroy()
    {
        GameController.OnCompanyDeleteConfirmClicked -= GameController_OnCompanyDeleteConfirmClicked;
    }

    private void GameController_OnCompanyDeleteConfirmClicked(int CID)
    {
        // CID is bound to the ? placeholder. If no row matches, the name and buttons keep their
        // previous round's values, but the window still opens.
        SimpleDataTable sdt = JaldeRexSingleton<DatabaseController>.Instance.dbManager.QueryGeneric("SELECT * FROM Companys Where CID=?", CID);
        int _rowCount = sdt.rows.Count;
        if (_rowCount > 0)
        {
            txt_CompanyName.text = sdt.rows[0]["Name"].ToString();
            CreateRandomButtons(CID);
        }

        OpenWindow();
    }

    /// <summary>
    /// Draws again until it gets a value not yet in RandomNumbers, then records it. At most two
    /// values are taken before each draw, so a free value always remains.
    /// </summary>
    private int DrawRandomNumber()
    {
        int number = 0;
        while (number == 0)
        {
            // Unity's int Random.Range excludes the max, so distractors come from 1..8, while the
            // correct answer can be 9. Because the correct answer is already in RandomNumbers,
            // decoys never duplicate it.
            int _number = Random.Range(1, 9);
            if (!RandomNumbers.Contains(_number))
            {
                number = _number;
                RandomNumbers.Add(_number);
            }
        }
        return number;
    }

    private void CreateRandomButtons(int CID)
    {
        // Each round adds new listeners, so old ones must go first; otherwise a decoy button could
        // also carry an earlier delete listener. Interactable is restored because DeleteCompany
        // turns it off.
        RandomNumbers.Clear();
        btn_RandomNumberSelect_1.onClick.RemoveAllListeners();
        btn_RandomNumberSelect_1.interactable = true;
        btn_RandomNumberSelect_2.onClick.RemoveAllListeners();
        btn_RandomNumberSelect_2.interactable = true;
        btn_RandomNumberSelect_3.onClick.RemoveAllListeners();
        btn_RandomNumberSelect_3.interactable = true;

        // Seeded into RandomNumbers before any decoy is drawn, so DrawRandomNumber can never repeat it.
        int correctAnswer = Random.Range(1, 10);
        RandomNumbers.Add(correctAnswer);

        txt_RandomNumber.text = correctAnswer.ToString();

        // The result is 1 to 3 and picks which button holds the target. For example, wButton 2
        // puts the target on button 2 and decoys on buttons 1 and 3.
        int wButton = Random.Range(1, 4);
        switch (wButton)
        {
            case 1:
                txt_RandomNumberSelect_1.text = correctAnswer.ToString();
                btn_RandomNumberSelect_1.onClick.AddListener(delegate { DeleteCompany(CID); });

                txt_RandomNumberSelect_2.text = DrawRandomNumber().ToString();
                // A wrong pick starts a new round for the same CID.
                btn_RandomNumberSelect_2.onClick.AddListener(delegate { CreateRandomButtons(CID); });

                txt_RandomNumberSelect_3.text = DrawRandomNumber().ToString();
                btn_RandomNumberSelect_3.onClick.AddListener(delegate { CreateRandomButtons(CID); });
                break;

            case 2:

                txt_RandomNumberSelect_1.text = DrawRandomNumber().ToString();
                btn_RandomNumberSelect_1.onClick.AddListener(delegate { CreateRandomButtons(CID); });

                txt_RandomNumberSelect_2.text = correctAnswer.ToString();
                btn_RandomNumberSelect_2.onClick.AddListener(delegate { DeleteCompany(CID); });

                txt_RandomNumberSelect_3.text = DrawRandomNumber().ToString();
                btn_RandomNumberSelect_3.onClick.AddListener(delegate { CreateRandomButtons(CID); });
                break;
            case 3:

                txt_RandomNumberSelect_1.text = DrawRandomNumber().ToString();
                btn_RandomNumberSelect_1.onClick.AddListener(delegate { CreateRandomButtons(CID); });

                txt_RandomNumberSelect_2.text = DrawRandomNumber().ToString();
                btn_RandomNumberSelect_2.onClick.AddListener(delegate { CreateRandomButtons(CID); });

                txt_RandomNumberSelect_3.text = correctAnswer.ToString();
                btn_RandomNumberSelect_3.onClick.AddListener(delegate { DeleteCompany(CID); });
                break;
        }

    }

    private void DeleteCompany(int CID)
    {
        // All three buttons are disabled before the delete call, so a further click cannot start a
        // second delete.
        btn_RandomNumberSelect_1.interactable = false;
        btn_RandomNumberSelect_2.interactable = false;
        btn_RandomNumberSelect_3.interactable = false;
        JaldeRexSingleton<GameController>.Instance.DeleteCompany(CID);
        CloseWindow();
    }
}
