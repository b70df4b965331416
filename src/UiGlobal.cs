/*
 * Manages objective markers and the kill feed. Objectives are kept in a ground list and a space
 * list, each holding its own cloned icon. Every frame, Update shows the list that matches the
 * local player's state, places each icon at its target, and hides the other list. Start assigns
 * the ground player's objective camera to the canvas once that player exists. NewFragInformation
 * spawns a kill-feed entry coloured by team, and that entry fades and removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiGlobal : MonoBehaviour
{

    public List<Objectif> lstObjectifOnGround = new List<Objectif>();
    public List<Objectif> lstObjectifOnSpace = new List<Objectif>();

    [SerializeField] Canvas lassCanvas;

    [SerializeField] Color customBlueTeamColor;
    [SerializeField] Color customRedTeamColor;

    [SerializeField] GameObject objectifObj;

    [SerializeField] GameObject prefabInfoFrag;
    [SerializeField] GameObject parentInfoFrag;

    WaitForSeconds waitTime = new WaitForSeconds(2f);
    
    IEnumerator InitCamOnGroundObjectif()
    {
        yield return new WaitUntil(() => NetworkPlayer.Local != null);

        yield return new WaitUntil(() => NetworkPlayer.Local.groundPlayer != null);

        // Waits for both the local player and its ground player before reading the camera.
        lassCanvas.worldCamera = NetworkPlayer.Local.groundPlayer.ObjectifCamera;
    }

    public void InitObjCanvas()
    {
        StartCoroutine(InitCamOnGroundObjectif());
    }

    void Start()
    {
        InitObjCanvas();
    }

    /// <summary>
    /// Any team other than blue or red keeps the prefab's colour.
    /// </summary>
    void SetIconColor(ref Image _img, Team _team)
    {
        switch (_team)
        {
            case Team.BLUE:
                _img.color = customBlueTeamColor;
                break;
            case Team.RED:
                _img.color = customRedTeamColor;
                break;
            default:
                break;
        }
    }

    public void AddObjectiveLst(ref Objectif _obj, ObjectifType state, Team _team)
    {
        // The clone replaces the image held by _obj, and it starts hidden until the matching list
        // is browsed. An ObjectifType other than exterior or interior joins neither list, and its
        // clone is left inactive.
        _obj.img = Instantiate(_obj.img, objectifObj.transform);
        SetIconColor(ref _obj.img, _team);
        _obj.img.gameObject.SetActive(false);

        switch (state)
        {
            case ObjectifType.exterior:
                lstObjectifOnSpace.Add(_obj);
                break;
            case ObjectifType.interior:
                lstObjectifOnGround.Add(_obj);
                break;
        }
    }

    /// <summary>
    /// Destroys the cloned icon and drops the entry. Removal uses the list's equality match.
    /// </summary>
    public void RemoveObjectifLstOnGround(ref Objectif _obj)
    {
        Destroy(_obj.img.gameObject);
        lstObjectifOnGround.Remove(_obj);
    }

    public void RemoveObjectifLstOnSpace(ref Objectif _obj)
    {
        Destroy(_obj.img.gameObject);
        lstObjectifOnSpace.Remove(_obj);
    }

    void BrowseObjectifLst(ref List<Objectif> lst)
    {
        foreach (Objectif obj in lst)
        {
            // Without a main camera the pass stops, leaving the remaining icons untouched for this
            // frame.
            if (Camera.main == null) { return; }
                
            if (!obj.img.gameObject.activeInHierarchy) { obj.img.gameObject.SetActive(true); }

            Vector3 screenPos = Camera.main.WorldToViewportPoint(obj.go.transform.position);
            // Viewport x and y must lie strictly inside 0..1, and z must be positive so the target
            // is in front of the camera. For example, (0.5, 0.5, 10) is shown and (0.5, 0.5, -3)
            // is hidden.
            bool isOnScreen = screenPos.x > 0f && screenPos.x < 1f && screenPos.y > 0f && screenPos.y < 1f && screenPos.z > 0;

            // Toggling the Image hides the icon while its GameObject stays active, so it is not
            // reactivated every frame.
            obj.img.enabled = isOnScreen;
            obj.img.rectTransform.position = obj.go.transform.position;
        }

    }

    void DisableAllObjectif(ref List<Objectif> lst)
    {
        foreach (Objectif obj in lst)
        {
            // The first entry with no icon ends the pass, so later entries stay as they were.
            if (obj.img == null) { return; }
            if (obj.img.gameObject.activeInHierarchy) { obj.img.gameObject.SetActive(false); }
        }

    }

    void SetColorInfoFrag(ref TextMeshProUGUI _killed, ref TextMeshProUGUI _killer, Team _playerTeam)
    {
        // The killer takes the given team's colour and the victim the other one. Any other team
        // value leaves both prefab colours.
        switch (_playerTeam)
        {
            case Team.BLUE:
                _killed.color = Color.red;
                _killer.color = Color.blue;
                break;
            case Team.RED:
                _killed.color = Color.blue;
                _killer.color = Color.red;
                break;
            default:
                return;
        }
    }

    public void NewFragInformation(string _killer, string _deathPlayer, Team _playerTeam)
    {
        FadeKill(_killer, _deathPlayer, _playerTeam);
    }

    void FadeKill(string _killer, string _deathPlayer, Team _playerTeam)
    {
        // Each kill adds a new entry under parentInfoFrag; its FragInfoGlobal fades it out and
        // destroys it.
        GameObject fragInfo = Instantiate(prefabInfoFrag, parentInfoFrag.transform);
        TextMeshProUGUI infoKilled = fragInfo.GetComponent<FragInfoGlobal>().infoFragKilled;
        TextMeshProUGUI infoKiller = fragInfo.GetComponent<FragInfoGlobal>().infoFragKiller;

        infoKiller.text = _killer;
        infoKilled.text = _deathPlayer;
        SetColorInfoFrag(ref infoKilled, ref infoKiller, _playerTeam);
    }


    private void Update()
    {
        if (NetworkPlayer.Local == null) return;
        switch (NetworkPlayer.Local.playerState)
        {
            case PlayerState.GROUND:
                BrowseObjectifLst(ref lstObjectifOnGround);
                DisableAllObjectif(ref lstObjectifOnSpace);
                break;
            case PlayerState.SHIP:
                BrowseObjectifLst(ref lstObjectifOnSpace);
                DisableAllObjectif(ref lstObjectifOnGround);
                break;
            // In any other state both lists keep their current visibility.
            default:
                return;
        }
    }


}
