/// <summary>
/// Holds two enums: GunType lists three firing kinds, and GunCategorie lists five weapon classes.
/// </summary>
public enum GunType
{
    AUTO,
    SEMIAUTO,
    BURST
}

public enum GunCategorie
{
    RIFLE,
    SMG,
    SNIPER,
    SHOTGUN,
    HANDGUN   
}
