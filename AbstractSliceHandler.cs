/*
 * Base component with overridable slice hooks: by default handleSlice does nothing and
 * cloneAlternate returns true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractSliceHandler : MonoBehaviour {

    public virtual void handleSlice(GameObject[] results){}
    
    public virtual bool cloneAlternate(Dictionary<String, bool> hierarchyPresence){ return true; }
}
