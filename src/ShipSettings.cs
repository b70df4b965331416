/*
 * Editor-created asset holding a ship's maximum rotation and axis thrust forces plus three
 * animation curves for thruster, side and front response.
 */
using UnityEngine;

[CreateAssetMenu]
[System.Serializable]
public class ShipSettings : ScriptableObject
{
    public float maxPitchForce;
    public float maxYawForce;
    public float maxRollForce;
    public float maxXAxisPropForce;
    public float maxYAxisPropForce;
    public float maxZAxisPropForce;
    public float maxZAxisInvertPropForce;

    public AnimationCurve ACThruster;
    public AnimationCurve ACSide;
    public AnimationCurve ACFront;
}
