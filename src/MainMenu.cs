/*
 * Main menu showing the user's name and credit count, with one button per test. Stored credits are
 * read in blocks of 1111. The remainder holds one decimal digit per test, from thousands for
 * Chronoscope down to units for Lahy, and when the remainder is not zero a zero digit disables
 * that test's button. Starting a test disables its button, passes its digit weight to
 * RequestManager and loads its scene.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {
  public Text Name;
  public Text Credits;
  public List<Button> TestButtons;
  private int unfinishedTestIndex = -1;
  public GameObject UnfinishedPanel;
  public string Platform = "Editor";

  public void OpenMenu() {
    Name.text = PlayerPrefs.GetString("Name");
    Credits.text = CreditString();
    SetButtons();
    if (unfinishedTestIndex >= 0) {
      UnfinishedPanel.SetActive(true);
    }
    Platform = "Windows";
  }

  public string CreditString() {
    if (PlayerPrefs.GetInt("Credits") == 0) {
      return "0";
    } else {
      // Rounds up to whole blocks of 1111, e.g. 2222 gives 2 and 1112 gives 2.
      int credits = PlayerPrefs.GetInt("Credits")/1111;
      if (PlayerPrefs.GetInt("Credits") % 1111 > 0) {
        credits += 1;
      }
    
      return credits.ToString();
    }
  }
  
  public void SetButtons() {
    int restCredits = PlayerPrefs.GetInt("Credits")%1111;
    if (restCredits == 0) {
      for (int i = 0; i < TestButtons.Count; i++) {
        TestButtons[i].interactable = Credits.text != "0" && !(Canvaser.Instance.testsResults.HasConclusion() && PlayerPrefs.GetInt("ResultShown", 0) == 0);
      }
    } else {
      for (int i = 0; i < TestButtons.Count; i++) {
        // Takes digit i of the remainder, e.g. 1010 leaves buttons 0 and 2 enabled and buttons 1
        // and 3 disabled.
        TestButtons[i].interactable = (int)(restCredits / (1000f / Mathf.Pow(10f, i))) % 10 != 0;
        // A disabled test whose result is still 0, after a quit that stored below 0.01 in
        // PowerOnQuit, is treated as interrupted, and OpenMenu then shows UnfinishedPanel.
        if (!TestButtons[i].interactable && PlayerPrefs.GetInt(TestNameByIndex(i) + "Result") == 0
            && PlayerPrefs.GetFloat("PowerOnQuit") < 0.01f) {
          unfinishedTestIndex = i;
        }
      }
    }
  }

  public void ActivateAllButtons() {
    for (int i = 0; i < TestButtons.Count; i++) {
      TestButtons[i].interactable = true;
    }
  }

  public void RetryUnfinishedTest(bool retry) {
    if (retry) {
      // Valid only after SetButtons has found an unfinished test and set the index.
      TestButtons[unfinishedTestIndex].onClick.Invoke();
    }
    UnfinishedPanel.SetActive(false);
  }

  private string TestNameByIndex(int index) {
    switch (index) {
      case 0:
        return "Chronoscope";
      case 1:
        return "VCM";
      case 2:
        return "Voiture";
      case 3:
        return "Lahy";
      default:
        return "";
    }
  }

  public void StartTest(int testIndex) {
    if (PlayerPrefs.GetInt("ResultShown", 0) == 1) {
      PlayerPrefs.SetInt("ResultShown", 0);
    }

    // At a block boundary every stored test result is reset to 0.
    if (PlayerPrefs.GetInt("Credits") % 1111 == 0) {
      PlayerPrefs.SetInt("ChronoscopeResult", 0);
      PlayerPrefs.SetInt("LahyResult", 0);
      PlayerPrefs.SetInt("VoitureResult", 0);
      PlayerPrefs.SetInt("VCMResult", 0);
    }
    RequestManager.Instance.PostRequest(testIndex, Platform);
  }

  public void StartChronoscope() {
    TestButtons[0].interactable = false;
    StartTest(1000);
    SceneManager.LoadScene("Sound");
  }

  public void StartVCM() {
    TestButtons[1].interactable = false;
    StartTest(100);
    SceneManager.LoadScene("Objects");
  }

  public void StartVoiture() {
    TestButtons[2].interactable = false;
    StartTest(10);
    SceneManager.LoadScene("Cars");
  }

  public void StartLahy() {
    TestButtons[3].interactable = false;
    StartTest(1);
    SceneManager.LoadScene("Point");
  }
}
