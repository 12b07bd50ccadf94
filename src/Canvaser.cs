/*
 * Scene-wide UI hub reached through the static Instance. It routes the Cancel button to closing
 * the top overlay or asking to quit, resets the car sliders, loads scenes and opens the credit
 * purchase page. On quit it records in "PowerOnQuit" either a deliberate exit or the battery
 * level, and MainMenu reads that value to detect an interrupted test.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Canvaser : MonoBehaviour {
  public static Canvaser Instance;
  public ResultPanel Result;
  public GameObject QuitPanel;
  public Slider LeftSlider;
  public Slider RightSlider;
  public MainMenu MenuPanel;
  public Login LoginPanel;
  public Text Missed;
  public bool WasPaused;
  public GameObject TestsResult;
  public GameObject Calibration;
  private bool UserClosedApp;
  public string TestName;
  public Text IP;
  public GameObject IosBackButton;
  public TestsResults testsResults;

  private void Awake() {
    Instance = this;
    if (IosBackButton) {
      IosBackButton.SetActive(false);
    }
  }

  public void Quit() {
    if (SceneManager.GetActiveScene().name == "Start") {
      UserClosedApp = true;
      Application.Quit();
    } else {
      // A stored result of 0 means the test was left before finishing, so it becomes -1, which
      // ChatServer.ResultToString maps to "NON FINI".
      if (PlayerPrefs.GetInt(TestName + "Result") == 0) {
        PlayerPrefs.SetInt(TestName + "Result", -1);
      }
      SceneManager.LoadScene("Start");
    }
  }

  void Update () {
    if (Input.GetButtonDown("Cancel")) {
      Back();
    }
  }

  public void CloseTestsResults() {
    TestsResult.SetActive(false);
    MenuPanel.SetButtons();
  }

  public void Back() {
    // Overlays close in priority order: test results first, then calibration, and only when
    // neither is open does the quit panel appear.
    if (TestsResult && TestsResult.activeInHierarchy) {
      CloseTestsResults();
    } else if (Calibration && Calibration.activeInHierarchy) {
      Calibration.SetActive(false);
    } else {
      QuitPanel.SetActive(true);
    }
  }

  public void ResetSliders() {
    LeftSlider.value = 0.5f;
    RightSlider.value = 0.5f;
  }

  public void NextTest() {
    // Relies on the test scenes following each other in build order.
    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
  }

  public void OpenMenu() {
    SceneManager.LoadScene("Start");
  }

  public void BuyCredits() {
    RequestManager.Instance.ToWeb = true;
    Application.OpenURL("http://credits-portal.example/site/start?email=" + Uri.EscapeDataString(PlayerPrefs.GetString("Email")) + "&name=" + Uri.EscapeDataString(PlayerPrefs.GetString("Name")));
  }

  private void OnApplicationQuit() {
    if (UserClosedApp) {
      // 1 marks a deliberate exit; otherwise the battery level is stored, and MainMenu treats a
      // value below 0.01 as the app dying during a test.
      PlayerPrefs.SetFloat("PowerOnQuit", 1);
    } else {
      PlayerPrefs.SetFloat("PowerOnQuit", SystemInfo.batteryLevel);
    }
  }
}
