/*
 * Shows a countdown from 3 to 0 in one-second steps, then starts the test that belongs to the
 * active scene and hides itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CountdownPanel : MonoBehaviour {
  public Text Counter;
  private int counter;
  private WaitForSeconds sec = new WaitForSeconds(1f);
  
  public void Show() {
    gameObject.SetActive(true);
    counter = 3;
    Counter.text = counter.ToString();
    StartCoroutine(Countdown());
  }

  private IEnumerator Countdown() {
    while (counter > 0) {
      yield return sec;
      counter--;
      Counter.text = counter.ToString();
    }
    // The scene name picks the starter: Cars restarts the car test, Sound the sound test, Objects
    // opens the first object task and Point starts the path; any other scene starts nothing.
    if (SceneManager.GetActiveScene().name == "Cars") {
      CarsTestController.Instance.Restart();
    } else if (SceneManager.GetActiveScene().name == "Sound") {
      SoundTestController.Instance.Restart();
    } else if (SceneManager.GetActiveScene().name == "Objects") {
      ObjectsTestController.Instance.OpenNextTask();
    } else if (SceneManager.GetActiveScene().name == "Point") {
      PointPath.Instance.StartTest();
    }
    gameObject.SetActive(false);
  }
}
