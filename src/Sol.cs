/*
 * Grows or shrinks the health overlay toward the star's health fraction, closing about five times
 * deltaTime of the gap each frame; at 50 of 100 health it settles at half scale.
 */
using UnityEngine;

public class Sol : Pawn {

    //============================================================================
    // Member Variables
    //============================================================================
    public Transform healthOverlay;

    //============================================================================
    // Life Cycle Events
    //============================================================================
    private void Update()
    {
        healthOverlay.localScale = Vector3.Lerp(healthOverlay.localScale, Vector3.one * (health/maxHealth), Time.deltaTime*5f);
    }

}
