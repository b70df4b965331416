/// <summary>
/// Two teams, BLUE and RED, plus NONE as a third value.
/// </summary>
public enum Team 
{
    BLUE,
    RED,
    NONE,
}
