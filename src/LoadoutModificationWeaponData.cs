/*
 * Links one selectable gun to the button that picks it in a weapon menu.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LoadoutModificationWeaponData 
{
    public Gun gun;
    public Button button;
}
