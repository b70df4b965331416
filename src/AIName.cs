/*
 * Joins a random prefix to a random suffix, one of 7 × 7 pairings.
 */
using UnityEngine;



public class AIName : MonoBehaviour
{
    private string[] prefixe = new string[] { "Joh", "Arm", "Jack", "Ter", "Hom", "Zack", "Ka" };
    private string[] suffixe = new string[] { "ny", "ard", "and", "ky", "ry", "ron", "che" };
    
    public string GetName()
    {
        return prefixe[Random.Range(0, prefixe.Length)] + suffixe[Random.Range(0, suffixe.Length)];
    }
}
