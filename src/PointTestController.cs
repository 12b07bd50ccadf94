/*
 * Holds the Lahy test's control points, the sprites for passed and unpassed points, and its two
 * mark arrays. Awake publishes Instance, and Start replaces the marks with the calibrated ones
 * when a CalibrationMarks instance exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class PointTestController : MonoBehaviour {
  public static PointTestController Instance;

  public List<ControlPoint> ControlPoints;
  public List<ControlPoint> TutorialControlPoints;
  public Sprite PassedImg;
  public Sprite NotPassedImg;
  public float[] PrecisionMarks;
  public float[] ReactionMarks;

  private void Awake() {
    Instance = this;
  }

  /// <summary>
  /// Without CalibrationMarks, the arrays keep whatever was assigned before, which is nothing in
  /// the built scenes.
  /// </summary>
  private void Start() {
    if (CalibrationMarks.Instance) {
      PrecisionMarks = CalibrationMarks.Instance.GetMarks("Lahy", "Precision").ToArray();
      ReactionMarks = CalibrationMarks.Instance.GetMarks("Lahy", "Reaction").ToArray();
    }
  }
}
