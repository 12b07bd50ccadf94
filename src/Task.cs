using UnityEngine;

/// <summary>
/// A picture of the VCM test and what it holds.
/// </summary>
public class Task : MonoBehaviour {
  public bool TrafficLight;
  public bool Car;
  public bool RoadSign;
  public bool Pedestrian;
  public bool BicycleRider;

  /// <summary>
  /// Returns how many of the five answers match the picture.
  /// </summary>
  public int Check(bool trafficLight, bool car, bool roadSign, bool pedestrian, bool bicycleRider) {
    return (trafficLight == TrafficLight ? 1 : 0) + (car == Car ? 1 : 0) + (roadSign == RoadSign ? 1 : 0)
        + (pedestrian == Pedestrian ? 1 : 0) + (bicycleRider == BicycleRider ? 1 : 0);
  }
}
