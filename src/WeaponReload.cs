using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponReload : MonoBehaviour
{
    // References
    WeaponController weaponController;
    LocalGun localGun;
    Gun gun;

    // Reload coroutine
    Coroutine reloadProcess;
    
    // Start is called before the first frame update
    void Start()
    {
        weaponController = GetComponentInParent<WeaponController>();
        localGun = GetComponentInParent<LocalGun>();

        gun = localGun.gun;
    }

    /// <summary>
    /// The coroutine ends only after reloadTime has passed and layer 0 is out of DEFAULT_RELOAD. If
    /// that state is not playing by then, the second wait ends at once.
    /// </summary>
    IEnumerator ReloadCoroutine()
    {
        // Start Reload Animation
        localGun.animator.SetTrigger("Reload");

        // Wait For Reload Time
        yield return new WaitForSeconds(gun.reloadTime);

        // Wait Until Animation Has Ended
        yield return new WaitUntil(() => !localGun.animator.GetCurrentAnimatorStateInfo(0).IsName("DEFAULT_RELOAD"));
        
        // Set reloadProcess to null
        reloadProcess = null;

        // Set isReloading to false
        weaponController.isReloading = false;
    }

    /// <summary>
    /// The flag is set before the coroutine starts, so it is already true for the rest of this
    /// frame.
    /// </summary>
    public void StartReload()
    {
        // Set isReloading to true
        weaponController.isReloading = true;

        // Start Reload Process
        reloadProcess = StartCoroutine(ReloadCoroutine());
    }
}
