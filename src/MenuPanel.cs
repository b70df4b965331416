/*
 * Menu screen whose open, close and escape behaviour comes from UnityEvents wired in the
 * Inspector; MenuManager calls these and reads autoBackToPreviousMenu on Escape.
 */
using UnityEngine;
using UnityEngine.Events;

public class MenuPanel : MonoBehaviour
{
    [Header("Open")]
    [SerializeField] private UnityEvent OpenEvents;

    [Header("Close")]
    [SerializeField] private UnityEvent CloseEvents;
    /// <summary>
    /// Reflects the last OpenMenu or CloseMenu call.
    /// </summary>
    public bool isClosed = false;

    [Header("Escape")]
    public bool autoBackToPreviousMenu = true;
    [SerializeField] private UnityEvent escapeEvents;

    public void OpenMenu()
    {
        isClosed = false;
        OpenEvents.Invoke();
    }

    public void CloseMenu()
    {
        isClosed = true;
        CloseEvents.Invoke();
    }

    public void EscapeEvents()
    {
        escapeEvents.Invoke();
    }
}
