/*
 * Calibration page for one test: opening it refills every result row and makes this test the one
 * being edited, while closing it only hides it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CalibrationTest : MonoBehaviour {
  public Text Name;
  public List<CalibrationResult> Results;

  public void Open(bool toOpen) {
    if (toOpen) {
      for (int i = 0; i < Results.Count; i++) {
        Results[i].SetMarks(Name.text);
      }
      CalibretionSettings.Instance.Test = Name.text;
    }
    gameObject.SetActive(toOpen);
  }
}
