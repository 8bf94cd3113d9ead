using UnityEngine;

/// <summary>
/// Spins its object around the Z axis.
/// </summary>
public class Rotator : MonoBehaviour
{
    float speed = 5.0f;

    // Update is called once per frame
    void Update ()
    {
        // 45 degrees per second times speed 5 gives 225 degrees per second, independent of frame
        // rate.
        transform.Rotate(new Vector3(0 , 0, 45) * Time.deltaTime * speed);
    }
}
