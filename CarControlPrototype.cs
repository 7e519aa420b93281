/*
 * Empty behaviour: its Start and Update contain no code.
 */
using UnityEngine;

public class CarControlPrototype : MonoBehaviour {
    void Start() {

    }

    void Update() {

    }
}
