/*
 * Sets off every ExplosiveCharge in the scene one after another, 0.5 seconds apart.
 */
using UnityEngine;

public class ChargesDetonator : MonoBehaviour {

    ExplosiveCharge[] charges;
    bool isDetonated;
    float nextDetonationTime;
    int currentIndex;
    float detonationDelay = 0.5f;

    void OnDetonate() {
        // A second call is ignored until the sequence has finished.
        if(isDetonated == false) {
            currentIndex = 0;
            isDetonated = true;
            nextDetonationTime = Time.time + detonationDelay;
            charges = FindObjectsOfType(typeof(ExplosiveCharge)) as ExplosiveCharge[];
        }
    }

    void Update() {
        if(isDetonated == true && nextDetonationTime < Time.time) {
            nextDetonationTime = Time.time + detonationDelay;
            // With 3 charges they fire at +0.5, +1.0 and +1.5 s, and the flag clears at +2.0 s.
            if(currentIndex < charges.Length) {
                charges[currentIndex].OnDetonate();
                currentIndex++;
            }
            else {
                isDetonated = false;
            }
        }
    }
}
