/// <summary>
/// Nine ship states, from takeOff and reaching through engage, flee and the two patrols to unactive
/// and onlyObs.
/// </summary>
public enum ShipIAState
{
    takeOff,

    reaching,

    engage,

    attackMvt,

    flee,

    protectPatrol,

    attackPatrol,

    unactive,

    onlyObs,

}
