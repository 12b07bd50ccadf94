/*
 * Holds a lane's x limits as (min, max) and the starting position of its car.
 */
using UnityEngine;

public class Road : MonoBehaviour {
  public Vector2 Borders;
  public Vector3 StartPosition;
}
