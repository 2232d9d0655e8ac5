/*
 * Pulses a GameObject's local scale between its starting scale and that scale plus a fixed offset.
 * It moves a blend factor from 0 to 1 and back, spending swayDuration seconds on each leg.
 */
using UnityEngine;

public class Sponge : MonoBehaviour {

    private Vector3 initialPos;
    private Vector3 swayPos;
    public float displacementX, displacementZ;

    public float swayDuration = 5f;
    public float displacementY = 1f;
    public bool randomCurrent;

    public float current;
    private bool dir;

    void Start() {
        if (randomCurrent) {
            current = Random.Range(0f, 1f);
        }

        // Both vectors hold scales, not positions; swayPos is the scale reached when current is 1.
        initialPos = gameObject.transform.localScale;
        swayPos = initialPos + new Vector3(displacementX, displacementY, displacementZ);
    }

    // Update is called once per frame
    void Update() {
        // Clamping at 0 or 1 flips the direction, so with swayDuration 5 one full grow-and-shrink
        // cycle takes 10 seconds.
        if (dir == true) {
            current += Time.deltaTime / swayDuration;
            if (current > 1) {
                current = 1;
                dir = false;
            } 
        }
        else {
            current -= Time.deltaTime / swayDuration;
            if (current < 0) {
                current = 0;
                dir = true;
            }
        }

        gameObject.transform.localScale = new Vector3(Mathf.Lerp(initialPos.x, swayPos.x, current), 
                                          Mathf.Lerp(initialPos.y, swayPos.y, current),
                                          Mathf.Lerp(initialPos.z, swayPos.z, current));
    }
}
