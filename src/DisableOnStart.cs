/*
 * Deactivates its GameObject at Start, so Awake and OnEnable of its components still run first.
 */
using UnityEngine;

public class DisableOnStart : MonoBehaviour
{
    #region Core Logic
    private void Start() {
        gameObject.SetActive(false);
    }
    #endregion
}
