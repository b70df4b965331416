using Mirror;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Classe qui sert à gérer l'interaction du joueur sur le monde.
/// </summary>
public class GroundPlayerInteract : NetworkBehaviour
{
    #region Serialize Variable
    //caméra du joueur
    [SerializeField] private Camera fpsCamera;

    //distance d'interaction
    [SerializeField] public float interactRange = 1.5f;

    //tout les layers avec lequel on peut interagir
    [SerializeField] private LayerMask interactMask;

    //variable followed
    [SerializeField] private bool isInteracting;
    #endregion

    #region Private Variable
    //le temps de hold 
    private float holdTime;

    //interactable temporaire
    [SerializeField] private IInteractable interactableTemp;

    private GroundInteractUi interactUi;

    //le dernier contour
    [SerializeField] private GameObject lastOutline;
    #endregion

    /// <summary>
    /// Commence à faire de l'interaction.
    /// </summary>
    /// <param name="_callback"></param>
    public void DoInteract(InputAction.CallbackContext _callback)
    {
        // The hold only starts counting once the raycast below sees an interactable while this
        // flag is set, so pressing while looking away does nothing until the player aims at
        // something.
        if (_callback.started)
        {
            isInteracting = true;
        }
        else if (_callback.canceled)
        {
            // Releasing the key resets the hold so that a later press starts counting again from
            // zero.
            isInteracting = false;
            interactableTemp = null;
            holdTime = 0;
            interactUi.DisableInteractImg();
        }
    }

    public override void OnStartClient()
    {
        interactUi = GetComponent<GroundPlayerSystem>().localUI.GetComponentInChildren<GroundInteractUi>(true);
    }

    private void Update()
    {
        //vérifie les autorités
        if (!hasAuthority)
        {
            return;
        }

        //si l'interactable temporaire n'est pas nul
        //statue sur l'interactabl temporaire
        if (interactableTemp != null)
        {
            // Time held accumulates across frames; with a hold time of 2 and 60 frames per second,
            // the interaction fires after about 120 frames.
            holdTime += Time.deltaTime;
            if (holdTime >= interactableTemp.GetHoldTime())
            {
                if (lastOutline != null) lastOutline.SetActive(false);
                interactUi.DisableInteractImg();
                // The interactable and the flag are cleared after firing, so one press triggers at
                // most one interaction; the key has to be pressed again.
                interactableTemp.Interact(gameObject);
                interactableTemp = null;
                isInteracting = false;
            }
        }

        //vérifie sur l'item ciblé et il va lui donner son effet surbrillance

        //la source de la position + sa longueur par rapport à la source
        RaycastHit hit;
        Vector3 pivotCam = fpsCamera.transform.position;
        Vector3 dirPivotCam = fpsCamera.transform.forward;

        if (Physics.Raycast(pivotCam, dirPivotCam, out hit, interactRange, interactMask))
        {
            if(hit.collider != null)
            {
                IInteractable interactCible = hit.collider.GetComponent<IInteractable>();
                if (interactCible != null)
                {
                    // The preview runs every frame the object is in range, not only on the first
                    // frame.
                    interactCible.PreviewInteract(gameObject);
                    lastOutline = interactCible.GetOutLine();
                    if (isInteracting)
                    {
                        // The target is reassigned every frame while held; looking from one
                        // interactable to another starts the hold over for the new one.
                        if (interactableTemp != interactCible) holdTime = 0;
                        interactableTemp = interactCible;
                        interactUi.UpdateInteractImg(interactableTemp.GetHoldTime());
                    }
                }
            }
        }
        else
        {
            if (lastOutline != null) lastOutline.SetActive(false);
            if (interactUi != null)
            {
                interactUi.DisablePreview();
                interactUi.DisableInteractImg();
            }
            // Looking away resets the hold time but keeps interactableTemp, so the counting
            // resumes from zero while the key is still held.
            holdTime = 0;
        }
    }
}
