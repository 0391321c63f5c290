using UnityEngine;

public class StoreBulletRotate : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        Rotate();
    }
    void Rotate()
    {
        // Turns 30 degrees about its own forward axis each frame, so the speed follows the frame
        // rate.
        transform.RotateAround(transform.position, transform.forward, 30);
    }
}
