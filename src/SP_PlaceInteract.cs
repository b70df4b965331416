/*
 * Lets a ground player board a ship through the IInteractable interface. Previewing shows the
 * outline and the player's interact prompt. Interacting asks the player's PlayerInteractShip to
 * enter a place on the ship over the network. Once boarding has been requested, hasInteract
 * suppresses further previews.
 */
using Mirror;
using UnityEngine;

public class SP_PlaceInteract : MonoBehaviour, IInteractable
{
    [SerializeField] GameObject ship;
    [SerializeField] SP_ShipSystem system;
    [SerializeField] SP_PlaceManager placeManager;

    [SerializeField] GameObject outline;
    [SerializeField] float holdTime;
    /// <summary>
    /// Set when boarding is requested; while true, PreviewInteract shows neither the prompt nor the
    /// outline.
    /// </summary>
    public bool hasInteract = false;

    void IInteractable.PreviewInteract(GameObject _interacter)
    {
        if(!hasInteract)
        {
            _interacter.GetComponent<GroundPlayerSystem>().localUI.GetComponentInChildren<GroundInteractUi>().ActivePreview();
            outline.SetActive(true);
        }
    }

    void IInteractable.DisablePreviewInteract(GameObject _interacter)
    {
        _interacter.GetComponent<GroundPlayerSystem>().localUI.GetComponentInChildren<GroundInteractUi>().DisablePreview();
        outline.SetActive(false);
    }

    string IInteractable.GetInteractInformationText()
    {
        return string.Empty;
    }

    void IInteractable.Interact(GameObject _interacter)
    {
        if (_interacter.tag == "GroundPlayer")
        {
            // Boarding needs three things: the ship is not destroyed, the place count is below the
            // number of places, and the interacter has a PlayerInteractShip. If any is missing,
            // the call does nothing.
            if (!system.IsDestroy && placeManager.count < placeManager.places.Count && _interacter.GetComponent<PlayerInteractShip>() != null)
            {
                outline.SetActive(false);
                hasInteract = true;
                _interacter.GetComponent<PlayerInteractShip>().CmdEnterPlace(ship.gameObject);
            }
        }
    }

    float IInteractable.GetHoldTime()
    {
        return holdTime;
    }

    GameObject IInteractable.GetOutLine()
    {
        return this.outline;
    }
}
