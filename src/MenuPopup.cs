/*
 * Popup counterpart of MenuPanel: MenuManager's open and close calls just fire UnityEvents set in
 * the Inspector, and it keeps no state.
 */
using UnityEngine;
using UnityEngine.Events;

public class MenuPopup : MonoBehaviour
{
    [Header("Open")]
    [SerializeField] private UnityEvent OpenEvents;

    [Header("Close")]
    [SerializeField] private UnityEvent CloseEvents;

    public void OpenPopup()
    {
        OpenEvents.Invoke();
    }

    public void ClosePopup()
    {
        CloseEvents.Invoke();
    }
}
