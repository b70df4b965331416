/// <summary>
/// Four throwable slot values: FRAG, FUMI, FLASH and SHIELD.
/// </summary>
public enum SlotThrowableLocation
{
    FRAG, FUMI, FLASH, SHIELD
}
