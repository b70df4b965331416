/*
 * Switches a ship between an inside view and an outside view for the locally controlled player.
 * Entering hides every hull renderer and swaps the outside directional light for the inside one.
 * Leaving restores both and also re-enables otherShip's hull. Both switches act only for objects
 * whose root NetworkIdentity has authority here and whose layer is in enterObjectMask or whose tag
 * is GroundPlayer. isInside keeps a repeated call from redoing the swap.
 */
using Mirror;
using UnityEngine;

public class ModelsActivator : MonoBehaviour
{
    [SerializeField] private ModelsActivator otherShip = null;
    [SerializeField] private MeshRenderer[] hull = null;
    [SerializeField] private Light directionalInside = null;
    [SerializeField] private Light directionalOutside = null;

    [SerializeField] private LayerMask enterObjectMask;

    [SerializeField] private bool isInside = false;

    public void EnableInside(GameObject go)
    {
        if (go.transform.root.TryGetComponent(out NetworkIdentity identity) && identity.hasAuthority)
        {
            // The mask test is true when the layer's bit is already set. With layer 3, 1 << 3 is
            // 8, and OR-ing 8 into a mask that already holds it leaves the mask unchanged.
            if (enterObjectMask == (enterObjectMask | (1 << go.layer)) || go.CompareTag("GroundPlayer"))
            {
                if (!isInside)
                {
                    foreach (var h in hull)
                        h.enabled = false;

                    directionalInside.enabled = true;
                    directionalOutside.enabled = false;

                    isInside = true;
                }
            }
        }
    }

    public void EnableOutside(GameObject go)
    {
        if (go.transform.root.TryGetComponent(out NetworkIdentity identity) && identity.hasAuthority)
        {
            if (enterObjectMask == (enterObjectMask | (1 << go.layer)) || go.CompareTag("GroundPlayer"))
            {
                if (isInside)
                {
                    EnableHull();
                    // otherShip must be assigned, because leaving restores its hull as well.
                    otherShip.EnableHull();

                    directionalInside.enabled = false;
                    directionalOutside.enabled = true;

                    isInside = false;
                }
            }
        }
    }

    public void EnableHull()
    {
        foreach (var h in hull)
            h.enabled = true;
    }

    public void EnableEndgame()
    {
        // The lights and isInside change inside the loop, so with an empty hull array nothing
        // happens.
        foreach(var h in hull)
        {
            h.enabled = true;
            directionalInside.enabled = false;
            directionalOutside.enabled = true;

            isInside = false;
        }
    }
}
