/*
 * Checkpoint on the point-test path. It counts as passed only when it is left after the previous
 * checkpoint in the same main or tutorial list was passed, so the points must be cleared in order.
 */
using UnityEngine;

public class ControlPoint : MonoBehaviour {
  public bool Passed;
  public int index;
  public SpriteRenderer Img;
  public bool IsTutorial;

  private void OnTriggerExit2D(Collider2D collision) {
    if (!IsTutorial && (index == 0 || index > 0 && PointTestController.Instance.ControlPoints[index - 1].Passed) || IsTutorial && (index == 0 || index > 0 && PointTestController.Instance.TutorialControlPoints[index - 1].Passed)) {
      Passed = true;
      Img.sprite = PointTestController.Instance.PassedImg;
    }
  }

  public void Reset() {
    Passed = false;
    Img.sprite = PointTestController.Instance.NotPassedImg;
  }
}
