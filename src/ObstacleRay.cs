/*
 * Holds one probe ray set in the inspector, in an object's local space, with its intended steering
 * role: function, translation or rotation mode, side and sign. GetRay maps the local origin and
 * direction through a transform into a world-space Ray. RenderRay draws that ray with
 * Debug.DrawRay, coloured by sign, side and the public collision flag, then adds marks that show
 * its function.
 */
using UnityEngine;

[System.Serializable]
public class ObstacleRay 
{
     [SerializeField] private Vector3 origin = Vector3.zero;
     [SerializeField] private Vector3 direction = Vector3.zero;
     /// <summary>
     /// Used only when drawing: the ray is drawn dst long and the function marks start at 75% of
     /// it.
     /// </summary>
     [SerializeField] private float dst = 0.0f;

     [SerializeField] private RayCastFunction function = RayCastFunction.none;

     [Header("==== If is in Translation Mode ====")]
     [SerializeField] private RayTranslationMode translation = RayTranslationMode.none;

     [Header("===== If is in Rotation Mode =====")]
     [SerializeField] private RayRotationMode rotation = RayRotationMode.none;
     [SerializeField] private RaySide side = RaySide.Middle;

     [Header("===================================")]
     [SerializeField, Space(5)] private bool isPositiveWay = false;

     [Header("===================================")]
     [SerializeField, Space(5)] private bool debugRender = false;

     public Vector3 Origin {
          get { return origin; }
     }

     public Vector3 Direction {
          get { return direction; }
     }

     public float Dst {
          get { return dst; }
     }

     public bool IsPositiveWay {
          get { return isPositiveWay; }
     }

     public RaySide Side {
          get { return side; }
     }

     public bool DebugRender {
          get { return debugRender; }
     }

     /// <summary>
     /// Read here only for colouring: when true, the ray is drawn magenta in place of its sign and
     /// side colour.
     /// </summary>
     public bool collision = false;

     public RayCastFunction Function {
          get { return function; }
     }

     public RayTranslationMode Translation {
          get { return translation; }
     }

     public RayRotationMode Rotation {
          get { return rotation; }
     }


     public Ray GetRay(Transform gameObject)
     {
          // Unity converts the Vector3 to a Vector4 with w = 0, so the matrix rotates and scales
          // without translating, and position is added separately. Example: an unrotated,
          // unit-scale object at (10,0,0) with origin (0,1,0) gives a ray starting at (10,1,0).
          Vector3 _pos = gameObject.localToWorldMatrix * Origin;
          Vector3 _dir = gameObject.localToWorldMatrix * Direction;
          // The Ray constructor normalises _dir, so only its direction matters.
          return new Ray(_pos + gameObject.position, _dir);
     }

     public void RenderRay(Transform gameObjectFrom)
     {
          Ray ray = GetRay(gameObjectFrom);

          Color color = Color.black;

          // Red marks the positive way and blue the other. Green is then added by side: 0.75 for
          // Positive, 0.25 for Negative and 0.5 for Middle, so a positive-way Positive ray draws
          // as (1, 0.75, 0).
          if (isPositiveWay)
               color += Color.red;
          else
               color += Color.blue;

          if (!collision)
          {
               switch (side)
               {
                    case RaySide.Positive:
                         color += Color.green / 2 + Color.green / 4;
                         break;

                    case RaySide.Negative:
                         color += Color.green / 2 - Color.green / 4;
                         break;

                    case RaySide.Middle:
                         color += Color.green / 2;
                         break;
               }
          }
          else
               color = Color.magenta;

          Debug.DrawRay(ray.origin, ray.direction * dst, color);

          // With RayCastFunction.none, only the main ray is drawn.
          switch (function)
          {
               case RayCastFunction.Translation:
                    // sin and cos of 30 degrees are 0.5 and about 0.866. The four spokes fan out
                    // along world ±X and ±Z from the 75% point, and their y component scales with
                    // the ray's own y, so a horizontal ray gets flat spokes.
                    float sin = Mathf.Sin(Mathf.PI / 6);
                    float cos = Mathf.Cos(Mathf.PI / 6);
                    Vector3 vect = new Vector3(0, cos * ray.direction.y, sin);
                    Debug.DrawRay(ray.origin + ray.direction * dst * 0.75f, vect, color);

                    vect = new Vector3(0, cos * ray.direction.y, -sin);
                    Debug.DrawRay(ray.origin + ray.direction * dst * 0.75f, vect, color);

                    vect = new Vector3(sin, cos * ray.direction.y, 0);
                    Debug.DrawRay(ray.origin + ray.direction * dst * 0.75f, vect, color);

                    vect = new Vector3(-sin, cos * ray.direction.y, 0);
                    Debug.DrawRay(ray.origin + ray.direction * dst * 0.75f, vect, color);
                    break;

               case RayCastFunction.Rotation:
                    // A Middle side leaves this vector at zero, so the cross product is zero and
                    // the rotation arrow has no length.
                    Vector3 vertical = Vector3.zero;

                    switch (rotation)
                    {
                         case RayRotationMode.pitch:
                              switch (side)
                              {
                                   case RaySide.Positive:
                                        vertical = -gameObjectFrom.right;
                                        break;
                                   case RaySide.Negative:
                                        vertical = gameObjectFrom.right;
                                        break;
                              }
                              break;

                         case RayRotationMode.yaw:
                              switch (side)
                              {
                                   case RaySide.Positive:
                                        vertical = -gameObjectFrom.up;
                                        break;
                                   case RaySide.Negative:
                                        vertical = gameObjectFrom.up;
                                        break;
                              }
                              break;

                         case RayRotationMode.roll:
                              switch (side)
                              {
                                   case RaySide.Positive:
                                        vertical = -gameObjectFrom.forward;
                                        break;
                                   case RaySide.Negative:
                                        vertical = gameObjectFrom.forward;
                                        break;
                              }
                              break;
                    }

                    // The cross product gives an arrow perpendicular to the ray, and a Positive
                    // side flips it. Example: for a ray along +Z with yaw Positive, the axis is
                    // (0,-1,0), and Cross((0,0,1),(0,-1,0)) = (1,0,0), an arrow toward +X.
                    vertical = Vector3.Cross(ray.direction, vertical);

                    Debug.DrawRay(ray.origin + ray.direction * dst * 0.75f, vertical * 1.5f, color);
                    break;
          }
     }
}
