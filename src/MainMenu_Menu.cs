/*
 * Invokes firstStartEvents the first time FirstStart is called; the static flag stops later calls,
 * from this or any other instance, from invoking them again.
 */
using UnityEngine;

public class MainMenu_Menu : MonoBehaviour
{
    #region Variables
    [SerializeField] UnityEngine.Events.UnityEvent firstStartEvents;
    private static bool isStarted = false;
    #endregion

    #region Methods
    public void FirstStart()
    {
        if (!isStarted)
        {
            firstStartEvents.Invoke();
            isStarted = true;
        }
    }
    #endregion
}
