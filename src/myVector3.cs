/*
 * Holds three double-precision coordinates, unlike UnityEngine.Vector3's single-precision floats.
 */
using UnityEngine;

public struct myVector3
{
    public double x;
    public double y;
    public double z;
}
