using UnityEngine;

/// <summary>
/// The point that the user leads along the path. Time off the path counts only while Started.
/// </summary>
public class PointPath : MonoBehaviour {
  public static PointPath Instance;

  public bool Started;
  public GameObject TutorialPath;
  public CountdownPanel Countdown;
  public float OffPathTime;
  public float Reaction;
  private float startTime;
  private float leftTime = -1;

  private void Awake() {
    Instance = this;
  }

  private void Update() {
    // The point follows the pointer while the button is held.
    if (Input.GetMouseButton(0)) {
      Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
      transform.position = new Vector3(pointer.x, pointer.y, transform.position.z);
    }
  }

  public void StartTest() {
    for (int i = 0; i < PointTestController.Instance.ControlPoints.Count; i++) {
      PointTestController.Instance.ControlPoints[i].Reset();
    }
    OffPathTime = 0;
    leftTime = -1;
    startTime = Time.time;
    Started = true;
  }

  public void LeftPath() {
    if (Started) {
      leftTime = Time.time;
    }
  }

  public void ReturnedToPath() {
    if (Started && leftTime >= 0) {
      OffPathTime += Time.time - leftTime;
      leftTime = -1;
    }
  }

  public void SetReaction() {
    Reaction = Time.time - startTime;
  }

  public void FinishTutorial() {
    TutorialPath.SetActive(false);
    Countdown.Show();
  }
}
