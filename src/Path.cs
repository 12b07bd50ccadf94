/*
 * Tells PointPath when a collider leaves or re-enters the path area.
 */
using UnityEngine;

public class Path : MonoBehaviour {
  private void OnTriggerExit2D(Collider2D col) {
    PointPath.Instance.LeftPath();
  }

  private void OnTriggerEnter2D(Collider2D col) {
    PointPath.Instance.ReturnedToPath();
  }
}
