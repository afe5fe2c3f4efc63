using UnityEngine;

/// <summary>
/// Base of a behaviour the scene holds once; Instance is the live one in the scene.
/// </summary>
public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            // A destroyed instance reads as null, so a new scene is searched again.
            if (!instance)
                instance = FindObjectOfType<T>();
            return instance;
        }
    }
}
