/*
 * Builds a 3D preview of one loadout by clearing five spawn-point parents, then instantiating the
 * primary and secondary weapon prefabs and three throwable prefabs looked up through
 * MenuGunHandler. SetSelectedLoadout only stores the index, and the scene is rebuilt on the next
 * UpdateLoadoutPreview call or when the object is enabled. SetPrimaryWeaponPreview replaces just
 * the primary slot with another gun, and primaryWeaponGO always refers to the model shown there
 * last.
 */
using UnityEngine;

public class Loadout_Environement : MonoBehaviour
{
    [Header("Loadout")]
    public int selectedLoadout;

    [Header("Spawn Point")]
    [SerializeField] GameObject primaryWeaponParent;
    [SerializeField] GameObject secondaryWeaponParent;

    [SerializeField] GameObject grenade1Parent;
    [SerializeField] GameObject grenade2Parent;
    [SerializeField] GameObject grenade3Parent;

    [Header("Weapon Preview")]
    public GameObject primaryWeaponGO;

    private void OnEnable()
    {
        UpdateLoadoutPreview();
    }

    public void SetSelectedLoadout(int _id)
    {
        selectedLoadout = _id;
    }

    public void UpdateLoadoutPreview()
    {
        // Destroy takes effect at the end of the frame, so the child list does not change during
        // these loops. The old models remain alongside the new ones until the frame ends.
        foreach (Transform t in primaryWeaponParent.transform)
        {
            Destroy(t.gameObject);
        }

        foreach (Transform t in secondaryWeaponParent.transform)
        {
            Destroy(t.gameObject);
        }

        foreach (Transform t in grenade1Parent.transform)
        {
            Destroy(t.gameObject);
        }

        foreach (Transform t in grenade2Parent.transform)
        {
            Destroy(t.gameObject);
        }

        foreach (Transform t in grenade3Parent.transform)
        {
            Destroy(t.gameObject);
        }

        Gun _primaryGun = LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon;
        primaryWeaponGO = Instantiate(MenuGunHandler.instance.GetWeaponPrefab(_primaryGun), primaryWeaponParent.transform);
        // Only the two weapon models get a sight; the throwables below are spawned as bare
        // prefabs.
        primaryWeaponGO.GetComponent<Menu_Weapon>()?.SpawnSight(_primaryGun.sight);




        Gun _secondaryGun = LoadoutHandler.instance.loadoutList[selectedLoadout].secondaryWeapon;
        GameObject _secondaryWeaponPreviewGO = Instantiate(MenuGunHandler.instance.GetWeaponPrefab(_secondaryGun), secondaryWeaponParent.transform);
        _secondaryWeaponPreviewGO.GetComponent<Menu_Weapon>()?.SpawnSight(_secondaryGun.sight);

        // Reads slotThrowables[0] to [2] with no length check, placing each one under its own
        // parent in order.
        Instantiate(MenuGunHandler.instance.GetGrenadePrefab(LoadoutHandler.instance.loadoutList[selectedLoadout].slotThrowables[0]), grenade1Parent.transform);

        Instantiate(MenuGunHandler.instance.GetGrenadePrefab(LoadoutHandler.instance.loadoutList[selectedLoadout].slotThrowables[1]), grenade2Parent.transform);

        Instantiate(MenuGunHandler.instance.GetGrenadePrefab(LoadoutHandler.instance.loadoutList[selectedLoadout].slotThrowables[2]), grenade3Parent.transform);
    }

    public void SetPrimaryWeaponPreview(Gun _gun)
    {

        foreach (Transform t in primaryWeaponParent.transform)
        {
            Destroy(t.gameObject);
        }

        // Guns are matched by gunName alone. If the name matches the loadout's current primary,
        // the loadout's own Gun is shown with its sight; any other gun appears as the bare prefab
        // without a sight.
        if (_gun.gunName == LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon.gunName)
        {
            Gun _primaryGun = LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon;
            primaryWeaponGO = Instantiate(MenuGunHandler.instance.GetWeaponPrefab(_primaryGun), primaryWeaponParent.transform);
            primaryWeaponGO.GetComponent<Menu_Weapon>()?.SpawnSight(_primaryGun.sight);
        }
        else
        {
            primaryWeaponGO = Instantiate(MenuGunHandler.instance.GetWeaponPrefab(_gun), primaryWeaponParent.transform);
        }


    }
}
