/*
 * Passes an animation event's string argument to the gun's sound player for one-time playback.
 */
using UnityEngine;

public class TestAnimEvent : MonoBehaviour
{
    [SerializeField]
    private LocalGun gun;
    
    public void PlayReloadSound(string _s)
    {
        gun.sounds.PlaySoundOneTime(_s);
    }
}
