using UnityEngine;

/// <summary>
/// class which gère les hitboxs des soldats
/// </summary>
public class GroundPlayerHitbox : MonoBehaviour
{
    public GroundPlayerHitboxType type = GroundPlayerHitboxType.TOP;

    /// <summary>
    /// function to get damage factor
    /// </summary>
    public static float GetDamageFactor(GroundPlayerHitboxType _type)
    {
        // HEAD doubles the damage and DOWN scales it to 0.8; TOP and any unlisted type leave it
        // unchanged at 1.
        switch (_type)
        {
            case GroundPlayerHitboxType.HEAD:
                return 2f;
            
            case GroundPlayerHitboxType.TOP:
                return 1f;
            
            case GroundPlayerHitboxType.DOWN:
                return 0.8f;
            
            default:
                return 1f;
        }
    }
}
