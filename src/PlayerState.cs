/// <summary>
/// Four player states: GROUND, SHIP, DEAD and NONE.
/// </summary>
public enum PlayerState
{
    GROUND,
    SHIP,
    DEAD,
    NONE
}
