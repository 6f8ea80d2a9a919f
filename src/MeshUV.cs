/*
 * Stores three serializable 2D coordinates, a, b and c, each starting at zero.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MeshUV
{
    public Vector2 a = new Vector2();
    public Vector2 b = new Vector2();
    public Vector2 c = new Vector2();
}
