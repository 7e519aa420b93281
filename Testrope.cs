using UnityEngine;

public class Testrope : MonoBehaviour
{
    private UltimateRope ropez;
    // Start is called before the first frame update
    void Start()
    {
        ropez = GetComponent<UltimateRope>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButton(0))
        {

            // The 0.1 step is applied every frame, so rope speed follows the frame rate.
            ropez.ExtendRope(UltimateRope.ERopeExtensionMode.LinearExtensionIncrement, 0.1f);
        }
        // With both buttons held, +0.1 then -0.1 apply in the same frame.
        if (Input.GetMouseButton(1))
        {
            ropez.ExtendRope(UltimateRope.ERopeExtensionMode.LinearExtensionIncrement, -0.1f);
        }
    }
}
