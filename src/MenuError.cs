/*
 * Shows an error message prefixed with "ERROR : " and closes it by itself after timerMax seconds.
 * OpenError sets the text and invokes OpenEvents. While the message is open, Update adds each
 * frame's deltaTime and, once the total reaches timerMax, resets the timer and invokes
 * CloseEvents.
 */
using UnityEngine;
using TMPro;

public class MenuError : MonoBehaviour
{
    #region Variables

    [Header("Open")] [SerializeField] UnityEngine.Events.UnityEvent OpenEvents;

    [Header("Close")] [SerializeField] UnityEngine.Events.UnityEvent CloseEvents;

    /// <summary>
    /// Seconds the message stays open; with the default of 2, it closes on the first frame where
    /// the summed deltaTime reaches 2.
    /// </summary>
    [Header("Timer")] [SerializeField] float timerMax = 2;
    private float timer;

    [Header("Message")] [SerializeField] TMP_Text message;
    private bool isOpen;
    #endregion

    #region Base Methods
    void Update()
    {
        if (isOpen)
        {
            timer += Time.deltaTime;
            if (timer >= timerMax)
            {
                timer = 0;
                CloseError();
            }
        }
    }
    #endregion

    #region Methods

    public void OpenError(string _message)
    {
        message.text = "ERROR : " + _message;
        OpenEvents.Invoke();
        isOpen = true;
    }

    private void CloseError()
    {
        CloseEvents.Invoke();
        isOpen = false;
    }

    #endregion
}
