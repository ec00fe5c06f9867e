/*
 * A Pawn that adds an array of shell objects and shell size values.
 */
using UnityEngine;

public class TurretOrb : Pawn
{

    public GameObject[] shells;
    public float[] shellSize = new float[] { 4, 3, 2, 1};

}
