/*
 * Holds the test, result and index that select which stored calibration value the edit callbacks
 * overwrite, and opens the first test page at start.
 */
using System.Collections.Generic;
using UnityEngine;

public class CalibretionSettings : MonoBehaviour {
  public static CalibretionSettings Instance;
  public string Test;
  public string Result;
  public int Index;
  public List<CalibrationTest> Tests;

  private void Awake() {
    Instance = this;
  }

  void Start () {
    Tests[0].Open(true);
  }
  
  public void SetMark(float val) {
    CalibrationMarks.Instance.SetMark(Test, Result, Index, val);
  }

  public void SetMarkString(string val) {
    // float.Parse throws FormatException on text that is not a number.
    SetMark(float.Parse(val));
  }

  public void SetIndex(int ind) {
    Index = ind;
  }
}
