/*
 * Keeps one persistent registry that finds gun and sight assets by name in two lists filled in the
 * inspector. Each lookup walks its list in order and returns the first entry whose name matches
 * exactly, or null. The overloads that take a Gun or GunSight just pass on its name. Guns from
 * GetGun come back as Instantiate copies, while models, logos, dropped guns and sights are
 * returned as stored. The category and fire-type helpers turn enum values into display text, with
 * a placeholder for any value they don't match.
 */
using System.Collections.Generic;
using UnityEngine;

public class GunHandler : MonoBehaviour
{
    public static GunHandler instance;

    /// <summary>
    /// The first instance survives scene loads; any later copy destroys its own GameObject, so
    /// static callers keep talking to the original.
    /// </summary>
    private void Awake()
    {
        if(instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }

    /// <summary>
    /// Entries are matched on gun.gunName, so when two entries share a name, every lookup finds
    /// only the earlier one.
    /// </summary>
    public List<GunData> gunList = new List<GunData>();

    public Gun GetGun(string _name) //Пистолет
    {
        foreach(GunData gunData in gunList)
        {
            if (gunData.gun.gunName == _name)
            {
                // Each call makes a new copy, so two calls for the same name give two independent
                // Gun objects.
                return CloneGun(gunData.gun);
            }
        }
        // Also reached when gunList is empty.
        return null;
    }

    /// <summary>
    /// Looks the gun up by name, so passing a clone still returns a fresh clone of the listed
    /// asset.
    /// </summary>
    public Gun GetGun(Gun _gun) //Пистолет
    {
        return GetGun(_gun.gunName);
    }

    /// <summary>
    /// Unlike GetGun, the model is returned without Instantiate.
    /// </summary>
    public GameObject GetGunModel(string _name) //Модель
    {
        foreach (GunData gunData in gunList)
        {
            if (gunData.gun.gunName == _name)
            {
                return gunData.model;
            }
        }
        return null;
    }

    public GameObject GetGunModel(Gun _gun) //Модель
    {
        return GetGunModel(_gun.gunName);
    }

    /// <summary>
    /// Same lookup as GetGunModel, but it reads modelFPS from the matched entry.
    /// </summary>
    public GameObject GetGunModelFPS(string _name) //Модель
    {
        foreach (GunData gunData in gunList)
        {
            if (gunData.gun.gunName == _name)
            {
                return gunData.modelFPS;
            }
        }
        return null;
    }

    public GameObject GetGunModelFPS(Gun _gun) //Модель
    {
        return GetGunModelFPS(_gun.gunName);
    }

    public Gun CloneGun(Gun _gun)
    {
        return Instantiate(_gun);
    }

    /// <summary>
    /// For example, SNIPER gives "Sniper"; a value not listed here falls through to "Weapon
    /// Category".
    /// </summary>
    public string GetGunCategorieName(Gun _gun)
    {
        switch (_gun.categorie)
        {
            case GunCategorie.RIFLE:
                return "Assault Rifle";
            case GunCategorie.SMG:
                return "SMG";
            case GunCategorie.SNIPER:
                return "Sniper";
            case GunCategorie.SHOTGUN:
                return "Shotgun";
            case GunCategorie.HANDGUN:
                return "Handgun";
        }

        return "Weapon Category";
    }

    public Sprite GetGunLogo(string _name) //Логотип
    {
        foreach (GunData gunData in gunList)
        {
            if (gunData.gun.gunName == _name)
            {
                return gunData.logo;
            }
        }
        return null;
    }

    public Sprite GetGunLogo(Gun _gun) //Логотип
    {
        return GetGunLogo(_gun.gunName);
    }

    public GameObject GetDroppedGun(string _name) //Выпавшая пушка
    {
        foreach (GunData gunData in gunList)
        {
            if (gunData.gun.gunName == _name)
            {
                return gunData.droppedGun;
            }
        }
        return null;
    }

    public GameObject GetDroppedGun(Gun _gun) //Выпавшая пушка
    {
        return GetDroppedGun(_gun.gunName);
    }

    /// <summary>
    /// For example, BURST gives "Burst"; a value not listed here falls through to "Weapon Type".
    /// </summary>
    public string GetGunTypeName(Gun _gun)
    {
        switch (_gun.type)
        {
            case GunType.AUTO:
                return "Automatic";
            case GunType.SEMIAUTO:
                return "Semi-automatic";
            case GunType.BURST:
                return "Burst";
        }

        return "Weapon Type";
    }

    #region GUN SIGHT

    /// <summary>
    /// Sights are matched on sight.accesoryName, and the first match wins.
    /// </summary>
    public List<GunSightData> sightList = new List<GunSightData>();
    public GunSight GetSight(string _name) //Прицел
    {
        foreach (GunSightData gunSightData in sightList)
        {
            if (gunSightData.sight.accesoryName == _name)
            {
                // Returns the stored sight itself; callers that need their own copy use
                // CloneSight.
                return gunSightData.sight;
            }
        }
        return null;
    }

    public GunSight GetSight(GunSight _sight) //Прицел
    {
        return GetSight(_sight.accesoryName);
    }

    public GunSight CloneSight(GunSight _sight)
    {
        return Instantiate(_sight);
    }

    public GameObject GetSightModel(string _name) //Модель
    {
        foreach (GunSightData gunSightData in sightList)
        {
            if (gunSightData.sight.accesoryName == _name)
            {
                return gunSightData.model;
            }
        }
        return null;
    }

    public GameObject GetSightModel(GunSight _sight) //Модель
    {
        return GetSightModel(_sight.accesoryName);
    }

    public Sprite GetSightLogo(string _name) //Логотип
    {
        foreach (GunSightData gunSightData in sightList)
        {
            if (gunSightData.sight.accesoryName == _name)
            {
                return gunSightData.logo;
            }
        }
        return null;
    }

    public Sprite GetSightLogo(GunSight _sight) //Логотип
    {
        return GetSightLogo(_sight.accesoryName);
    }


    #endregion
}
