using UnityEngine;

/// <summary>
/// Disables random children at Awake until only numberOfLeftActive of them are still active.
/// </summary>
public class DisableRandomChildren : MonoBehaviour {

	public int numberOfLeftActive = 1;

	void Awake () {
		// Only the children that are active count.
		int n = 0;
		for(int i = 0; i < this.gameObject.transform.childCount; i++) if(this.gameObject.transform.GetChild(i).gameObject.activeSelf) n++;
		// This cap stops the loop should the random picks keep missing the active children.
		int loopCheck = 10000;
		while(n > numberOfLeftActive){
			int r = Random.Range(0, this.gameObject.transform.childCount);
			if(this.gameObject.transform.GetChild(r).gameObject.activeSelf){
				this.gameObject.transform.GetChild(r).gameObject.SetActive(false);
				n--;
			}
			loopCheck--;
			if(loopCheck < 0){
				Debug.Log("endless loop");
				break;
			}
		}
	}

	
	// Update is called once per frame
	void Update () {
	
	}
}
