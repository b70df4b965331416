/*
 * Gives each child of the Targets transform the OppositeTeamColor material, applied to the first
 * child of its Visual object.
 */
using UnityEngine;

public class MotherShip : MonoBehaviour
{
    [SerializeField] Material OppositeTeamColor = null;

    public Transform targets;

    private void Start()
    {
        targets = transform.Find("Targets");

        foreach (Transform t in targets)
            t.Find("Visual").GetChild(0).GetComponent<MeshRenderer>().material = OppositeTeamColor;
    }
}
