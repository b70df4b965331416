/*
 * Keeps the shared loadout list alive across scene loads, tracks the selected loadout, and loads
 * or saves each loadout using its list index as its storage id. A duplicate instance destroys its
 * own GameObject in Awake, keeping the first one as the static reference.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadoutHandler : MonoBehaviour
{
    public static LoadoutHandler instance;
    public List<LoadoutData> loadoutList = new List<LoadoutData>();
    public LoadoutData selectedLoadout;

    private void Awake()
    {
        if(instance != null) 
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        instance = this;
    }

    private void Start()
    {
        selectedLoadout = loadoutList[0];
        // Inspector guns are swapped for GunHandler's results before Load, so loadouts without
        // saved keys still hold resolved guns.
        foreach (LoadoutData data in loadoutList)
        {
            data.primaryWeapon = GunHandler.instance.GetGun(data.primaryWeapon);
            data.secondaryWeapon = GunHandler.instance.GetGun(data.secondaryWeapon);
        }

        Load();
    }

    public void ChangeSelectedLoadout(int _id) 
    {
        selectedLoadout = loadoutList[_id];
    }

    public void Load() 
    {
        for (int i = 0; i < loadoutList.Count; i += 1) 
        {
            loadoutList[i].Load(i);
        }
    }

    public void Save() 
    {
        for (int i = 0; i < loadoutList.Count; i += 1)
        {
            loadoutList[i].Save(i);
        }
        PlayerPrefs.Save();
    }
}
