/*
 * Spins a UI element around its Z axis at speed degrees per second. Left rotates by a positive
 * angle and Right by a negative one; for example, 150 at 60 fps turns 2.5 degrees per frame.
 */
using UnityEngine;

public class SP_RotateImageUi : MonoBehaviour
{
    enum Direction
    {
        Left,
        Right
    }

    [SerializeField] private float speed = 150f;

    [SerializeField] private Direction direction;


    // Update is called once per frame
    private void Update()
    {
        if (direction == Direction.Left)
        {
            GetComponent<RectTransform>().Rotate(Vector3.forward, speed * Time.deltaTime);
        }
        else
        {
            GetComponent<RectTransform>().Rotate(Vector3.forward, -speed * Time.deltaTime);
        }
    }
}
