/*
 * Runs the start scene through the host: login against the credits portal, which tests stay open
 * given the saved results, the summary, calibration marks kept in prefs, and the back and quit
 * panels.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests : Game {
  /// <summary>
  /// Whether each test's button can be pressed, in the order of Tests.
  /// </summary>
  private static bool[] Open() {
    return Tests.Select(test => Get<Button>(test).interactable).ToArray();
  }

  [Fact]
  public void KnownEmailOpensMenuAndLogOutBringsFormBack() {
    LogIn("known@test", 1111);
    Assert.False(Shown("LoginPanel"));
    Assert.Equal("1", Text("Credits"));
    Assert.Equal(new[] { true, true, true, true }, Open());
    Do("click LogOut");
    Assert.True(Shown("LoginPanel"));
  }

  [Fact]
  public void UnknownEmailIsOfferedThePurchaseSite() {
    Host.Start();
    Do("type Email new@test", "click LogIn");
    // With only the email the offer panel does not appear yet; it comes once a name is also given.
    Assert.False(Shown("GoToWebPanel"));
    Do("type Name Ann Lee", "click LogIn", "click GoToWebYes");
    // Email and name are percent-encoded in the query: @ as %40, the space as %20.
    Assert.Contains("Opened http://credits-portal.example/site/start?email=new%40test&name=Ann%20Lee", Output.ToString());
    Do("click LogIn", "click GoToWebNo");
    Assert.Equal("0", Text("Credits"));
    Assert.Equal(new[] { false, false, false, false }, Open());
  }

  [Fact]
  public void CreditsAreReadAgainAfterPurchaseAndOnNextStart() {
    LogIn("buyer@test", 1111);
    // The portal's new value shows only after BuyCredits, and the next one only after a quit and a
    // new start.
    CreditsPortal.SetCredits("buyer@test", 2222);
    Do("click BuyCredits");
    Assert.Equal("2", Text("Credits"));
    CreditsPortal.SetCredits("buyer@test", 3333);
    Application.Quit();
    Host.Start();
    Assert.Equal("3", Text("Credits"));
  }

  [Fact]
  public void CreditInProgressOpensTestsLeftAndRetriesOneCutByPowerLoss() {
    PlayerPrefs.SetFloat("PowerOnQuit", 1);
    PlayerPrefs.SetInt("ChronoscopeResult", 2);
    PlayerPrefs.SetInt("VoitureResult", 3);
    LogIn("part@test", 1111 + 101);
    // Saved results close Chronoscope and Voiture; VCM and Lahy stay open.
    Assert.Equal(new[] { false, true, false, true }, Open());
    Do("click VCM");
    Assert.Equal("Objects", SceneManager.GetActiveScene().name);
    // Starting VCM lowered the portal value from 1212 to 1112.
    Assert.Equal(1112, RequestManager.Instance.GetCredits("part@test"));
    Do("quit");
    Host.Start();
    // After the quit inside VCM, the next start offers that test again, and RetryYes reopens its
    // scene.
    Do("click RetryYes");
    Assert.Equal("Objects", SceneManager.GetActiveScene().name);
  }

  [Fact]
  public void SummaryHoldsTheMenuBackUntilSeen() {
    int[] results = { 4, 3, 1, -1 };
    for (int i = 0; i < Tests.Length; i++) {
      PlayerPrefs.SetInt(Tests[i] + "Result", results[i]);
    }
    LogIn("done@test", 1111);
    // Every test has a result, so all buttons stay closed until the summary is closed.
    Assert.Equal(new[] { false, false, false, false }, Open());
    Do("click Results");
    Assert.Equal(new[] { "ELEVE", "CORRECT", "FAIBLE", "NON FINI" }, Tests.Select(test => Text(test + "Result")));
    Do("click Close");
    Assert.Equal(new[] { true, true, true, true }, Open());
  }

  [Fact]
  public void CalibratedMarkIsKeptAcrossStartsAndAnEmptyFieldChangesNothing() {
    // The defaults load in a comma-decimal locale too.
    CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
    Host.Start();
    Do("click Calibrate", "toggle OpenVCM");
    Assert.Equal("5", Get<InputField>("VCMPrecision1").text);
    // Typing nothing hands an empty string to the field's listener, which throws FormatException;
    // the event prints it and the mark stays 6.
    Do("type VCMPrecision1 6", "type VCMPrecision1");
    Assert.Contains("FormatException", Output.ToString());
    Application.Quit();
    // With the marks cleared in memory, the next start has to read 6 back from the prefs.
    CalibrationMarks.Marks.Clear();
    Host.Start();
    Do("click Calibrate", "toggle OpenVCM");
    Assert.Equal("6", Get<InputField>("VCMPrecision1").text);
    CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
  }

  [Fact]
  public void BackClosesTheTopOverlayThenAsksToQuit() {
    Host.Start();
    Do("click Results", "click Calibrate", "back");
    Assert.True(Shown("Calibration") && !Shown("TestsResult"));
    // The second back closes calibration, the third brings up QuitPanel.
    Do("back", "back");
    Assert.False(Shown("Calibration"));
    Assert.Equal("QuitPanel", GameObject.Find("Canvaser").transform.children.Last().gameObject.name);
    Do("click QuitYes");
    Assert.Equal(1f, PlayerPrefs.GetFloat("PowerOnQuit"));
  }

  [Fact]
  public void QuittingATestMarksItUnfinished() {
    LogIn("quit@test", 1111);
    Do("click Lahy", "back", "click QuitYes");
    Assert.Equal(-1, PlayerPrefs.GetInt("LahyResult"));
    Assert.Equal("Start", SceneManager.GetActiveScene().name);
  }

  [Fact]
  public void GradeCountsTheMarksThatTheValueDoesNotExceed() {
    float[] marks = { 0.3f, 0.5f, 0.8f };
    // Grade is one more than the count of marks the value does not exceed: 0.5 gives 1 + 2 = 3,
    // while 0.9 exceeds every mark and gets 1.
    Assert.Equal(3, ResultPanel.Grade(0.5f, marks));
    Assert.Equal(2, ResultPanel.Grade(0.6f, marks));
    Assert.Equal(1, ResultPanel.Grade(0.9f, marks));
  }
}
