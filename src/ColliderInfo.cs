/*
 * Serializable record pairing a game object with a 2D position and a box collider.
 */
using System;
using UnityEngine;

[Serializable]
public class ColliderInfo
{
	public GameObject go;

	public Vector2 pos;

	public BoxCollider2D collider;
}
