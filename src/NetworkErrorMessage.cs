/*
 * Shows an error text prefixed with "ERROR : " for defaultDuration seconds, then deactivates
 * itself.
 */
using UnityEngine;
using TMPro;

public class NetworkErrorMessage : MonoBehaviour
{
    [SerializeField] private TMP_Text errorText;
    [SerializeField] private float defaultDuration = 5f;
    private float duration;
    
    void Start()
    {
        
    }

    void Update()
    {
        // Update runs only while the object is active. Because duration starts at 0, an object
        // that starts active hides itself on its first frame.
        duration -= Time.deltaTime;
        if(duration <= 0f)
        {
            gameObject.SetActive(false);
        }
    }

    public void EnableMessage(string errorMessage)
    {
        gameObject.SetActive(true);
        errorText.text = "ERROR : " + errorMessage;
        duration = defaultDuration;
    }

    public void DisableMessage()
    {
        gameObject.SetActive(false);
    }
}
