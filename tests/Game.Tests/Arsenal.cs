// Shared test helpers: gun and sight assets, the GunHandler, MenuGunHandler and LoadoutHandler that the scenes hold,
// and prefab templates (kept under an inactive holder that survives scene loads, as assets do).
using System.Collections.Generic;
using UnityEngine;

public static class Arsenal
{
    static GameObject holder;

    /// <summary>A prefab template: an object under an inactive holder, so it is neither run nor spawned.</summary>
    public static GameObject Prefab(string name)
    {
        if (holder == null)
        {
            holder = new GameObject("Prefabs");
            holder.SetActive(false);
            Object.DontDestroyOnLoad(holder);
        }
        GameObject go = new GameObject(name);
        go.transform.SetParent(holder.transform, false);
        return go;
    }

    public static Gun Gun(string gunName, GunCategorie categorie, GunType type)
    {
        Gun gun = ScriptableObject.CreateInstance<Gun>();
        gun.name = gunName;
        gun.gunName = gunName;
        gun.categorie = categorie;
        gun.type = type;
        return gun;
    }

    public static GunSight Sight(string accesoryName)
    {
        GunSight sight = ScriptableObject.CreateInstance<GunSight>();
        sight.name = accesoryName;
        sight.accesoryName = accesoryName;
        return sight;
    }

    public static readonly (string name, GunCategorie categorie, GunType type)[] Guns =
    {
        ("AK", GunCategorie.RIFLE, GunType.AUTO), ("Razor", GunCategorie.SMG, GunType.AUTO), ("HSRC", GunCategorie.SNIPER, GunType.SEMIAUTO),
        ("M3A2", GunCategorie.RIFLE, GunType.BURST), ("Vector", GunCategorie.SMG, GunType.AUTO), ("PX9", GunCategorie.HANDGUN, GunType.SEMIAUTO),
    };

    /// <summary>The GunHandler of the first scene, holding the guns above and the Reflex and ACOG sights.</summary>
    public static GunHandler Handler()
    {
        GunHandler handler = World.Add<GunHandler>("GunHandler");
        foreach (var (name, categorie, type) in Guns)
            handler.gunList.Add(new GunData { gun = Gun(name, categorie, type), model = Prefab(name), modelFPS = Prefab(name + " FPS"), logo = new Sprite(), droppedGun = Prefab("Dropped " + name) });
        foreach (string sight in new[] { "Reflex", "ACOG" })
            handler.sightList.Add(new GunSightData { sight = Sight(sight), model = Prefab(sight), logo = new Sprite() });
        return handler;
    }

    /// <summary>The MenuGunHandler with a placeholder model for each gun, grenade and sight.</summary>
    public static MenuGunHandler MenuHandler()
    {
        List<(string, object)> fields = new List<(string, object)>();
        foreach (string f in new[] { "pf_AK", "pf_Razor", "pf_HSRC", "pf_M3A2", "pf_Vector", "pf_PX9", "pf_HE", "pf_Smoke", "pf_Flash", "pf_Shield", "pf_ReflexSight", "pf_ACOGSight" })
            fields.Add((f, Prefab(f.Substring(3) + " Menu Model")));
        foreach (string f in new[] { "heLogo", "smokeLogo", "flashLogo", "shieldLogo" })
            fields.Add((f, new Sprite()));
        return World.Add<MenuGunHandler>("MenuGunHandler", null, fields.ToArray());
    }

    public static LoadoutData Loadout(string name, string primary, string secondary, params string[] grenades)
    {
        LoadoutData data = new LoadoutData { loadoutName = name, primaryWeapon = Gun(primary, 0, 0), secondaryWeapon = Gun(secondary, 0, 0) };
        foreach (string g in grenades) data.slotThrowables.Add(new SlotThrowable(g, 2));
        return data;
    }

    /// <summary>The LoadoutHandler with the inspector's default loadouts; its Start runs on the next frame.</summary>
    public static LoadoutHandler Loadouts()
    {
        LoadoutHandler loadouts = World.Add<LoadoutHandler>("LoadoutHandler");
        loadouts.loadoutList.Add(Loadout("Assault", "AK", "PX9", "frag", "fumi", "flash"));
        loadouts.loadoutList.Add(Loadout("Sniper", "HSRC", "PX9", "flash", "shield", "frag"));
        loadouts.loadoutList.Add(Loadout("Close", "Vector", "PX9", "fumi", "frag", "shield"));
        return loadouts;
    }
}
