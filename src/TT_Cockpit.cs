/*
 * Lets a ground player take the linked turret by interacting with its cockpit, showing an outline
 * and a UI preview while hovering.
 */
using UnityEngine;
using Mirror;

public class TT_Cockpit : MonoBehaviour, IInteractable
{
    [SerializeField] private GameObject turret;
    [SerializeField] private GameObject outline;
    [SerializeField] private float holdTime;
    /// <summary>
    /// Set once a ground player has been sent into the turret; while it is true the hover preview
    /// is not shown.
    /// </summary>
    public bool hasInteract = false;
    void IInteractable.PreviewInteract(GameObject _interacter)
    {
        
        if (!hasInteract)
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
        // Only objects tagged GroundPlayer are handled; entry needs a free, undestroyed turret and
        // an interacter carrying PlayerInteractShip.
        if(_interacter.tag == "GroundPlayer")
        {
            if(!turret.GetComponent<TT_TurretSystem>().isOccupiedByGunner && !turret.GetComponent<TT_TurretSystem>().IsDestroy && _interacter.GetComponent<PlayerInteractShip>() != null)
            {
                outline.SetActive(false);
                hasInteract = true;
                _interacter.GetComponent<PlayerInteractShip>().CmdEnterTurret(turret.gameObject);
            }

            // When the turret is held by an object tagged Entity, the current pilot on the
            // turret's SP_ShipSystem is told to exit and the interacter is sent to enter that ship
            // instead.
            if (turret.GetComponent<TT_TurretSystem>().NetworkcurrentGunner != null && turret.GetComponent<TT_TurretSystem>().NetworkcurrentGunner.tag == "Entity" && turret.GetComponent<TT_TurretSystem>().isOccupiedByGunner && !turret.GetComponent<SP_ShipSystem>().IsDestroy)
            {
                turret.GetComponent<SP_ShipSystem>().NetworkcurrentPilot.GetComponent<AIIneractShip>().CmdExitShip();
                outline.SetActive(false);
                _interacter.GetComponent<PlayerInteractShip>().CmdEnterShip(turret.gameObject);
            }
        }
    }
    

    /// <summary>
    /// Returned to the interaction system as the hold duration for this cockpit.
    /// </summary>
    float IInteractable.GetHoldTime()
    {
        return holdTime;
    }

    GameObject IInteractable.GetOutLine()
    {
        return outline;
    }
}
