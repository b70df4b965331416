/*
 * Scene-wide lookup, reached through the static instance, that turns name strings from guns,
 * throwable slots and sights into the prefabs, logos and display names assigned in the Inspector.
 * Each method switches on one string field of its argument, with exact, case-sensitive matching.
 * An unknown or null name gives null, or "GRENADE" for the display name. A null argument throws
 * when its field is read.
 */
using UnityEngine;

public class MenuGunHandler : MonoBehaviour
{
    public static MenuGunHandler instance;

    [Header("Weapons")]
    [SerializeField] private GameObject pf_AK;
    [SerializeField] private GameObject pf_Razor;
    [SerializeField] private GameObject pf_HSRC;
    [SerializeField] private GameObject pf_M3A2;
    [SerializeField] private GameObject pf_Vector;
    [SerializeField] private GameObject pf_PX9;

    [Header("Grenades")]
    [SerializeField] private GameObject pf_HE;
    [SerializeField] private GameObject pf_Smoke;
    [SerializeField] private GameObject pf_Flash;
    [SerializeField] private GameObject pf_Shield;

    [Header("Grenade Logo")]
    [SerializeField] private Sprite heLogo;
    [SerializeField] private Sprite smokeLogo;
    [SerializeField] private Sprite flashLogo;
    [SerializeField] private Sprite shieldLogo;

    [Header("Sights")]
    [SerializeField] private GameObject pf_ReflexSight;
    [SerializeField] private GameObject pf_ACOGSight;

    private void Awake() {
        // A later Awake on another instance replaces this reference.
        instance = this;
    }

    public GameObject GetWeaponPrefab(Gun _gun) {
        // A gun named "ak", for example, returns null, because matching is case-sensitive.
        switch (_gun.gunName)
        {
            case "AK":
                return pf_AK;
            case "Razor":
                return pf_Razor;
            case "HSRC":
                return pf_HSRC;
            case "M3A2":
                return pf_M3A2;
            case "Vector":
                return pf_Vector;
            case "PX9":
                return pf_PX9;
            default:
                return null;
        }
    }

    /// <summary>
    /// The three grenade methods share the same four throwable keys, so a new grenade needs a case
    /// in each of them; "fumi", for instance, yields pf_Smoke, smokeLogo and "SMOKE".
    /// </summary>
    public GameObject GetGrenadePrefab(SlotThrowable _slot) {
        switch(_slot.throwablesName) {
            case "frag" :
                return pf_HE;

            case "fumi" :
                return pf_Smoke;

            case "flash" :
                return pf_Flash;

            case "shield" :
                return pf_Shield;
        }

        return null;
    }

    public Sprite GetGrenadeLogo(SlotThrowable _slot)
    {
        switch (_slot.throwablesName)
        {
            case "frag":
                return heLogo;

            case "fumi":
                return smokeLogo;

            case "flash":
                return flashLogo;

            case "shield":
                return shieldLogo;
        }

        return null;
    }

    public string GetGrenadeName(SlotThrowable _slot)
    {
        switch (_slot.throwablesName)
        {
            case "frag":
                return "HE";

            case "fumi":
                return "SMOKE";

            case "flash":
                return "FLASH";

            case "shield":
                return "SHIELD";
        }

        // Fallback label when the name matches no case.
        return "GRENADE";
    }

    public GameObject GetSightPrefab(GunSight _sight)
    {
        switch (_sight.accesoryName)
        {
            case "Reflex":
                return pf_ReflexSight;

            case "ACOG":
                return pf_ACOGSight;
        }

        return null;
    }
}
