using UnityEngine;

/// <summary>
/// Holds mark thresholds for the car test, reached through Instance.
/// </summary>
public class CarsTestController : MonoBehaviour {
  public static CarsTestController Instance;

  public float[] PrecisionMarks;
  public float[] ReactionMarks;

  private void Awake() {
    Instance = this;
  }
}
