// Stand-in for ForceShieldWall, a script of a third-party shield-shader asset: the same values and hits as the
// ForceShieldController stand-in; it draws nothing.
public class ForceShieldWall : ForceShieldController { }
