/*
 * On server start, picks a random gun from the shared list, redrawing while its name is PX9, and
 * equips it.
 */
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class AIWeapon : NetworkBehaviour
{
    public override void OnStartServer()
    {
        GunData gunData;
        do
        {
            gunData = GunHandler.instance.gunList[Random.Range(0, GunHandler.instance.gunList.Count)];
        } while (gunData.gun.gunName == "PX9");
        this.GetComponent<WeaponController>().ChangeEquippedGun(GunHandler.instance.GetGun(gunData.gun));
    }
}
