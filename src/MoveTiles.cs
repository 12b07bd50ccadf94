/*
 * Scrolls the road tiles toward -z while the car test is Moving, stepping once per
 * CarsTestController.delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoveTiles : MonoBehaviour {
  public List<Transform> Tiles;
  public float TilesSpeed;
  
  public void Restart() {
    StartCoroutine(MoveRoad());
  }

  private IEnumerator MoveRoad() {
    while (CarsTestController.Instance.Moving) {
      yield return CarsTestController.Instance.delay;
      Move();
    }
  }

  private void Move() {
    for (int i = 0; i < Tiles.Count; i++) {
      Tiles[i].position += TilesSpeed * Vector3.back * Time.deltaTime;
    }

    // The last tile in the list is the rearmost; once it reaches z -10 it jumps 20 forward and
    // moves to the front of the list, e.g. from -10 to 10.
    if (Tiles[Tiles.Count - 1].position.z <= -10f) {
      Tiles[Tiles.Count - 1].position += Vector3.forward * 20;
      Tiles.Insert(0, Tiles[Tiles.Count - 1]);
      Tiles.RemoveAt(Tiles.Count - 1);
    }
  }
}
