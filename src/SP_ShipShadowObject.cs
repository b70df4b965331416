/*
 * Holds a designer-assigned array of shadow-caster objects behind a getter-only property.
 */
using UnityEngine;

public class SP_ShipShadowObject : MonoBehaviour
{
    [SerializeField]
    private GameObject[] listOfShadowCaster;

    public GameObject[] ListOfShadowCaster { get { return listOfShadowCaster; } }
}
