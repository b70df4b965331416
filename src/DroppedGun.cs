/*
 * Networked pickup for a gun lying in the world. Each client spawns the gun's dropped model under
 * it when it starts, the server destroys it after a countdown, and a player interaction swaps the
 * player's held gun for this one. OnStartClient reads gun, so gun has to be set before the object
 * reaches clients.
 */
using Mirror;
using UnityEngine;

public class DroppedGun : NetworkBehaviour
{
    [SerializeField] float timeToDestroy = 10; 

    [SyncVar]
    public Gun gun;

    bool isInteract;

    public override void OnStartClient()
    {
        Instantiate(GunHandler.instance.GetDroppedGun(gun), transform);
    }

    void Update()
    {
        if (!isServer)
            return;

        // Only the server gets here; timeToDestroy counts down from 10 seconds by default, losing
        // about 0.0167 per frame at 60 fps.
        timeToDestroy -= Time.deltaTime;
        if(timeToDestroy <= 0){
            ServerDestroyDroppedGun();
        }
    }

    public void Init(Gun _gun)
    {
        gun = _gun;
    }

    public void Interact(GameObject _interacter)
    {
        if (isInteract) return;//stop multiple register

        
        WeaponController weaponController = _interacter.GetComponent<WeaponController>();
        if (weaponController != null)
        {
            // The gun currently held is dropped at this pickup's position before the slot is
            // overwritten with this gun.
            weaponController.DropGun(transform.position);
            GroundPlayerStuff groundPlayerStuff = _interacter.GetComponent<GroundPlayerStuff>();
            if (groundPlayerStuff != null){
                // When hasPrimary is true the picked-up gun goes to the primary slot; otherwise it
                // goes to the secondary slot.
                if (groundPlayerStuff.hasPrimary){
                    groundPlayerStuff.SetPrimaryWeapon(gun);
                }else{
                    groundPlayerStuff.SetSecondaryWeapon(gun);
                }
            }
            weaponController.ChangeEquippedGun(gun);
            // Destruction is requested through a command on the player's controller, and
            // isInteract then blocks repeated pickups of this instance.
            weaponController.CmdDestroyDroppedGun(gameObject);
            isInteract = true;
        }
    }

    [Server]
    public void ServerDestroyDroppedGun()
    {
        NetworkServer.Destroy(gameObject);
    }
}
