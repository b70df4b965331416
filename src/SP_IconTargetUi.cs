/*
 * Maintains HUD icons over other ships. On the owning client, Update runs UpdateList every
 * timeRefreshList seconds. UpdateList scans objects tagged "Ship", sorts them into Allies or
 * Enemies by comparing teams with the local ship or turret, creates icons from prefabs and removes
 * each ship from the opposite list. LateUpdate then runs every frame, without an authority check:
 * it places each icon over its ship through the main camera, hides off-screen icons, and positions
 * the target marker and arrow for the current Networktarget. It also drops entries whose ships are
 * gone or destroyed and clears Networktarget when the destroyed ship was the target. Both lists
 * are shared between the periodic scan and the per-frame pass.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Links one tracked ship to the icon instantiated for it; CreateIconObject sets only ship and
/// icon.
/// </summary>
[System.Serializable]
public class SP_TargetIcons
{
    public GameObject ship;
    public Image icon;
    public Image arrow;
}

public class SP_IconTargetUi : MonoBehaviour
{
    /// <summary>
    /// Before adding, UpdateListGeneric checks for an existing entry, so a ship appears at most
    /// once per list and moves between lists when its classification changes.
    /// </summary>
    public List<SP_TargetIcons> Allies = new List<SP_TargetIcons>();
    public List<SP_TargetIcons> Enemies = new List<SP_TargetIcons>();

    /// <summary>
    /// Seconds between scans of tagged ships.
    /// </summary>
    [SerializeField] private float timeRefreshList = 3;

    [SerializeField] private SP_ShipSystem SP_system;
    [SerializeField] private TT_TurretSystem TT_system;


    [SerializeField] private Image iconEnemy;
    [SerializeField] private Image iconTarget;
    [SerializeField] private Image iconAlly;

    [SerializeField] private GameObject arrow;
    [SerializeField] private Transform rotatorArrow;


    /// <summary>
    /// Countdown to the next scan. It starts at 0, so the first authoritative Update scans at once.
    /// </summary>
    private float curTimeRefresh;

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        if (SP_system != null)
        {
            if (SP_system.GetComponent<Mirror.NetworkIdentity>().hasAuthority)
            {
                UpdateScript();
            }
        }
        else if (TT_system != null)
        {
            if (TT_system.GetComponent<Mirror.NetworkIdentity>().hasAuthority)
            {
                UpdateScript();
            }
        }
    }

    private void LateUpdate()
    {
        // LateUpdate runs after every Update, so icons are placed using ship positions from this
        // frame.
        UpdateIcon(Enemies);
        UpdateIcon(Allies);
    }

    private void UpdateScript()
    {
        UpdateList();
    }

    private void UpdateIcon(List<SP_TargetIcons> _iconList)
    {
        for (int i = 0; i < _iconList.Count; i++)
        {
            // A ship destroyed or despawned without IsDestroy loses its icon here.
            if (_iconList[i].ship == null)
            {
                if (_iconList[i].icon != null)
                    Destroy(_iconList[i].icon.gameObject);
                _iconList.Remove(_iconList[i]);
            }
            else if (_iconList[i].icon != null && _iconList[i].ship != null)
            {
                if (Camera.main != null)
                {
                    // The viewport point gives 0..1 coordinates plus depth in z; the screen point
                    // gives pixels for the icon's position.
                    Vector3 screenPoint = Camera.main.WorldToViewportPoint(_iconList[i].ship.transform.position);
                    Vector3 target = Camera.main.WorldToScreenPoint(_iconList[i].ship.transform.position);
                    _iconList[i].icon.rectTransform.position = target;

                    // Visible only strictly inside the viewport and more than one unit in front of
                    // the camera. A ship behind the camera has negative z and is hidden.
                    bool onScreen = screenPoint.x > 0 && screenPoint.x < 1 && screenPoint.y > 0 && screenPoint.y < 1 && screenPoint.z > 1;

                    _iconList[i].icon.enabled = onScreen;
                }

                if (SP_system != null)
                {
                    // The target marker follows only the current Networktarget, and only while
                    // that ship has a pilot aboard.
                    if (SP_system.GetComponent<ShipGunManagement>().Networktarget == _iconList[i].ship && _iconList[i].ship.GetComponent<SP_ShipSystem>().isOccupiedByPilot)
                    {
                        Vector3 screenPoint = Camera.main.WorldToViewportPoint(_iconList[i].ship.transform.position);
                        Vector3 target = Camera.main.WorldToScreenPoint(_iconList[i].ship.transform.position);

                        bool onScreen = screenPoint.x > 0 && screenPoint.x < 1 && screenPoint.y > 0 && screenPoint.y < 1 && screenPoint.z > 1;

                        iconTarget.enabled = onScreen;

                        if (arrow != null)
                        {
                            // The arrow shows unless the HUD is hidden. rotatorArrow is aimed at
                            // the ship's world position and the arrow copies that rotation.
                            arrow.SetActive(!SP_system.hideHUD);
                            iconTarget.rectTransform.position = target;
                            rotatorArrow.LookAt(_iconList[i].ship.transform.position);
                            arrow.transform.rotation = rotatorArrow.rotation;
                        }
                    }

                    // With no target, both the arrow and the marker are hidden. This check repeats
                    // for each entry.
                    if (SP_system.GetComponent<ShipGunManagement>().Networktarget == null)
                    {
                        if (arrow != null)
                        {
                            arrow.SetActive(false);
                        }
                        iconTarget.enabled = false;
                    }

                    if (_iconList[i].ship.GetComponent<SP_ShipSystem>() != null &&
                        _iconList[i].ship.GetComponent<SP_ShipSystem>().IsDestroy)
                    {
                        // Clearing Networktarget here removes the destroyed ship as the target for
                        // both this HUD and ShipGunManagement.
                        if (SP_system.GetComponent<ShipGunManagement>().Networktarget == _iconList[i].ship)
                        {
                            iconTarget.enabled = false;
                            SP_system.GetComponent<ShipGunManagement>().Networktarget = null;
                        }
                        Destroy(_iconList[i].icon.gameObject);
                        _iconList.Remove(_iconList[i]);
                    }
                }
                else if (TT_system != null)
                {
                    if (TT_system.GetComponent<ShipGunManagement>().Networktarget == _iconList[i].ship)
                    {
                        // For turrets the marker reuses the icon's position from this frame.
                        // Unity's Object-to-bool conversion is true while the icon exists, so the
                        // marker shows whenever the entry has an icon.
                        iconTarget.rectTransform.position = _iconList[i].icon.rectTransform.position;
                        iconTarget.enabled = (bool)_iconList[i].icon;
                    }

                    if (TT_system.GetComponent<ShipGunManagement>().Networktarget == null)
                    {
                        iconTarget.enabled = false;
                    }

                    if (_iconList[i].ship.GetComponent<SP_ShipSystem>() != null &&
                      _iconList[i].ship.GetComponent<SP_ShipSystem>().IsDestroy)
                    {
                        if (TT_system.GetComponent<ShipGunManagement>().Networktarget == _iconList[i].ship)
                        {
                            iconTarget.enabled = false;
                            TT_system.GetComponent<ShipGunManagement>().Networktarget = null;
                        }
                        Destroy(_iconList[i].icon.gameObject);
                        _iconList.Remove(_iconList[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Iterates over an array copy so Remove can run during the loop. It deletes every entry for
    /// the ship and destroys the icons it finds.
    /// </summary>
    private void RemoveFromOldList(List<SP_TargetIcons> _List, GameObject _Ship)
    {
        if (_List.Count > 0)
        {
            foreach (SP_TargetIcons i in _List.ToArray())
            {
                if (i.ship == _Ship)
                {
                    if (i.icon != null)
                    {
                        Destroy(i.icon.gameObject);
                    }

                    _List.Remove(i);
                }
            }
        }
    }

    /// <summary>
    /// The icon is parented to this HUD transform; UpdateIcon sets its position every frame.
    /// </summary>
    private void CreateIconObject(List<SP_TargetIcons> _List, Image imgToInstantiate, GameObject _Ship)
    {
        SP_TargetIcons _TempIcon = new SP_TargetIcons();
        _TempIcon.ship = _Ship;

        Image _TempImg = Instantiate(imgToInstantiate, transform);

        _TempIcon.icon = _TempImg;

        _List.Add(_TempIcon);
    }

    /// <summary>
    /// Branches are tested in order. Own ship is skipped. A ship with a pilot is an enemy if its
    /// team differs and an ally if it matches. Any other ship is removed from both lists. For
    /// example, a piloted NONE ship seen from a non-NONE team is classed as an enemy, and the first
    /// two branches ignore IsDestroy; UpdateIcon later drops destroyed entries.
    /// </summary>
    private void UpdateListGeneric(GameObject ship)
    {
        if (SP_system != null)
        {
            // Compares roots so the local ship is never iconed, and reads team and pilot state
            // from the root's SP_ShipSystem. The list entry still stores the tagged object itself.
            if (ship.transform.root.gameObject != SP_system.gameObject)
            {
                if (ship.transform.root.GetComponent<SP_ShipSystem>().team != SP_system.team && ship.transform.root.GetComponent<SP_ShipSystem>().isOccupiedByPilot)
                {
                    RemoveFromOldList(Allies, ship);
                    // An existing entry ends the call, so repeated scans never create a second
                    // icon.
                    foreach (SP_TargetIcons i in Enemies)
                    {
                        if (i.ship == ship)
                        {
                            return;
                        }
                    }

                    CreateIconObject(Enemies, iconEnemy, ship);

                    return;
                }
                else if (ship.transform.root.GetComponent<SP_ShipSystem>().team == SP_system.team && ship.transform.root.GetComponent<SP_ShipSystem>().isOccupiedByPilot)
                {
                    RemoveFromOldList(Enemies, ship);
                    foreach (SP_TargetIcons i in Allies)
                    {
                        if (i.ship == ship)
                        {
                            return;
                        }
                    }

                    CreateIconObject(Allies, iconAlly, ship);

                    return;
                }
                else if (ship.transform.root.GetComponent<SP_ShipSystem>().team == Team.NONE)
                {
                    RemoveFromOldList(Enemies, ship);
                    RemoveFromOldList(Allies, ship);

                    return;
                }
                else if (ship.transform.root.GetComponent<SP_ShipSystem>().IsDestroy)
                {
                    RemoveFromOldList(Enemies, ship);
                    RemoveFromOldList(Allies, ship);
                    return;
                }
                else if (!ship.transform.root.GetComponent<SP_ShipSystem>().isOccupiedByPilot)
                {
                    RemoveFromOldList(Enemies, ship);
                    RemoveFromOldList(Allies, ship);
                    return;
                }
            }
        }
        else if (TT_system != null)
        {
            if (ship.transform.root.gameObject != TT_system.gameObject)
            {
                if (ship.transform.root.GetComponent<SP_ShipSystem>().team != TT_system.team && ship.transform.root.GetComponent<SP_ShipSystem>().isOccupiedByPilot)
                {
                    RemoveFromOldList(Allies, ship);
                    foreach (SP_TargetIcons i in Enemies)
                    {
                        if (i.ship == ship)
                        {
                            return;
                        }
                    }

                    CreateIconObject(Enemies, iconEnemy, ship);

                    return;
                }
                else if (ship.transform.root.GetComponent<SP_ShipSystem>().team == TT_system.team && ship.transform.root.GetComponent<SP_ShipSystem>().isOccupiedByPilot)
                {
                    RemoveFromOldList(Enemies, ship);
                    foreach (SP_TargetIcons i in Allies)
                    {
                        if (i.ship == ship)
                        {
                            return;
                        }
                    }

                    CreateIconObject(Allies, iconAlly, ship);

                    return;
                }
                else if (ship.transform.root.GetComponent<SP_ShipSystem>().team == Team.NONE)
                {
                    RemoveFromOldList(Enemies, ship);
                    RemoveFromOldList(Allies, ship);

                    return;
                }
                else if (ship.transform.root.GetComponent<SP_ShipSystem>().IsDestroy)
                {
                    RemoveFromOldList(Enemies, ship);
                    RemoveFromOldList(Allies, ship);
                    return;
                }
                else if (!ship.transform.root.GetComponent<SP_ShipSystem>().isOccupiedByPilot)
                {
                    RemoveFromOldList(Enemies, ship);
                    RemoveFromOldList(Allies, ship);
                }
            }
        }
    }

    private void UpdateList()
    {
        if (curTimeRefresh <= 0f)
        {
            // Each scan searches the scene for the "Ship" tag.
            foreach (GameObject ship in GameObject.FindGameObjectsWithTag("Ship"))
            {
                UpdateListGeneric(ship);
            }
            // For example, with timeRefreshList at 3, one scan is followed by about 3 s of
            // deltaTime decrements before the next.
            curTimeRefresh = timeRefreshList;
        }
        else
        {
            curTimeRefresh -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Destroys every icon and empties both lists; the next scan rebuilds them from scratch.
    /// </summary>
    public void ClearListShipTarget()
    {
        foreach (SP_TargetIcons i in Allies)
        {
            Destroy(i.icon.gameObject);
        }
        Allies.Clear();

        foreach (SP_TargetIcons i in Enemies)
        {
            Destroy(i.icon.gameObject);
        }
        Enemies.Clear();
    }
}
