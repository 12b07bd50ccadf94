/*
 * One calibration row: it fills its input fields with the stored values for its result name under
 * a test, and it can select that result for editing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CalibrationResult : MonoBehaviour {
  public Text Name;
  public List<InputField> Marks;

  public void SetMarks(string test) {
    List<float> marks = CalibrationMarks.Instance.GetMarks(test, Name.text);
    for (int i = 0; i < marks.Count; i++) {
      Marks[i].text = marks[i].ToString();
    }
  }

  public void SetResult() {
    CalibretionSettings.Instance.Result = Name.text;
  }
}
