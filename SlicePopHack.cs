/*
 * ApplyHack adds this component, which saves the rigidbody's velocity and rotation and then makes
 * it kinematic. The next FixedUpdate makes the body dynamic again, restores both values and
 * removes the component.
 */
using UnityEngine;

public class SlicePopHack : MonoBehaviour
{
    Vector3 velocity;
    Quaternion rotation;

    public static void ApplyHack(GameObject go)
    {
        go.AddComponent<SlicePopHack>().Initialize();
    }

    void Initialize()
    {
        velocity = rigidbody.velocity;
        rotation = rigidbody.rotation;
        rigidbody.isKinematic = true;
    }

    void FixedUpdate()
    {
        rigidbody.isKinematic = false;
        rigidbody.velocity = velocity;
        rigidbody.rotation = rotation;
        enabled = false;
        GameObject.Destroy(this);
    }
}
