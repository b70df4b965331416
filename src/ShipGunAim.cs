using UnityEngine;

public class ShipGunAim : MonoBehaviour
{
    [SerializeField]
    private SP_ShipSystem sp_systeme;

    #region FIED
    [SerializeField]
    public Transform XRotationPoint;        //point de rotation x
    [SerializeField]
    public Transform YRotationPoint;        //point de rotation y
    [SerializeField]
    public Transform WeaponRotationPoint;   // point de rotation de l'arme
    [SerializeField]
    private Transform referential;          //referentiel ship
    public Transform Referential { get { return referential; } }   //acces au referentiel
    [SerializeField]
    public float LimitAngle = 5;            //angle de limite de rotation à droite/gauche
    [SerializeField]
    public float maxViewDst = 500;          //distance d'allcule max
    [SerializeField]
    public LayerMask AimLayerMask;          //Layer o on veut pas que la camera  detecte
    #endregion
    public void RotateWeapon(Vector3 dir)
    {
        // Clamps the aim direction to at most LimitAngle degrees off the referential's forward,
        // rotating about the axis perpendicular to both; for example, a target 30 degrees off with
        // LimitAngle 5 is aimed at 5 degrees off.
        Vector3 referentialdir = Quaternion.AngleAxis(Mathf.Min(Vector3.Angle(dir, referential.forward), LimitAngle), Vector3.Cross(referential.forward, dir)) * referential.forward;
        Quaternion qtarget = Quaternion.LookRotation(referential.worldToLocalMatrix * referentialdir, Vector3.up);

        // Yaw goes on the Y pivot and pitch on the X pivot, so each transform turns on one axis
        // only.
        YRotationPoint.localEulerAngles = new Vector3(0, qtarget.eulerAngles.y, 0);
        XRotationPoint.localEulerAngles = new Vector3(qtarget.eulerAngles.x, 0, 0);
    }

    public void RotateWeaponOnly(Vector3 direction)
    {
        // No rotation at all while the ship's HUD is hidden.
        if (sp_systeme != null && sp_systeme.hideHUD)
        {
            return;
        }
        // Eases toward the aim direction at a rate of deltaTime times 5 each frame rather than
        // snapping to it.
        WeaponRotationPoint.rotation = Quaternion.Lerp(WeaponRotationPoint.rotation, Quaternion.LookRotation(direction, Referential.up), Time.deltaTime * 5);
    }
}
