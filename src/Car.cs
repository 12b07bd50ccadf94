/*
 * Moves a car across its road: Set caches the road width from Borders, MoveCar maps a 0–1 fraction
 * onto that width, and Reset returns the car to its start.
 */
using UnityEngine;

public class Car : MonoBehaviour {
  public Road CarsRoad;
  private float distance;

  public void Set() {
    distance = CarsRoad.Borders.y - CarsRoad.Borders.x;
    Reset();
  }

  public void MoveCar(float percentage) {
    // Example: Borders (-2, 2) gives distance 4, so 0.5 puts x at 0; Set must run first or
    // distance stays 0.
    transform.position = new Vector3(CarsRoad.Borders.x + distance * percentage, transform.position.y, transform.position.z);
  }

  public void Reset() {
    transform.position = CarsRoad.StartPosition + CarsTestController.Instance.CarOffset;
  }

}
