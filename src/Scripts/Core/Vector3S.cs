/*
 * A serializable copy of a Vector3's three floats, turned back into a Vector3 by V3.
 */
using System;
using UnityEngine;

[Serializable]
public struct Vector3S
{
	public float x;
	public float y;
	public float z;

	public Vector3S(Vector3 v)
	{
		x = v.x;
		y = v.y;
		z = v.z;
	}

	public Vector3 V3
	{
		get { return new Vector3(x, y, z); }
	}
}
