/*
 * Runs the object recognition test as a series of timed tasks. OpenNextTask picks a random
 * remaining task. CloseTask shows a warning, shows the task for TimeToShowTask seconds, hides it
 * and opens the answer toggles with AnswerTimer running. Answer scores the five yes/no properties
 * against the task, removes it and moves on; once TasksToShow reaches zero, the result is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ObjectsTestController : MonoBehaviour {
  public static ObjectsTestController Instance;

  public List<Task> Tasks;
  public int TasksToShow = 5;
  private int currentTaskIndex;
  public float TimeToShowTask = 3f;
  public float TimeToAnswer = 15f;
  private WaitForSeconds delay;

  public Text Right;
  public Text Wrong;

  public int RightAnswers = 0;
  public int WrongAnswers = 0;

  public Image TaskBG;

  public bool TrafficLight { get; set; }
  public bool Car { get; set; }
  public bool RoadSign { get; set; }
  public bool Pedestrian { get; set; }
  public bool BicycleRider { get; set; }
  public List<Toggle> Toggles;
  public GameObject AnswerButton;
  public GameObject NextTaskButton;
  public float[] PrecisionMarks;

  public GameObject TaskCover;
  public GameObject AnswerCover;
  public GameObject PrepareWarning;
  private IEnumerator CurrentCoroutine;
  
  private void Awake() {
    Instance = this;
    // Built once here, so changes to TimeToShowTask after Awake have no effect.
    delay = new WaitForSeconds(TimeToShowTask);
  }

  private void Start() {
    if (CalibrationMarks.Instance) {
      PrecisionMarks = CalibrationMarks.Instance.GetMarks("VCM", "Precision").ToArray();
    }
  }

  public void OpenNextTask() {
    if (TasksToShow > 0) {
      TasksToShow -= 1;
      // Tasks must hold at least as many entries as remain to be shown, because each answered task
      // is removed.
      currentTaskIndex = Random.Range(0, Tasks.Count);
      for (int i = 0; i < Toggles.Count; i++) {
        Toggles[i].isOn = false;
      }
      AnswerButton.SetActive(true);
      NextTaskButton.SetActive(false);
      AnswerCover.SetActive(true);
      TaskCover.SetActive(false);
      StartCoroutine(CloseTask(currentTaskIndex));
    } else {
      Canvaser.Instance.Result.ShowVcm();
    }
  }

  private IEnumerator CloseTask(int index) {
    PrepareWarning.SetActive(true);
    yield return new WaitForSeconds(2);
    PrepareWarning.SetActive(false);
    Tasks[currentTaskIndex].gameObject.SetActive(true);
    yield return delay;
    Tasks[index].gameObject.SetActive(false);
    SetTogglesInteractable(true);
    AnswerCover.SetActive(false);
    TaskCover.SetActive(true);
    
    // Kept so that Answer can stop the timer when the user answers first.
    CurrentCoroutine = AnswerTimer();
    StartCoroutine(CurrentCoroutine);
  }

  public void SetTogglesInteractable(bool interact) {
    for (int i = 0; i < Toggles.Count; i++) {
      Toggles[i].interactable = interact;
    }
  }

  public void Reset() {
    currentTaskIndex = 0;
    WrongAnswers = 0;
    RightAnswers = 0;
    Wrong.text = "0";
    Right.text = "0";
    for (int i = 0; i < Toggles.Count; i++) {
      Toggles[i].isOn = false;
    }
    AnswerButton.SetActive(true);
    NextTaskButton.SetActive(false);
  }

  private IEnumerator AnswerTimer() {
    yield return new WaitForSeconds(TimeToAnswer);
    Answer();
  }

  public void Answer() {
    StopCoroutine(CurrentCoroutine);
    // Check yields how many of the five answers match, and the rest count as wrong, e.g. 3 right
    // adds 2 wrong.
    int right = Tasks[currentTaskIndex].Check(TrafficLight, Car, RoadSign, Pedestrian, BicycleRider);
    WrongAnswers += 5 - right;
    RightAnswers += right;
    Right.text = RightAnswers.ToString();
    Wrong.text = WrongAnswers.ToString();
    SetTogglesInteractable(false);
    // Removing the task keeps it from being shown twice in one run.
    Tasks.RemoveAt(currentTaskIndex);
    OpenNextTask();
  }
}
