/*
 * On a left click, casts a ray from the main camera against this object's own collider only, up to
 * 100 units. On a hit, it passes the hit point, duration and radius to the ForceShieldController
 * on the same object.
 */
using UnityEngine;

public class ForceShieldSample : MonoBehaviour
{
    private ForceShieldController _forceShieldController;
    private Camera _camera;
    private Collider _collider;

    [SerializeField] private float _radius = 1f;
    [SerializeField] private float _duration = .5f;

    private void Awake()
    {
        _forceShieldController = GetComponent<ForceShieldController>();
        _collider = GetComponent<Collider>();
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Camera.main is looked up again on each click rather than being cached in Awake.
            _camera = Camera.main;
            Ray ray = _camera.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;

            if (_collider.Raycast(ray, out hit, 100f))
            {
                _forceShieldController.AddHit(hit.point, _duration, _radius);
            }
        }
    }
}
