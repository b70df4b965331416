/*
 * Manages a networked player's throwable inventory and throwing. When a client starts, it builds
 * one slot per throwable kind from the selected loadout. Holding the selector input opens a UI
 * where the player picks a slot, and releasing the throw input sends a command. The server then
 * creates, pushes and spawns the projectile and makes every client play the throw animation.
 * throwableSelector is the index into tLstSlotThrowable that the selection, count and throw
 * methods share, and each write to CountThrowableSlot republishes the selected slot's count
 * through eventThrowSlot1.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.InputSystem;


public class GroundPlayerThrow : NetworkBehaviour
{
    /// <summary>
    /// Backing value for CountThrowableSlot; it holds the count shown for the selected slot, not a
    /// total over all slots.
    /// </summary>
    private int countThrowableSlot;

    public int CountThrowableSlot
    {
        get { return countThrowableSlot; }
        // Every assignment raises the event, even when the value is unchanged, so listeners
        // refresh on each write.
        set {
            countThrowableSlot = value;
            eventThrowSlot1?.Invoke(CountThrowableSlot);
            }
    }
    public event System.Action<int> eventThrowSlot1; // this is the event we will subscribe to

    [Header("RefPlayer")]
    [SerializeField]
    public Camera fpsCamera;
    [SerializeField]
    private GroundPlayerSystem playerSystem;
    [SerializeField]
    private GroundPlayerMovement groundPlayerMovement;
    private PlayerControler controls;

    [SerializeField]
    private List<GameObject> lstTypeThrow = new List<GameObject>();
    [SerializeField]
    public List<SlotThrowable> tLstSlotThrowable = new List<SlotThrowable>();

    [Header("Ui")]
    [SerializeField]
    private GameObject uiSelector;

    [Header("Animator/Ik")]
    [SerializeField]
    private CharacterIK TPSCharacterIK;
    [SerializeField]
    private Animator TPSCharacterAnimator;

    [Header("PrefabRefThrowable")]
    [SerializeField]
    private Throwable prefabSlotGre, prefabSlotNoneLethalFumi, prefabSlotNoneLethalFlash, prefabSlotNoneLethalShield;

    /// <summary>
    /// Index of the selected slot in tLstSlotThrowable; starts at 0.
    /// </summary>
    int throwableSelector;

    string curName;

    /// <summary>
    /// Convert Enum to string Throwable
    /// </summary>
    private string EnumToStringThrowable(SlotThrowableLocation _t)
    {
        // Gives the name SlotThrowable expects for each kind; an enum value not listed in the
        // switch yields an empty string.
        string result = "";

        switch(_t)
        {
            case SlotThrowableLocation.FRAG:
                result = "frag";
                break;
            case SlotThrowableLocation.FUMI:
                result = "fumi";
                break;
            case SlotThrowableLocation.FLASH:
                result = "flash";
                break;
            case SlotThrowableLocation.SHIELD:
                result = "shield";
                break;
        }

        return result;
    }

    /// <summary>
    /// Appends one slot per kind, counting the loadout entries with that name; for example, loadout
    /// entries frag, fumi, frag give [frag x2, fumi x1]. Slots are always added in the fixed order
    /// frag, fumi, flash, shield, whatever the loadout order, and kinds with no entries get no
    /// slot. Nothing is added when there is no handler or no selected loadout, and the list is not
    /// cleared first.
    /// </summary>
    private void SimulGrenadeLoadoutSelector()
    {
        if(LoadoutHandler.instance != null && LoadoutHandler.instance.selectedLoadout != null)
        {
            int countNbFrag = 0;

            foreach (SlotThrowable curThrow in LoadoutHandler.instance.selectedLoadout.slotThrowables)
            {
                if (curThrow.throwablesName == "frag")
                {
                    countNbFrag++;
                }   
            }

            if (countNbFrag > 0)
            {
                SlotThrowable slotThrowableFrag = new SlotThrowable("frag", countNbFrag);
                tLstSlotThrowable.Add(slotThrowableFrag);
            }


            int countNbFumi = 0;

            foreach (SlotThrowable curThrow in LoadoutHandler.instance.selectedLoadout.slotThrowables)
            {
                if (curThrow.throwablesName == "fumi")
                {
                    countNbFumi++;
                }
            }

            if (countNbFumi > 0)
            {
                SlotThrowable slotThrowableFumi = new SlotThrowable("fumi", countNbFumi);
                tLstSlotThrowable.Add(slotThrowableFumi);
            }


            int countNbFlash = 0;

            foreach (SlotThrowable curThrow in LoadoutHandler.instance.selectedLoadout.slotThrowables)
            {
                if (curThrow.throwablesName == "flash")
                {
                    countNbFlash++;
                }
            }

            if (countNbFlash > 0)
            {
                SlotThrowable slotThrowableFlash = new SlotThrowable("flash", countNbFlash);
                tLstSlotThrowable.Add(slotThrowableFlash);
            }

            int countNbShield = 0;

            foreach (SlotThrowable curThrow in LoadoutHandler.instance.selectedLoadout.slotThrowables)
            {
                if (curThrow.throwablesName == "shield")
                {
                    countNbShield++;
                }
            }

            if (countNbShield > 0)
            {
                SlotThrowable slotThrowableShield = new SlotThrowable("shield", countNbShield);
                tLstSlotThrowable.Add(slotThrowableShield);
            }
        }

    }

    public override void OnStartAuthority()
    {
        // Cached controls are needed by SetMousePlayerControler to toggle mouse look.
        controls = playerSystem.controls;
    }

    public override void OnStartClient()
    {
        // Slots are built before SetUiCountLst so the first published count is that of slot 0.
        SimulGrenadeLoadoutSelector();

        SetUiCountLst();
    }

    //Change Ui Number of Throwable
    public void SetSelectedSlot(int _selectedSlot)
    {
        // An index past the end of the list is ignored and the previous selection stays.
        if(_selectedSlot < tLstSlotThrowable.Count)
        {
            throwableSelector = _selectedSlot;

            CountThrowableSlot = tLstSlotThrowable[_selectedSlot].nbCurThrowable;
        }
    }

    public int GetSelectedSlot()
    {
        return throwableSelector;
    }

    private void SetUiCountLst()
    {
        // Publishes 0 when the selector is beyond the list, for example when no slots exist.
        CountThrowableSlot = throwableSelector < tLstSlotThrowable.Count ? tLstSlotThrowable[throwableSelector].nbCurThrowable : 0;
        
    }

    private void CheckSlot()
    {
        // Drops the selected slot once it is empty; the selector is not moved, so it then points
        // at the following slot.
        if (tLstSlotThrowable[throwableSelector].nbCurThrowable == 0)
        {
            tLstSlotThrowable.RemoveAt(throwableSelector);
        }
    }

    private bool IsOutOffBound()
    {
        return (throwableSelector) > (tLstSlotThrowable.Count);
    }

    [Client]
    public void LaunchThrowableLocal(InputAction.CallbackContext _callback)
    {
        // The throw happens only in the canceled phase (on release), so one press and release
        // gives one throw.
        if (_callback.canceled)
        {
            //No grenade to throw
            //the _callback.canceled is used to avoid a problem in the count
            if (tLstSlotThrowable.Count == 0)
            {
                return;
            }

            //If the count of the current slot is == 0 stop the action
            if (tLstSlotThrowable[throwableSelector].nbCurThrowable == 0)
            {
                return;
            }

            //Launch projectile
            Vector3 projectilePos = ((fpsCamera.transform.forward * 0.7f) + fpsCamera.transform.position);
            // The spawn point is 0.7 units ahead of the camera; for example, a camera at (0,1.6,0)
            // facing +z gives (0,1.6,0.7). The server receives the name and team and does the
            // spawning.
            CmdThrowableIsLaunch(projectilePos, tLstSlotThrowable[throwableSelector].throwablesName, playerSystem.groundPlayerTeam);

            //Count
            if (!IsOutOffBound())
            {
                // The count drops locally right after the command is sent; an emptied slot stays
                // in the list at zero, and the zero-count check above then blocks further throws.
                tLstSlotThrowable[throwableSelector].nbCurThrowable--;
                SetUiCountLst();
            }
            
            // Throwing ends any sprint.
            groundPlayerMovement.StopSprint();
        }
    }

    private void SetMousePlayerControler(bool _isEnable)
    {
        if(_isEnable)
        {
            controls.PlayerOnGround.MouseX.Enable();
            controls.PlayerOnGround.MouseY.Enable();
            return;
        }

        controls.PlayerOnGround.MouseX.Disable();
        controls.PlayerOnGround.MouseY.Disable();
    }

    public void SelectGrenadeToLaunch(InputAction.CallbackContext _callback)
    {

        // While the input is held, the selector UI is shown with a visible, confined cursor; on
        // release, GrenadeSelector's visualSelectedSlot is applied and the cursor is locked again.
        if (_callback.started)
        {
            //Display Ui
            uiSelector.SetActive(true);

            uiSelector.GetComponent<GrenadeSelector>().UpdateUiTxtNbThrowableLst();

            // Mouse look is turned off so that moving the cursor over the selector does not rotate
            // the view.
            SetMousePlayerControler(false);

            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.Confined;
            
            return;
        }

        if (_callback.canceled)
        {
            ////Set next slot
            SetSelectedSlot(uiSelector.GetComponent<GrenadeSelector>().visualSelectedSlot);

            ////Remove Ui
            uiSelector.SetActive(false);

            SetMousePlayerControler(true);

            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
    }


    [Command]
    private void PickGrenade()
    {
        RpcPickGrenade();
    }

    [ClientRpc]
    private void RpcPickGrenade()
    {
        // Changes only the displayed count on every client; no slot's nbCurThrowable is touched.
        CountThrowableSlot++;
    }

    private void GiveThrowable(SlotThrowableLocation _typeThrow, int _nbAdd)
    {
        // If a slot of the same kind exists, the amount is added to it and the count is
        // republished.
        foreach (SlotThrowable curSlot in tLstSlotThrowable)
        {
            if(curSlot.slotlocation == _typeThrow)
            {
                curSlot.nbCurThrowable += _nbAdd;
                SetUiCountLst();
                return;
            }
        }

        // With at most two slots, a new slot of one is appended, and the count is not republished
        // on this path. With three or more slots, the first empty slot is replaced; if no slot is
        // empty, nothing is given.
        if(tLstSlotThrowable.Count <= 2)
        {
            switch (_typeThrow)
            {
                default:
                    break;

                case SlotThrowableLocation.FRAG:
                    SlotThrowable slotFrag = new SlotThrowable("frag", 1);
                    tLstSlotThrowable.Add(slotFrag);
                    break;

                case SlotThrowableLocation.FUMI:
                    SlotThrowable slotFumi = new SlotThrowable("fumi", 1);
                    tLstSlotThrowable.Add(slotFumi);
                    break;

                case SlotThrowableLocation.FLASH:
                    SlotThrowable slotFlash = new SlotThrowable("flash", 1);
                    tLstSlotThrowable.Add(slotFlash);
                    break;

                case SlotThrowableLocation.SHIELD:
                    SlotThrowable slotShield = new SlotThrowable("shield", 1);
                    tLstSlotThrowable.Add(slotShield);
                    break;
            }
        }
        else
        {
            for (int i = 0; i < tLstSlotThrowable.Count; i++)
            {
                Debug.Log("nb t :" + (tLstSlotThrowable[i].nbCurThrowable.ToString()));

                if (tLstSlotThrowable[i].nbCurThrowable == 0)
                {
                    SlotThrowable newSlot = new SlotThrowable(EnumToStringThrowable(_typeThrow), 1);
                    // Trace: slots [frag 2, fumi 0, flash 1] given a shield. At i=1 the shield is
                    // inserted at index 2, then fumi is removed, leaving [frag 2, shield 1, flash
                    // 1].
                    tLstSlotThrowable.Insert(i + 1, newSlot);
                    // The element at i is still the empty slot after the insert at i+1, so
                    // removing it shifts the new slot down into index i.
                    tLstSlotThrowable.Remove(tLstSlotThrowable[i]);
                    SetUiCountLst();
                    return;
                }
            }
        }
    }

    private void DebugGiveGrenade()
    {
        // Keypad 7, 8 and 9 and the Up arrow each grant one fumi, flash, frag or shield to this
        // client's local list only.
        if (Input.GetKeyDown(KeyCode.Keypad7))
        {
            GiveThrowable(SlotThrowableLocation.FUMI, 1);
        }

        if (Input.GetKeyDown(KeyCode.Keypad8))
        {
            GiveThrowable(SlotThrowableLocation.FLASH, 1);
        }

        if (Input.GetKeyDown(KeyCode.Keypad9))
        {
            GiveThrowable(SlotThrowableLocation.FRAG, 1);
        }

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            GiveThrowable(SlotThrowableLocation.SHIELD, 1);
        }
    }

    private void Update()
    {
        // Only the owning client reads the debug keys.
        if (!hasAuthority) { return; }
        DebugGiveGrenade();
    }

    [Command]
    private void CmdThrowableIsLaunch(Vector3 _p, string _throwableName, Team _team)
    {
        // On the server the projectile is created first, then all clients are told to play the
        // throw animation.
        CreateThrowable(_p, _throwableName, _team);
        RpcPlayThrowAnimation();
    }


    [ClientRpc]
    private void RpcPlayThrowAnimation()
    {
        StartCoroutine(PlayThrowAnimationCoroutine());
    }

    IEnumerator PlayThrowAnimationCoroutine()
    {
        // Right-hand IK is switched off so the Throw animation drives the hand, and it is restored
        // after 0.75 seconds.
        TPSCharacterIK.rightHandIK.weight = 0;
        TPSCharacterAnimator.SetTrigger("Throw");
        yield return new WaitForSeconds(0.75f);
        TPSCharacterIK.rightHandIK.weight = 1;
    }

    [Server]
    private GameObject CheckCurThrowable(string _throwableName)
    {
        // Returns the first prefab whose Throwable.nameThrow equals the name, or null if none
        // matches.
        foreach(GameObject projectile in lstTypeThrow)
        {
            if (_throwableName == projectile.GetComponent<Throwable>().nameThrow)
            {
                return projectile;
            }
        }

        return null;
    }

    private void CheckProjectileName()
    {
    }

    [Server]
    private void CreateThrowable(Vector3 _p, string _throwableName, Team _team)
    {
        // The rotation is the player's local rotation with its yaw turned by -90 degrees; the push
        // direction uses this object's fpsCamera as seen on the server.
        GameObject projectile = Instantiate(CheckCurThrowable(_throwableName), _p, (Quaternion.Euler(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y - 90, transform.localRotation.eulerAngles.z)));

        Throwable newThrowableType = projectile.GetComponent<Throwable>();

        if(newThrowableType.nameThrow == "shield")
        {
            // The team is assigned before InitColorShield so the colour is set from the thrower's
            // team.
            projectile.GetComponent<ShieldPortatif>().Networkteam = _team;
            projectile.GetComponent<ShieldPortatif>().InitColorShield();
        }
        // An impulse along the camera's forward direction, scaled by coefForce; non-shield
        // throwables also get a fixed spin torque.
        projectile.GetComponent<Rigidbody>().AddForce(fpsCamera.transform.forward * newThrowableType.coefForce, ForceMode.Impulse);
        
        if(newThrowableType.nameThrow != "shield")
        {
            projectile.GetComponent<Rigidbody>().AddTorque(new Vector3(-25, 0, -25), ForceMode.Impulse);
        }

        // Stores the thrower's WeaponController on the projectile.
        newThrowableType.refPlayerThrower = gameObject.GetComponent<WeaponController>();

        //coroutine for the timer and the delete of the grenade.
        StartCoroutine(newThrowableType.StartTimer());

        // NetworkServer.Spawn replicates the configured projectile to clients.
        NetworkServer.Spawn(projectile);
    }

    
}
