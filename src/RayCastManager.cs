/*
 * Four enums choose a ray's function, rotation mode, translation axis and side, and each of them
 * includes a none value.
 */
using UnityEngine;

public enum RayCastFunction
{
    Rotation,
    Translation,
    none,
}

public enum RayRotationMode
{
    pitch,
    yaw,
    roll,
    none,
}

public enum RayTranslationMode
{
    x,
    y,
    z,
    none,
}

public enum RaySide
{
    Positive,
    Negative,
    Middle,
    none,
}
