/*
 * A healing station: while it is ready, looking at it shows the interact prompt and outline.
 * Interacting sends a heal request of healPower through the player's GroundPlayerSystem and then
 * locks the station for cooldown seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealingTerminal : MonoBehaviour, IInteractable
{
    public bool onCd;
    // onCd is set only on the interacting client; the server keeps its own cooldown end
    [HideInInspector] public float serverCdEnd;
    public const float cooldown = 20f;

    [SerializeField] private GameObject visu;
    [SerializeField] public float healPower;
    [SerializeField] private GameObject prefabH;

    private float holdTime = 0.5f;
    public bool hasInteract;

    /// <summary>
    /// Keeps onCd true for the whole cooldown; an interaction at time 100 frees the terminal at
    /// 120.
    /// </summary>
    IEnumerator StartCooldownHeal()
    {
        onCd = true;

        yield return new WaitForSeconds(cooldown);
        onCd = false;
    }

    public void PreviewInteract(GameObject _interacter = null)
    {
        // Both flags must be clear, so a terminal on cooldown shows neither the prompt nor the
        // outline.
        if (!hasInteract && !onCd)
        {
            _interacter.GetComponent<GroundPlayerSystem>().localUI.GetComponentInChildren<GroundInteractUi>().ActivePreview();
            visu.SetActive(true);
        }
    }
    public GameObject GetOutLine()
    {
        return visu;
    }
    public float GetHoldTime()
    {
        return holdTime;
    }
    public void DisablePreviewInteract(GameObject _interacter = null)
    {
        _interacter.GetComponent<GroundPlayerSystem>().localUI.GetComponentInChildren<GroundInteractUi>().DisablePreview();
        visu.SetActive(false);
    }
    public void Interact(GameObject _interacter = null)
    {
        // onCd is checked here as well as in the preview, so a call made during the cooldown does
        // nothing.
        if (!onCd)
        {
            _interacter.GetComponent<GroundPlayerSystem>().CmdHeal(healPower);
            StartCoroutine(StartCooldownHeal());
            // The prompt is hidden at once because PreviewInteract will not show it again until
            // onCd clears.
            DisablePreviewInteract(_interacter);
        }
    }
    public string GetInteractInformationText()
    {
        return string.Empty;
    }
}
