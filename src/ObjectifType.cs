/// <summary>
/// Three objective kinds: exterior, interior and NONE.
/// </summary>
public enum ObjectifType
{

    exterior,
    interior,
    NONE,

}
