/*
 * Breaks an object apart. Smash spawns each prefab at the object's position, rotation and scale,
 * then either slices the object into pieces through TurboSlice or sends OnDestroyHandler and
 * destroys it. Start adds shatterParticle to the prefab list beforehand. shatterSpecial cuts every
 * piece along one shared random plane per step. It then passes the pieces to the Sliceable
 * component's handleSlice and to SlicePopHack.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(Sliceable))]
public class SmashKit: AbstractSliceHandler {
	public GameObject shatterParticle;
	public Object[] prefabs = new Object[0];
	public int slices = 3;
	
	public override void handleSlice(GameObject[] results) {
		foreach (GameObject r in results) {
			// Each piece's current mass is divided by the piece count. For example, a mass of 6
			// split into 3 pieces becomes 2 each.
			r.rigidbody.mass = r.rigidbody.mass/results.Length;
			r.rigidbody.constraints = RigidbodyConstraints.None;
		}
	}
	
	
	void Start()  {
		if (shatterParticle != null) {
			//adds particleEffect
			Object[] tmp = new Object[prefabs.Length + 1];
			prefabs.CopyTo(tmp, 0);
			tmp[(tmp.Length - 1)] = shatterParticle;
			// The particle now lives only in prefabs, so Smash spawns it together with the other
			// prefabs.
			shatterParticle = null;
			prefabs = tmp;
		}
	}
	
	public void Smash () {
		foreach (Object o in prefabs) {
			Transform t = transform;
			GameObject tmp = Instantiate(o, t.position, t.rotation) as GameObject;
			tmp.transform.localScale = t.localScale;
		}
		
		// When slices is zero or negative, nothing is cut. Receivers of OnDestroyHandler are
		// messaged before the object is destroyed.
		if (slices > 0) {
			rigidbody.isKinematic = false;
			rigidbody.useGravity = true;
			shatterSpecial(slices);			
		} else {
			gameObject.SendMessage("OnDestroyHandler", SendMessageOptions.DontRequireReceiver);
			Destroy(this.gameObject);
			GuiController.RaportDestruction();
		}
	}
	
	
	public static void Smash(GameObject go) {
		SmashKit sk = go.GetComponent<SmashKit>();
		if (sk == null) {
			// Any GameObject can be smashed. Because of RequireComponent, Unity also adds a
			// Sliceable when it adds this component.
			sk = go.AddComponent<SmashKit>();
		}
		sk.Smash();
	}
	
	private GameObject[] shatterSpecial(int steps) {
		Sliceable sl = gameObject.GetComponent<Sliceable>();
		List<GameObject> all = new List<GameObject>();
		all.Add(gameObject);
		List<GameObject> results = all;
		
		for (int i = 0; i < steps; i++) {
			results = new List<GameObject>(all.Count*2);
			// The z part is kept to ±0.1, so the cut normals lie close to the XY plane.
			Vector3 normal = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-0.1f, 0.1f));
			
			foreach (GameObject g in all) {
				// Each piece is replaced by the results of its split. With three steps this can
				// give up to 8 pieces.
				results.AddRange(TurboSlice.instance._splitByPlane(g, normal, true, false));
			}
			all = results;
		}
		
		GameObject[] final = results.ToArray();
		
		if (sl != null) {
			sl.handleSlice(final);
		}
		
		foreach (GameObject f in final) {
			SlicePopHack.ApplyHack(f);
		}
		
		return final;
	}
}
