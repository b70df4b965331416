/*
 * When a collider whose root has tagToCheck enters this trigger, every object in the root's
 * SP_ShipShadowObject.ListOfShadowCaster moves to the layer named insideMask. On exit they move to
 * the outsideMask layer, looked up by name on each event.
 */
using UnityEngine;

public class ShadowCasterDebugger : MonoBehaviour
{
    [SerializeField] string insideMask = null;
    [SerializeField] string outsideMask = null;

    [SerializeField] string tagToCheck = null;

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.root.CompareTag(tagToCheck))
        {
            foreach (var shadowCaster in other.transform.root.GetComponent<SP_ShipShadowObject>().ListOfShadowCaster)
                shadowCaster.layer = LayerMask.NameToLayer(insideMask);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.transform.root.CompareTag(tagToCheck))
        {
            foreach (var shadowCaster in other.transform.root.GetComponent<SP_ShipShadowObject>().ListOfShadowCaster)
                shadowCaster.layer = LayerMask.NameToLayer(outsideMask);
        }
    }
}
