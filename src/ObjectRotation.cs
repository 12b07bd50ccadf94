/*
 * Spins the object each frame by X, Y and Z degrees per second.
 */
using UnityEngine;

public class ObjectRotation : MonoBehaviour {
  public float X;
  public float Y;
  public float Z;
  void Update () {
    transform.Rotate(new Vector3(X, Y, Z) * Time.deltaTime);
  }
}
