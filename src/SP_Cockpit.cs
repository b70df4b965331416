/*
 * Makes a ship's cockpit interactable: it shows a preview outline and lets a ground player board
 * through the player's command. A player may board a free hunter of any team, or a free dropship
 * of their own team. If an entity-tagged pilot holds the ship, that pilot is made to exit and the
 * player boards in its place.
 */
using Mirror;
using UnityEngine;

public class SP_Cockpit : MonoBehaviour, IInteractable
{
    [SerializeField] private GameObject ship;
    [SerializeField] private GameObject outline;
    [SerializeField] private float holdTime;
    /// <summary>
    /// Once set by boarding, previews stay hidden; nothing in this class sets it back to false.
    /// </summary>
    public bool hasInteract;


    void IInteractable.PreviewInteract(GameObject _interacter)
    {
        if (!hasInteract)
        {
            // The interacter must have a GroundPlayerSystem whose local UI holds a
            // GroundInteractUi, or this call throws.
            _interacter.GetComponent<GroundPlayerSystem>().localUI.GetComponentInChildren<GroundInteractUi>().ActivePreview();
            outline.SetActive(true);
        }
    }

    void IInteractable.DisablePreviewInteract(GameObject _interacter)
    {
        // Unlike the preview, hiding runs whatever the hasInteract state, so a stale outline is
        // always cleared.
        _interacter.GetComponent<GroundPlayerSystem>().localUI.GetComponentInChildren<GroundInteractUi>().DisablePreview();
        outline.SetActive(false);
    }

    string IInteractable.GetInteractInformationText()
    {
        return string.Empty;
    }

    void IInteractable.Interact(GameObject _interacter)
    {
        // Only ground players get any result; other interacters are ignored.
        if (_interacter.tag == "GroundPlayer")
        {
            // Boarding needs a ship that has no pilot and is not destroyed, and an interacter that
            // can send the enter command.
            if (!ship.GetComponent<SP_ShipSystem>().isOccupiedByPilot && !ship.GetComponent<SP_ShipSystem>().IsDestroy)
            {
                if (_interacter.GetComponent<PlayerInteractShip>() != null)
                {
                    if (ship.GetComponent<SP_ShipSystem>().type == SP_ShipSystem.ShipType.HUNTER)
                    {
                        outline.SetActive(false);
                        hasInteract = true;

                        _interacter.GetComponent<PlayerInteractShip>().CmdEnterShip(ship.gameObject);
                    }
                    else if (ship.GetComponent<SP_ShipSystem>().type == SP_ShipSystem.ShipType.DROPSHIP && ship.GetComponent<SP_ShipSystem>().team == _interacter.GetComponent<GroundPlayerSystem>().groundPlayerTeam)
                    {

                        outline.SetActive(false);
                        hasInteract = true;

                        _interacter.GetComponent<PlayerInteractShip>().CmdEnterShip(ship.gameObject);
                    }
                }
            }
            // This branch needs an occupied ship, so it never runs in the same call as the
            // boarding above, which needs a free one.
            if (ship.GetComponent<SP_ShipSystem>().NetworkcurrentPilot != null && ship.GetComponent<SP_ShipSystem>().NetworkcurrentPilot.tag == "Entity" && ship.GetComponent<SP_ShipSystem>().isOccupiedByPilot && !ship.GetComponent<SP_ShipSystem>().IsDestroy)
            {
               ship.GetComponent<SP_ShipSystem>().NetworkcurrentPilot.GetComponent<AIIneractShip>().CmdExitShip(); 
               // Only the server instance removes the ship from the AI manager's register, so the
               // AI stops managing it.
               if (_interacter.GetComponent<NetworkIdentity>().isServer)
               {
                   ShipIAManager.Instance.UnRegister(ship.GetComponent<BaseShipIA>().GetRegister);
               }

                outline.SetActive(false);
                // Here hasInteract is left unchanged, unlike the free-ship boarding path.
                _interacter.GetComponent<PlayerInteractShip>().CmdEnterShip(ship.gameObject);
            }

           
        }
    }

    float IInteractable.GetHoldTime()
    {
        return holdTime;
    }

    GameObject IInteractable.GetOutLine()
    {
        return outline;
    }
}
