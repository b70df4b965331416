/*
 * Holds a list of visual objects set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class CS_SetVisual : MonoBehaviour
{
    public List<GameObject> visuals;
}
