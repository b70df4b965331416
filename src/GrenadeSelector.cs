/*
 * Radial throwable picker: the mouse position relative to the screen centre chooses one of three
 * sectors, and the throw component's slot list supplies the icons, counts and fallback selection.
 * OnEnable fills the sector icons from each slot's type. Every frame, Update stores the mouse
 * angle and turns it into visualSelectedSlot, or copies the player's selected slot while the
 * cursor is within maxDistFromCenter of the centre. It then highlights that sector, dims the
 * others and shows the matching large icon at the bottom. Per-slot counts are refreshed only when
 * UpdateUiTxtNbThrowableLst is called from outside.
 */
using Mirror;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class GrenadeSelector : MonoBehaviour
{
    [Header("Value")]
    private float angle;
    /// <summary>
    /// Index of the highlighted sector; it can be 2 even when fewer slots exist, which the visual
    /// methods guard against.
    /// </summary>
    public int visualSelectedSlot;

    [SerializeField]
    private float maxDistFromCenter;

    [Header("RefPlayer")]
    [SerializeField]
    private GroundPlayerThrow player;

    [Header(" Lst slot Visual Icon")]
    [SerializeField]
    private List<Image> imgSelector       = new List<Image>();
    [SerializeField]
    private List<Image> imgIconSelector   = new List<Image>();
    
    [Header(" Ref Visual Icon Bottom")]
    [SerializeField]
    private Sprite iconGreFragBot;
    [SerializeField]
    private Sprite iconGreFumiBot;
    [SerializeField]
    private Sprite iconGreFlashBot;
    [SerializeField]
    private Sprite iconShieldBot;

    [Header(" Ref Visual Icon Selector")]
    [SerializeField]
    private Sprite iconGreFrag;
    [SerializeField]
    private Sprite iconGreFumi;
    [SerializeField]
    private Sprite iconGreFlash;
    [SerializeField]
    private Sprite iconShield;
    [SerializeField]
    private Image curIconBot;

    [Header(" Lst slot TxtSlot")]
    [SerializeField]
    private List<TextMeshProUGUI> txtCurNbThroawbleSlot = new List<TextMeshProUGUI>();
    /// <summary>
    /// Read from the screen size at each use, so a resolution change after load moves the centre.
    /// </summary>
    Vector2 midScreen => new Vector2(Screen.width / 2f, Screen.height / 2f);
    Vector2 topScreen => new Vector2(Screen.width / 2f, Screen.height);

    [Header("ColorRef")]
    [SerializeField]
    private Color deselectedColor;
    [SerializeField]
    private Color iconEnableColor;


    void OnEnable()
    {
        //slot loop and set icon
        for (int i = 0; i < player.tLstSlotThrowable.Count; i++)
        {
            // imgIconSelector is indexed by slot, so that list must be at least as long as the
            // slot list.
            switch (player.tLstSlotThrowable[i].slotlocation)
            {
                case SlotThrowableLocation.FRAG:
                    imgIconSelector[i].sprite = iconGreFrag;
                    break;
                case SlotThrowableLocation.FUMI:
                    imgIconSelector[i].sprite = iconGreFumi;
                    break;
                case SlotThrowableLocation.FLASH:
                    imgIconSelector[i].sprite = iconGreFlash;
                    break;
                case SlotThrowableLocation.SHIELD:
                    imgIconSelector[i].sprite = iconShield;
                    break;
            }
            imgIconSelector[i].SetNativeSize();
            imgIconSelector[i].color = iconEnableColor;
        }

    }

    private float GetCurAngle()
    {
        Vector2 posMouse = new Vector2(Input.mousePosition.x, Input.mousePosition.y) - midScreen;
        // Signed angle from straight up, in the range -180 to 180, positive when the cursor is
        // left of the vertical line (counter-clockwise). For example, a cursor straight right of
        // centre gives -90.
        return Vector2.SignedAngle(Vector2.up, posMouse);
    }

    private bool IsOnSelectedAngle(float min, float max)
    {
        if (angle >= min && angle <= max)
        {
            return true;
        }
        return false;
    }

    private void SetSelectedThrowable()
    {
        // Order matters: 0 to 120 is tested first, so the second test in effect covers only -120
        // to 0. A cursor at -90 (right) selects slot 1, at 60 (upper left) slot 0, and at 150 or
        // -150 (below) slot 2; exactly 0 goes to slot 0.
        if (IsOnSelectedAngle(0, 120))
        {
            visualSelectedSlot = 0;
        }
        else if (IsOnSelectedAngle(-120, 120))
        {
            visualSelectedSlot = 1;
        }
        else
        {
            visualSelectedSlot = 2;
        }
    }

    bool IsInCenter()
    {
        Vector2 posMouse = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        if (Vector2.Distance(midScreen, posMouse) < maxDistFromCenter)
        {
            return true;
        }
        return false;
    }

    public void UpdateUiTxtNbThrowableLst()
    {
        for (int i = 0; i < player.tLstSlotThrowable.Count; i++)
        {
            // Shown as "X" followed by the count, e.g. "X3".
            txtCurNbThroawbleSlot[i].text = "X" + player.tLstSlotThrowable[i].nbCurThrowable.ToString();
        }
    }

    public void UpdateUi()
    {
        if (IsInCenter() == false)
        {
            SetSelectedThrowable();
        }
        else
        {
            // Near the centre the mouse chooses no sector, so the highlight follows the slot the
            // player actually has selected.
            visualSelectedSlot = player.GetSelectedSlot();
        }
    }
    private void UpdateSelectedSlotVisual(int _slot)
    {
        // With fewer slots than sectors, an out-of-range selection leaves every sector dimmed and
        // none highlighted.
        if (_slot >= player.tLstSlotThrowable.Count)
        {
            return;
        }

        imgSelector[_slot].color = Color.white;
    }

    private void DeselecteOtherSlots()
    {
        for (int i = 0; i < player.tLstSlotThrowable.Count; i++)
        {
            if (i != visualSelectedSlot)
            {
                imgSelector[i].color = deselectedColor;
                imgSelector[i].color = deselectedColor;
            }
        }
    }
    private void UpdateSelectedSlotsVisual()
    {
        UpdateSelectedSlotVisual(visualSelectedSlot);
        DeselecteOtherSlots();
    }

    private void UpdateIconSlot()
    {
        // Same range guard: the bottom icon keeps its previous sprite when the chosen sector has
        // no slot.
        if (visualSelectedSlot >= player.tLstSlotThrowable.Count)
        {
            return;
        }

        switch (player.tLstSlotThrowable[visualSelectedSlot].slotlocation)
        {
            case SlotThrowableLocation.FRAG:
                curIconBot.sprite = iconGreFragBot;
                break;
            case SlotThrowableLocation.FUMI:
                curIconBot.sprite = iconGreFumiBot;
                break;
            case SlotThrowableLocation.FLASH:
                curIconBot.sprite = iconGreFlashBot;
                break;
            case SlotThrowableLocation.SHIELD:
                curIconBot.sprite = iconShieldBot;
                break;
        }
    }

    void Update()
    {
        // The angle is refreshed before UpdateUi because SetSelectedThrowable reads this field
        // rather than a parameter.
        angle = GetCurAngle();
        UpdateUi();
        UpdateSelectedSlotsVisual();
        UpdateIconSlot();
    }
}
