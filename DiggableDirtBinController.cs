/*
 * Collects spill amounts that the attached DiggableDirtBin reports for one chosen rim and passes
 * them on through Callback. Start subscribes to the bin's OnSpill event and adds a logging
 * handler. Each frame, Update sets the bin's rim states. It then sends the running total at most
 * CallbackFrequencyHz times per second, once it is above CallbackMinimum.
 */
using UnityEngine;
using System;

[RequireComponent (typeof (DiggableDirtBin))]
public class DiggableDirtBinController : MonoBehaviour {

	public DiggableDirtBin.RimIdentification OpenableRim;
	public Boolean IsOpen = false;
	public Boolean LogCallbacks = false;

	private DiggableDirtBin dirtBin;
	private float accumulation = 0f;
	private float callbackCountdown = 0f;
	
	public float CallbackFrequencyHz = 2f;
	public float CallbackMinimum = 0.01f;

	public event Action<DiggableDirtBinController, float> Callback;

	// Use this for initialization
	void Start () {
		if (dirtBin == null) {
			dirtBin = GetComponent<DiggableDirtBin>();
		}
		dirtBin.OnSpill += OnSpill;
		Callback += (arg1, arg2) => { if (LogCallbacks) {Debug.Log(String.Format ("DDBN called back with spillage of {0}", arg2));}};
	}

	void OnSpill (DiggableDirtBin source, DiggableDirtBin.RimIdentification rim, float quantity) {
		// Spills from other bins or other rims are ignored, so only the selected rim adds to the
		// total.
		if (source == dirtBin && rim == OpenableRim) {
			accumulation += quantity;
		}
	}

	void ResetCountdown () {
		// At the default 2 Hz this gives a 0.5 second wait between possible callbacks.
		callbackCountdown = 1f / CallbackFrequencyHz;
	}
	
	// Update is called once per frame
	void Update () {
		// Update dirt bin settings
		foreach (DiggableDirtBin.RimIdentification rimId in DiggableDirtBin.RimIdentifiers) {
			// Every rim is set true except OpenableRim while IsOpen. This runs every frame, so any
			// other change to RimStates is overwritten.
			dirtBin.RimStates[rimId] = (rimId != OpenableRim || ! IsOpen);
		}
		
		// Make callback if necessary
		callbackCountdown -= Time.deltaTime;
		// The countdown starts at zero, so a callback can fire on the first frame. Totals at or
		// below CallbackMinimum keep building until a later check.
		if (callbackCountdown < 0 && accumulation > CallbackMinimum) {
			if (Callback != null) {
				Callback (this, accumulation);
				// The total is cleared only after a handler has received it.
				accumulation = 0f;
			} else {
				Debug.LogError (String.Format ("DiggableDirtBinController on object {0} has no callback target assigned.", gameObject.name));
			}
		}

		// Reset the countdown
		if (callbackCountdown < 0) {
			ResetCountdown ();	
		}
	}
}
