/*
 * Turns a finished test's measures into a grade, shows it, stores it in PlayerPrefs under the test
 * name plus "Result", and sends it through the chat server. Voiture and Lahy each get a precision
 * grade and a reaction grade, and the lower of the two is kept.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ResultPanel : MonoBehaviour {
  public Text Result;

  /// <summary>
  /// Lower values are better: each mark that the value does not exceed raises the grade by one.
  /// </summary>
  public static int Grade(float value, float[] marks) {
    // With marks {0.3, 0.5, 0.8} and a value of 0.4, the value is at or below two marks, so the
    // grade is 3. A value above every mark gives 1, so grades run from 1 to the number of marks
    // plus one.
    return 1 + marks.Count(mark => value <= mark);
  }

  public void ShowChronoscope() {
    SoundTestController test = SoundTestController.Instance;
    // Average throws if Reactions is empty.
    Show(Grade(test.Reactions.Average(), test.ReactionMarks));
  }

  public void ShowVcm() {
    ObjectsTestController test = ObjectsTestController.Instance;
    Show(Grade(test.WrongAnswers, test.PrecisionMarks));
  }

  public void ShowVoiture() {
    CarsTestController test = CarsTestController.Instance;
    Show(Mathf.Min(Grade(test.Missed, test.PrecisionMarks), Grade(test.Reactions.Average(), test.ReactionMarks)));
  }

  public void ShowLahy() {
    PointTestController test = PointTestController.Instance;
    Show(Mathf.Min(Grade(PointPath.Instance.OffPathTime, test.PrecisionMarks), Grade(PointPath.Instance.Reaction, test.ReactionMarks)));
  }

  private void Show(int grade) {
    gameObject.SetActive(true);
    PlayerPrefs.SetInt(Canvaser.Instance.TestName + "Result", grade);
    Result.text = ChatServer.Instance.ResultToString(grade);
    ChatServer.Instance.SendResult(Canvaser.Instance.TestName, grade);
  }
}
