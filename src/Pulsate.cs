/*
 * Makes an object breathe by adding a sine wave to the scale it had at Start; the scale swings by
 * up to magnitude either way, and frequency 1 gives one cycle about every 6.3 seconds.
 */
using UnityEngine;

public class Pulsate : MonoBehaviour {

    //============================================================================
    // Member Variables
    //============================================================================
    public float frequency = 1f;
    public float magnitude = 1f;

    private Vector2 kScale;


    //============================================================================
    // Life Cycle Events
    //============================================================================
    private void Start()
    {
        kScale = this.transform.localScale;
    }

    private void Update()
    {
        transform.localScale = kScale + Vector2.one * Mathf.Sin(Time.time * frequency) * magnitude;
    }

}
