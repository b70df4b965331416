/*
 * Drives an enemy health bar from whatever the first-person camera points at, re-checked every
 * frame in Update. Two rays are cast along the camera's forward axis, one against ground-player
 * layers and one against ship layers. Each ray is limited to the equipped gun's shoot distance, or
 * unlimited when no gun is held. When neither ray finds a target, the icon is hidden and the bar
 * emptied. Otherwise the matching icon and current and maximum health are shown, and a ship result
 * is written after a ground result, so the ship wins when both hit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnemyUi : MonoBehaviour
{
    Action<float> actionEvent;
    [SerializeField]
    private Slider         enemyBar;

    [Header("On Ground Ref")]
    [SerializeField]
    private Camera         fpsCamera;
    [SerializeField]
    private GroundPlayerShoot groundPlayerShoot;
    [SerializeField]
    private WeaponController weaponController;
    [SerializeField]
    private LayerMask      maskGroundPlayer;

    [Header("Ship Ref")]
    [SerializeField]
    private LayerMask      maskShip;
    [SerializeField]
    private ShipControlSettings shipSettings;

    [Header("Icon")]
    [SerializeField]
    private Sprite OnGroundIcon;
    [SerializeField]
    private Sprite ShipIcon;
    [SerializeField]
    private Image curIcon;

    void UpdateTargetedLife()
    {
        GroundPlayerSystem ground = GetLifeTargetedEnemyRayCast();
        SP_ShipSystem      ship   = GetLifeTargetedShip();

        // With no target, the clear colour hides the icon and the bar reads 0 out of 10 rather
        // than keeping the previous target's values.
        if (ground == null && ship == null)
        {
            curIcon.color   = Color.clear;
            enemyBar.value  = 0;
            enemyBar.maxValue = 10;
            return;
        }
        if (ground != null)
            UpdatePlayerTargeted(ref ground);
        if (ship != null)
            UpdateShipTargeted(ref ship);
    }

    void UpdatePlayerTargeted(ref GroundPlayerSystem p)
    {
        curIcon.color   = Color.white;
        curIcon.sprite = OnGroundIcon;
        enemyBar.maxValue = p.MaxHp;
        enemyBar.value    = p.CurHp;
    }

    void UpdateShipTargeted(ref SP_ShipSystem s)
    {
        curIcon.color   = Color.white;
        curIcon.sprite = ShipIcon;
        // A ship's maximum comes from the shared settings asset rather than from the ship itself,
        // so every ship is shown on the same scale.
        enemyBar.maxValue = shipSettings.durabilityMax;
        enemyBar.value    = s.curDurability;
    }

    GroundPlayerSystem GetLifeTargetedEnemyRayCast()
    {
        Ray ray = new Ray(fpsCamera.transform.position, fpsCamera.transform.forward);
        RaycastHit hit;
        // Stays infinite when no gun is equipped, so targets are then detected at any distance.
        float shootDist = Mathf.Infinity;

        if (weaponController.equippedGun != null)
        {
            shootDist = weaponController.equippedGun.shootDistance;
        }

        if (Physics.Raycast(ray, out hit, shootDist, maskGroundPlayer))
        {
            // Only colliders that carry a hitbox component count, and anything else on the
            // ground-player mask returns null. The owning system is then looked up from the hitbox
            // upward.
            GroundPlayerHitbox hitbox = hit.collider.GetComponent<GroundPlayerHitbox>();
            if (hitbox == null)
            {
                return null;
            }            
            return hitbox.GetComponentInParent<GroundPlayerSystem>();
        }
        return null;
    }
    
    SP_ShipSystem GetLifeTargetedShip()
    {
        Ray ray = new Ray(fpsCamera.transform.position, fpsCamera.transform.forward);
        RaycastHit hit;
        float shootDist = Mathf.Infinity;

        if (weaponController.equippedGun != null)
        {
            shootDist = weaponController.equippedGun.shootDistance;
        }

        if (Physics.Raycast(ray, out hit, shootDist, maskShip))
        {
            if (hit.collider == null)
            {
                return null;
            }            
            return hit.collider.GetComponentInParent<SP_ShipSystem>();
        }
        return null;
    }

    void Update()
    {
        UpdateTargetedLife();   
    }
}
