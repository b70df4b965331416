/*
 * Interaction contract where interact, preview and disable preview take an optional interacter,
 * while getters return text, hold time and an outline object.
 */
using UnityEngine;

public interface IInteractable
{
    void Interact(GameObject _interacter = null);

    void PreviewInteract(GameObject _interacter = null);

    void DisablePreviewInteract(GameObject _interacter = null);

    string GetInteractInformationText();

    float GetHoldTime();

    GameObject GetOutLine();

}
