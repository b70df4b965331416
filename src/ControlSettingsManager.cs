/*
 * Keeps one persistent instance that holds the mouse sensitivity; any later copy, such as one
 * loaded with a new scene, destroys itself in Awake.
 */
using UnityEngine;

public class ControlSettingsManager : MonoBehaviour
{
    public static ControlSettingsManager instance = null;

    public float mouseSentivity;

    private void Awake()
    {
        //singleton
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }
}
