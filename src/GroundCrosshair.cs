/*
 * Keeps the hip-fire crosshair sized to the player's movement and recoloured every frame. It also
 * hides the crosshair while aiming down sights, through the weapon controller's ADS event, which
 * is subscribed in Start and removed in OnDestroy. Each movement state has a configured factor
 * that is multiplied by 15 to give the target size, and the current size eases toward that target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GroundCrosshair : MonoBehaviour
{
    [SerializeField] 
    private List<Image> lstCrosshairImg = new List<Image>();

    [SerializeField]
    private WeaponController player;

    [SerializeField]
    private GameObject       refCrosshair;

    [SerializeField]
    private GroundPlayerSystem       playerSystem;

    [SerializeField]
    private GroundPlayerMovement     playerMoove;

    [SerializeField]
    private Color            colorCross;

    [Header("SizeCrossHairGap")]
    [SerializeField]
    private float            walkSpeed;
    [SerializeField] 
    private float            idle;
    [SerializeField]                     
    private float            sprintSpeed;
    [SerializeField]       
    private float            jumpAndSprintSpeed;
    [SerializeField]     
    private float            jumpSpeed;

    [Header("lerpSpeed")]
    [SerializeField]
    private float            speed;

    [SerializeField]
    private RectTransform    crosshair;              //size Of cross hair

    public float            currentSize = 5;

    public void ChangeColorCrosshair(Color _color)
    {
        // Only stores the colour; SetCrosshairColor pushes it to every image on the next Update.
        colorCross = _color;
    }

    private void SetCrosshairColor()
    {
        foreach (Image img in lstCrosshairImg)
        {
            img.color =  colorCross;
        }
    }

    private void SetCrosshair(bool _isAiming)
    {
        // Shown only when not aiming: passing true (aiming) deactivates the crosshair root.
        refCrosshair.SetActive(!_isAiming);
    }

    private void RegisterEvents()
    {
        player.OnADSChanged += SetCrosshair;
    }

    private void UnregisterEvents()
    {
        player.OnADSChanged -= SetCrosshair;
    }

    void Start()
    {
        RegisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }

    void UpdateDynamicCrosshair()
    {
        //if sprinting || jump || sprintAndJump || walk then set crty size idle to speed
        if (playerMoove.isSprinting && playerMoove.isJumping)
        {
            // The first matching state wins: sprint plus jump, then sprint, walk, jump, otherwise
            // idle. The ease is frame-rate scaled. With currentSize 5, a target factor of 2 (size
            // 30), speed 10 and deltaTime 0.016, t is 0.16 and the size becomes 5 + 25 × 0.16 = 9.
            currentSize = Mathf.Lerp(currentSize, jumpAndSprintSpeed * 15, Time.deltaTime * speed);
        }
        else if (playerMoove.isSprinting)
        {
            currentSize = Mathf.Lerp(currentSize, sprintSpeed * 15, Time.deltaTime * speed);
        }
        else if (playerMoove.isWalking)
        {
            currentSize = Mathf.Lerp(currentSize, walkSpeed * 15, Time.deltaTime * speed);
        }
        else if (playerMoove.isJumping)
        {
            currentSize = Mathf.Lerp(currentSize, jumpSpeed * 15, Time.deltaTime * speed);
        }
        else
        {
            currentSize = Mathf.Lerp(currentSize, idle * 15, Time.deltaTime * speed);
        }
        // Width and height are set equal, so the crosshair stays square.
        crosshair.sizeDelta = new Vector2(currentSize, currentSize);
    }

    void Update()
    {
        UpdateDynamicCrosshair();
        SetCrosshairColor();
    }
}
