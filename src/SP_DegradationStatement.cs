/*
 * Turns on damage visuals in stages as the ship's durability falls. With a maximum of 300, level1
 * shows under 200, level2 under 150, and level3 under 100. The cockpit light turns on only for the
 * owning client.
 */
using Cinemachine;
using Mirror;
using UnityEngine;

public class SP_DegradationStatement : NetworkBehaviour
{
    [SerializeField] private SP_ShipSystem system;
    [SerializeField] private GameObject level1;
    [SerializeField] private GameObject level2;
    [SerializeField] private GameObject level3;
    [SerializeField] private GameObject lightCockpit;


    private bool allStateActive;


    void Start()
    {
        // All stages begin hidden so only the durability checks in Update reveal them.
        level3.SetActive(false);
        level2.SetActive(false);
        level1.SetActive(false);
        if (lightCockpit != null)
        {
            lightCockpit.SetActive(false);
        }
    }


    void Update()
    {

        // Once level3 fires, this flag stops every later check, so the visuals never switch back
        // off.
        if (!allStateActive)
        {
            // The deepest threshold is tested first; falling straight below a third turns on all
            // three levels in the same frame.
            if (system.curDurability < (system.settings.durabilityMax / 3))
            {
                if (hasAuthority && lightCockpit != null)
                {
                    lightCockpit.SetActive(true);
                }

                level3.SetActive(true);
                allStateActive = true;
            }

            if (system.curDurability < (system.settings.durabilityMax / 2))
            {
                level2.SetActive(true);
            }
            if (system.curDurability < (system.settings.durabilityMax / 1.5))
            {
                level1.SetActive(true);
            }
        }
    }
}
