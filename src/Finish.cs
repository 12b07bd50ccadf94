/*
 * Finish zone of the point path: entering it ends the main test and shows its result, or ends the
 * tutorial, once the last checkpoint of that list has been passed.
 */
using UnityEngine;

public class Finish : MonoBehaviour {
  public bool IsTutorial;

  private void OnTriggerEnter2D(Collider2D col) {
    if (!IsTutorial && PointTestController.Instance.ControlPoints[PointTestController.Instance.ControlPoints.Count - 1].Passed) {
      PointPath.Instance.Started = false;
      PointPath.Instance.SetReaction();
      Canvaser.Instance.Result.ShowLahy();
    } else if (IsTutorial && PointTestController.Instance.TutorialControlPoints[PointTestController.Instance.TutorialControlPoints.Count - 1].Passed) {
      PointPath.Instance.FinishTutorial();
    }
  }
}
