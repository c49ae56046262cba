// Stand-in for Stan's Assets (iOS Native): ISN_Singleton<T>, the component singleton its managers
// derive from. Instance finds the component in the scene or adds it to a new object.
using UnityEngine;

public abstract class ISN_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
            return instance;
        }
    }
}
