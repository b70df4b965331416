/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using Mirror;

public class PlayerShipAssignment : MonoBehaviour
{
}
