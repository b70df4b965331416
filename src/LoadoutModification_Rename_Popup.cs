/*
 * Invokes the enterEvents set in the Inspector on any frame in which Return is pressed while this
 * component is enabled.
 */
using UnityEngine;

public class LoadoutModification_Rename_Popup : MonoBehaviour
{
    #region Variables
    [SerializeField] UnityEngine.Events.UnityEvent enterEvents;
    #endregion

    #region Base Methods
    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Return))
        {
            enterEvents.Invoke();
        }
    }
    #endregion
}
