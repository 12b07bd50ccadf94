/*
 * Runs the car reaction test. Restart resets the sliders, the cars and the road scrolling, then
 * PlaceObstacles plays Rounds rounds, recording one reaction time per round and counting misses.
 * At the end it stops the roads and shows the result. Calibration values replace the inspector
 * thresholds whenever a CalibrationMarks instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarsTestController : MonoBehaviour {
  public static CarsTestController Instance;

  public float[] PrecisionMarks;
  public float[] ReactionMarks;
  public Vector3 CarOffset;
  public bool Moving;
  /// <summary>
  /// Shared wait step used by every MoveTiles coroutine while Moving is true.
  /// </summary>
  public WaitForSeconds delay = new WaitForSeconds(0.02f);
  public List<Car> Cars;
  public List<Transform> Obstacles;
  public List<MoveTiles> Roads;
  public int Rounds = 5;
  public float TimeToReact = 2f;
  public float CarWidth = 1f;
  public int Missed;
  public List<float> Reactions = new List<float>();

  private void Awake() {
    Instance = this;
  }

  private void Start() {
    if (CalibrationMarks.Instance) {
      PrecisionMarks = CalibrationMarks.Instance.GetMarks("Voiture", "Precision").ToArray();
      ReactionMarks = CalibrationMarks.Instance.GetMarks("Voiture", "Reaction").ToArray();
    }
  }

  public void Restart() {
    Canvaser.Instance.ResetSliders();
    for (int i = 0; i < Cars.Count; i++) {
      Cars[i].Set();
    }
    // Must be set before the roads restart, because their loop exits as soon as Moving is false.
    Moving = true;
    for (int i = 0; i < Roads.Count; i++) {
      Roads[i].Restart();
    }
    Missed = 0;
    Reactions.Clear();
    StartCoroutine(PlaceObstacles());
  }

  /// <summary>
  /// Each round puts an obstacle before one car at its x. The car must be slid clear within
  /// TimeToReact, or it is Missed and TimeToReact counts as its reaction.
  /// </summary>
  private IEnumerator PlaceObstacles() {
    for (int i = 0; i < Rounds; i++) {
      yield return new WaitForSeconds(Random.Range(1f, 3f));
      // Integer Random.Range excludes its upper bound, so side is a valid car index; Obstacles
      // must line up with Cars by index.
      int side = Random.Range(0, Cars.Count);
      Transform car = Cars[side].transform;
      Transform obstacle = Obstacles[side];
      obstacle.position = new Vector3(car.position.x, obstacle.position.y, obstacle.position.z);
      obstacle.gameObject.SetActive(true);
      float shown = Time.time;
      // Example: a car cleared after 0.8 s records 0.8, while one still blocked records
      // TimeToReact, 2 s by default.
      while (Mathf.Abs(car.position.x - obstacle.position.x) < CarWidth && Time.time - shown < TimeToReact) {
        yield return null;
      }
      if (Mathf.Abs(car.position.x - obstacle.position.x) < CarWidth) {
        Missed++;
        Canvaser.Instance.Missed.text = Missed.ToString();
        Reactions.Add(TimeToReact);
      } else {
        Reactions.Add(Time.time - shown);
      }
      obstacle.gameObject.SetActive(false);
    }
    // Clearing Moving ends the road coroutines.
    Moving = false;
    Canvaser.Instance.Result.ShowVoiture();
  }
}
