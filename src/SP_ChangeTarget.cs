/*
 * Drives the target readout on the locally owned ship or turret. Pressing T asks the ship or
 * turret system to choose a forward target. SetTextMesh then reads the chosen target from
 * ShipGunManagement, shows the hologram mesh that matches its ship type, colours the label by team
 * and writes the name and durability. Every frame the active mesh turns with the target, and
 * UpdateLifeTarget rewrites the label only when durability changes. currentTarget, currentMesh and
 * lastLife carry state between these calls.
 */
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SP_ChangeTarget : MonoBehaviour
{
    [SerializeField] private GameObject root;
    [SerializeField] private GameObject currentTarget;
    [SerializeField] private TextMeshProUGUI infoTxt;
    [SerializeField] private Image targetFollower;
    int count;

    float timeRefresh = 1;

    [SerializeField] private GameObject MESH_Hunter;
    [SerializeField] private GameObject MESH_DropShip;

    private GameObject currentMesh;

    float lastLife;

    void Update()
    {
        // Mirror's hasAuthority limits input handling and HUD updates to the client that owns
        // root.
        if (root.GetComponent<NetworkIdentity>().hasAuthority)
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                // When root carries both systems, only the ship system's SetForwardTarget runs,
                // because the ship check comes first.
                if (root.GetComponent<SP_ShipSystem>() != null)
                {
                    root.GetComponent<SP_ShipSystem>().SetForwardTarget();
                }
                else if (root.GetComponent<TT_TurretSystem>() != null)
                {
                    root.GetComponent<TT_TurretSystem>().SetForwardTarget();
                }
                // Runs right after the request and reads whatever Networktarget holds at that
                // moment.
                SetTextMesh();
            }

            if (currentTarget != null && currentMesh != null)
            {
                // The target's rotation is multiplied by this hierarchy's root rotation, so the
                // hologram tracks the target's orientation relative to the local ship's frame.
                currentMesh.transform.rotation = currentTarget.transform.rotation * transform.root.rotation;
            }
            UpdateLifeTarget();
        }
    }

    public void UpdateLifeTarget()
    {
        if (currentTarget != null)
        {
            // The label is rewritten only on change. For example, lastLife starts at 0, so a
            // target at 100 writes "Name\n100" and stores 100, and later frames at 100 skip the
            // write.
            if (lastLife != currentTarget.GetComponent<SP_ShipSystem>().curDurability)
            {
                // Negative durability is shown as 0. lastLife still stores the raw negative value,
                // so further drops below zero trigger another write.
                if (currentTarget.GetComponent<SP_ShipSystem>().curDurability <= 0)
                {
                    infoTxt.text = string.Format("{0}\n{1}", currentTarget.name, 0);
                }
                else
                {
                    infoTxt.text = string.Format("{0}\n{1}", currentTarget.name, currentTarget.GetComponent<SP_ShipSystem>().curDurability);
                }
                lastLife = currentTarget.GetComponent<SP_ShipSystem>().curDurability;
            }
        }
        else
        {
            // In Unity, a destroyed target also compares equal to null, so a destroyed target
            // lands here and the label resets every frame.
            infoTxt.text = "Any Target";
        }
    }

    public void SetTextMesh()
    {
        // When Networktarget is null the previous currentTarget is kept, so the label stays on the
        // last target while the meshes are hidden below.
        if (root.GetComponent<ShipGunManagement>().Networktarget != null)
        {
            currentTarget = root.GetComponent<ShipGunManagement>().Networktarget;
        }

        if (currentTarget != null)
        {
            // Only HUNTER and DROPSHIP switch meshes. Any other type leaves the previous mesh
            // state untouched.
            switch (currentTarget.GetComponent<SP_ShipSystem>().type)
            {
                case SP_ShipSystem.ShipType.HUNTER:
                    currentMesh = MESH_Hunter;
                    MESH_Hunter.SetActive(true);
                    MESH_DropShip.SetActive(false);
                    break;
                case SP_ShipSystem.ShipType.DROPSHIP:
                    currentMesh = MESH_DropShip;
                    MESH_Hunter.SetActive(false);
                    MESH_DropShip.SetActive(true);
                    break;
            }

            // Colours are chosen by team: same team is green, a different team other than NONE is
            // red, and NONE is gray. If both sides are NONE, the first test matches and the colour
            // is green.
            if (root.GetComponent<SP_ShipSystem>() != null)
            {
                if (currentTarget.GetComponent<SP_ShipSystem>().team == root.GetComponent<SP_ShipSystem>().team)
                {
                    infoTxt.color = Color.green;
                }
                else if (currentTarget.GetComponent<SP_ShipSystem>().team != root.GetComponent<SP_ShipSystem>().team && currentTarget.GetComponent<SP_ShipSystem>().team != Team.NONE)
                {
                    infoTxt.color = Color.red;
                }
                else if (currentTarget.GetComponent<SP_ShipSystem>().team == Team.NONE)
                {
                    infoTxt.color = Color.gray;
                }
            }
            else if (root.GetComponent<TT_TurretSystem>() != null)
            {
                if (currentTarget.GetComponent<SP_ShipSystem>().team == root.GetComponent<TT_TurretSystem>().team)
                {
                    infoTxt.color = Color.green;
                }
                else if (currentTarget.GetComponent<SP_ShipSystem>().team != root.GetComponent<TT_TurretSystem>().team && currentTarget.GetComponent<SP_ShipSystem>().team != Team.NONE)
                {
                    infoTxt.color = Color.red;
                }
                else if (currentTarget.GetComponent<SP_ShipSystem>().team == Team.NONE)
                {
                    infoTxt.color = Color.gray;
                }
            }

            // This initial write does not clamp negatives and does not update lastLife;
            // UpdateLifeTarget takes over when durability next differs from lastLife.
            infoTxt.text = string.Format("{0}\n{1}", currentTarget.name, currentTarget.GetComponent<SP_ShipSystem>().curDurability);
        }

        // Hides both meshes and clears currentMesh so the rotation step in Update stops.
        if (root.GetComponent<ShipGunManagement>().Networktarget == null)
        {
            currentMesh = null;
            MESH_Hunter.SetActive(false);
            MESH_DropShip.SetActive(false);
        }
    }
}
