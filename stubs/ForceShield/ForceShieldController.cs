// Stand-in for ForceShieldController, a script of a third-party shield-shader asset: keeps the values the game sets
// and the hits it adds; it draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class ForceShieldController : MonoBehaviour
{
    public Color _color = Color.white;
    public float dissolveValue;
    public float visibilyValue;
    public readonly List<(Vector3 position, float duration, float radius)> hits = new List<(Vector3, float, float)>();

    public void AddHit(Vector3 position, float duration, float radius) => hits.Add((position, duration, radius));
}
