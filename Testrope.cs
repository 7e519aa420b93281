using UnityEngine;

public class Testrope : MonoBehaviour
{
    private UltimateRope rope;
    // Start is called before the first frame update
    void Start()
    {
        rope = GetComponent<UltimateRope>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButton(0))
        {

            // The 0.1 step is applied every frame, so rope speed follows the frame rate.
            rope.ExtendRope(UltimateRope.ERopeExtensionMode.LinearExtensionIncrement, 0.1f);
        }
        // With both buttons held, +0.1 then -0.1 apply in the same frame.
        if (Input.GetMouseButton(1))
        {
            rope.ExtendRope(UltimateRope.ERopeExtensionMode.LinearExtensionIncrement, -0.1f);
        }
    }
}
