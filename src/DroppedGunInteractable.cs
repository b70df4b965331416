/*
 * Connects the interaction interface to a dropped gun. Previews toggle the interacting player's
 * interact UI, the hold time and outline come from serialized fields, and Interact forwards to the
 * DroppedGun on a parent object.
 */
using UnityEngine;

public class DroppedGunInteractable : MonoBehaviour, IInteractable
{
    [SerializeField] GameObject outline;
    [SerializeField] float holdTime;

    public bool hasInteract;

    public void PreviewInteract(GameObject _interacter = null)
    {
        // The preview is shown only while hasInteract is false, but disabling it has no such
        // check.
        if (!hasInteract)
            _interacter.GetComponent<GroundPlayerSystem>().localUI.GetComponentInChildren<GroundInteractUi>().ActivePreview();
    }
    public void DisablePreviewInteract(GameObject _interacter = null)
    {
        _interacter.GetComponent<GroundPlayerSystem>().localUI.GetComponentInChildren<GroundInteractUi>().DisablePreview();
    }
    public float GetHoldTime()
    {
        return holdTime;
    }

    public string GetInteractInformationText()
    {
        // Guns supply no information text.
        return null;
    }

    public GameObject GetOutLine()
    {
        return outline;
    }

    public void Interact(GameObject _interacter = null)
    {
        GetComponentInParent<DroppedGun>().Interact(_interacter);
    }
}
