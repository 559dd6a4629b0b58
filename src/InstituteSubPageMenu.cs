using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One institute menu button with the sub-page it opens.
/// </summary>
[Serializable]
public class InstituteSubPageMenu
{
    public GameObject SubPageMenuItem;
    public GameObject SubPage;
    public Text txt_SubPageMenuItemName;
    public int PageIndex;
}
