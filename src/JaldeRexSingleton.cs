using UnityEngine;

/// <summary>
/// Base of the scene's one-of-a-kind controllers. Instance is the scene's T: the one registered by
/// its Awake, or found in the scene when it is used before that Awake has run.
/// </summary>
public class JaldeRexSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }

    public virtual void Awake()
    {
        instance = this as T;
    }
}
