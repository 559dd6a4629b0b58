using UnityEngine;

/// <summary>
/// Base of every window: Container is the window's body, shown by OpenWindow and hidden by
/// CloseWindow. A window starts closed.
/// </summary>
public class WindowController : MonoBehaviour
{
    public GameObject Container;

    public virtual void Awake()
    {
        CloseWindow();
    }

    public virtual void OpenWindow()
    {
        Container.SetActive(true);
    }

    public virtual void CloseWindow()
    {
        Container.SetActive(false);
    }
}
