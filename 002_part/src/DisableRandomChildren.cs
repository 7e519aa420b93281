using UnityEngine;

/// <summary>
/// Disables random children at Awake until only numberOfLeftActive of them are still active.
/// </summary>
public class DisableRandomChildren : MonoBehaviour {

	public int numberOfLeftActive = 1;

	void Awake () {
		int n = this.gameObject.transform.childCount;
		// This cap stops the loop when too few active children remain, for example when some start
		// inactive.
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
