/// <summary>
/// Lists six states, from IDLE and PATROL through ATTACK, FIND and CHASE to USE_SHIP.
/// </summary>
public enum IAState
{
    IDLE,
    PATROL,
    ATTACK,
    FIND,
    CHASE,
    USE_SHIP,
}
