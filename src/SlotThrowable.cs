/*
 * A serializable record of one throwable kind in a player's inventory: its name, how many are
 * left, and an enum location that the constructor derives from the name.
 */
using UnityEngine;

[System.Serializable]
public class SlotThrowable
{
    public string throwablesName;
    public int nbCurThrowable;
    public SlotThrowableLocation slotlocation;

    public SlotThrowable(string _name, int _nbThrowableType)
    {
        this.throwablesName = _name;
        this.nbCurThrowable = _nbThrowableType;
        // Only "frag", "fumi", "flash" and "shield" set slotlocation; any other name leaves it at
        // the enum's default value.
        CheckThrowableLocation(_name);
    }

    private void CheckThrowableLocation(string _name)
    {
        if(_name == "frag")
        {
            this.slotlocation = SlotThrowableLocation.FRAG;
            return;
        }
        if (_name == "fumi")
        {
            this.slotlocation = SlotThrowableLocation.FUMI;
            return;
        }
        if (_name == "flash")
        {
            this.slotlocation = SlotThrowableLocation.FLASH;
            return;
        }

        if (_name == "shield")
        {
            this.slotlocation = SlotThrowableLocation.SHIELD;
            return;
        }
    }
}
