/*
 * Handles the primary weapon's sight on the loadout editing screen, taking the loadout index from
 * LoadoutModification_Menu.selectedLoadout. InitSightButtonPos places the sight button over the
 * sight point of the 3D weapon once the camera has stopped blending. UpdatePreview shows the
 * current sight's logo and name. ChangeSight stores a new sight and then refreshes both the card
 * and the 3D preview. The remaining handlers enable the attachment camera and show or hide the
 * sight selection panel, returning early while the MenuPanel reports isClosed.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class LoadoutPrimaryWeaponAttachment_Menu : MonoBehaviour
{
    #region Variables
    [Header("Sight")] [SerializeField] GameObject sightPanelParent; 
                      [SerializeField] GameObject sightPanel;
                      [SerializeField] Image sightLogo;
                      [SerializeField] TMP_Text sightName;

    [Header("Select Sight")] [SerializeField] GameObject selectSightPanel;

    [Header("Loadout Environement")] [SerializeField] Loadout_Environement loadoutEnvironement;

    [Header("Loadout Environement VCAM")] [SerializeField] GameObject vcam_PrimaryWeaponAttachment;

    [Header("Loadout Modification")] [SerializeField] LoadoutModification_Menu loadoutModification;

    [Header("Logo")] [SerializeField] Sprite noneSightLogo;


    private MenuPanel menuPanel;
    #endregion

    #region Base Methods
    void Start()
    {
        menuPanel = GetComponent<MenuPanel>();
    }

    #endregion

    #region Sight Button

    /// <summary>
    /// Hides the button, waits 0.2 s, then waits until the main camera's CinemachineBrain is no
    /// longer blending, so the weapon is projected from the settled camera pose. The sight point's
    /// world position is converted to screen coordinates and then into the parent's local space;
    /// the null camera argument is what RectTransformUtility expects for a Screen Space Overlay
    /// canvas.
    /// </summary>
    IEnumerator InitSightButtonPosCoroutine()
    {
        sightPanel.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        yield return new WaitUntil(() => !Camera.main.GetComponent<CinemachineBrain>().IsBlending);

        RectTransform _canvasRt = sightPanelParent.GetComponent<RectTransform>();
        RectTransform _sightPanelRt = sightPanel.GetComponent<RectTransform>();


        Menu_Weapon primaryWeaponGO = loadoutEnvironement.primaryWeaponGO.GetComponent<Menu_Weapon>();
        Vector2 _sightPointPos = Camera.main.WorldToScreenPoint(primaryWeaponGO.sightPoint.position);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRt, _sightPointPos, null, out Vector2 pos);
        // Raises the button above the sight point; for example, a point at local (-40, 10) places
        // the button at (-40, 210).
        pos.y += 200;
        _sightPanelRt.anchoredPosition =pos;

        // Waits one more frame before the button is shown again at its new position.
        yield return null;
        sightPanel.SetActive(true);
    }

    public void InitSightButtonPos()
    {
        StartCoroutine(InitSightButtonPosCoroutine());
    }

    /// <summary>
    /// A null sight shows the noneSightLogo sprite and the label "None", the same string that
    /// ChangeSight treats as removing the sight.
    /// </summary>
    public void UpdatePreview()
    {
        GunSight currentSight = LoadoutHandler.instance.loadoutList[loadoutModification.selectedLoadout].primaryWeapon.sight;

        if(currentSight == null)
        {
            sightLogo.sprite = noneSightLogo;
            sightName.text = "None";
            return;
        }

        sightLogo.sprite = GunHandler.instance.GetSightLogo(currentSight);
        sightName.text = currentSight.accesoryName;
    }
    #endregion

    #region Enviroement

    public void ActiveCamPrimaryWeaponAttachment()
    {
        if (menuPanel.isClosed)
            return;

        // Enables this camera without turning any other off;
        // LoadoutModification_Menu.DisableAllCam switches it off again.
        vcam_PrimaryWeaponAttachment.SetActive(true);
    }

    #endregion

    #region SelectSight
    public void ToggleSelectSightPanel()
    {
        if (menuPanel.isClosed)
            return;

        selectSightPanel.SetActive(!selectSightPanel.activeSelf);
    }
    public void SetSelectSightPanelActive(bool _active)
    {
        if (menuPanel.isClosed)
            return;

        selectSightPanel.SetActive(_active);
    }

    /// <summary>
    /// The exact string "None" clears the sight by passing null; any other name is looked up with
    /// GunHandler.GetSight. Unlike the other handlers here, this one does not check
    /// menuPanel.isClosed.
    /// </summary>
    public void ChangeSight(string _sightName)
    {
        if(_sightName == "None")
        {
            LoadoutHandler.instance.loadoutList[loadoutModification.selectedLoadout].ChangePrimaryWeaponSight(null);
        }
        else
        {
            LoadoutHandler.instance.loadoutList[loadoutModification.selectedLoadout].ChangePrimaryWeaponSight(GunHandler.instance.GetSight(_sightName));
        }
        UpdatePreview();
        loadoutEnvironement.UpdateLoadoutPreview();
    }
    #endregion
}
