/*
 * Left-clicking casts a ray from this camera up to 100 units. On a hit it drops the carried load
 * at the hit point, or digs there when nothing is carried and keeps the amount Dig returns as the
 * new load.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ClickDigger : MonoBehaviour
{
    public float load;
    public float radius = 0.2f;


    void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            var ray = camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if(Physics.Raycast(ray, out hit, 100.0f))
            {
                var pt = hit.point;
                if(load > 0)
                {
                    // A false result leaves load unchanged, so the next click tries to drop again.
                    var fits = DiggableMultiplexor.Instance.Drop(pt, load);
                    if(fits)
                    {
                        load = 0;
                    }
                }else
                {
                    load = DiggableMultiplexor.Instance.Dig(pt, radius);
                }
            }
        }
    }
}
