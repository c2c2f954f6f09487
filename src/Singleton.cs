/*
 * Keeps one static Instance per T: the first Awake registers itself, later duplicates destroy
 * their GameObject.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = GetComponent<T>();
    }
}
