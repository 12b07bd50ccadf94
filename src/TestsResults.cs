using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The summary of the four results, in the order Chronoscope, VCM, Voiture, Lahy.
/// </summary>
public class TestsResults : MonoBehaviour {
  public List<Text> Results;
  private readonly string[] tests = { "Chronoscope", "VCM", "Voiture", "Lahy" };

  public bool HasConclusion() {
    foreach (string test in tests) {
      if (PlayerPrefs.GetInt(test + "Result") == 0) {
        return false;
      }
    }
    return true;
  }

  private void OnEnable() {
    for (int i = 0; i < tests.Length; i++) {
      Results[i].text = ChatServer.Instance.ResultToString(tests[i] + "Result");
    }
    PlayerPrefs.SetInt("ResultShown", 1);
  }
}
