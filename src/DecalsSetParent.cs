using UnityEngine;

/// <summary>
/// Unparent effect on hit
/// </summary>

public class DecalsSetParent : MonoBehaviour
{
    public GameObject particle;

    void Start()
    {
        // Detaching keeps the particle alive when its parent goes. Scale is then reset, because
        // detaching leaves the world scale as the local scale.
        particle.transform.parent = null;
        particle.transform.localScale = Vector3.one;
    }
}
