/*
 * Shows the bin's Volume in a TextMesh each frame, if one is assigned.
 */
using UnityEngine;

public class DiggableDirtBinDebug : MonoBehaviour {

	public DiggableDirtBin dirtBin;
	public TextMesh volumeText;

	void Update () {
		if (volumeText != null) {
			volumeText.text = string.Format ("Volume = {0}", dirtBin.Volume);
		}
	}
}
