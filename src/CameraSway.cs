/*
 * Moves the camera back and forth between its start and the start plus the displacement, easing on
 * every axis with SmoothStep. One leg takes swayDuration seconds, so the default 5 gives a
 * 10-second round trip.
 */
using UnityEngine;

public class CameraSway : MonoBehaviour
{
    private Vector3 initialPos;
    private Vector3 swayPos;
    public float swayDuration = 5f;
    public float displacementX;
    public float displacementY = 2f;
    public float displacementZ;
    public float current;
    bool dir;
    // Start is called before the first frame update
    void Start()
    {
        initialPos = this.gameObject.transform.position;
        swayPos = initialPos + new Vector3(displacementX, displacementY, displacementZ);
    }

    // Update is called once per frame
    void Update()
    {
        // dir starts false, so the first frame clamps current at 0 and turns toward swayPos.
        if (dir)
        {
            current += Time.deltaTime / swayDuration;

            if(current > 1.0f)
            {
                current = 1.0f;
                dir = false;
            }
        }
        else
        {
            current -= Time.deltaTime / swayDuration;

            if (current < 0.0f)
            {
                current = 0.0f;
                dir = true;
            }
        }

        this.gameObject.transform.position = new Vector3(Mathf.SmoothStep(initialPos.x, swayPos.x, current), Mathf.SmoothStep(initialPos.y, swayPos.y, current), Mathf.SmoothStep(initialPos.z, swayPos.z, current));
    }
}
