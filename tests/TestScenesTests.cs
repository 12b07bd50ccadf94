/*
 * Plays each of the four test scenes through host commands on the engine's frame clock and checks
 * the counts, saved grades and result words each one ends with, then checks ObjectRotation's rate.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TestScenesTests : Game {
  /// <summary>
  /// Looks for the print of AudioSource.Play and clears the captured output, so the next call sees
  /// only a new signal.
  /// </summary>
  private bool Sounded() {
    bool sounded = Output.ToString().Contains("signal sounded");
    Output.GetStringBuilder().Clear();
    return sounded;
  }

  [Fact]
  public void ChronoscopeGradesTheMeanReactionWithMissedSignals() {
    LogIn("sound@test", 1111);
    Do("click Chronoscope", "click Start");
    for (int i = 0; i < 4; i++) {
      Until(Sounded);
      Do("wait 0.4", "click React");
    }
    // The last signal is missed and counts 1 s: the mean of 0.52 s gives MODERE.
    Until(() => Shown("ResultPanel"));
    // Four reactions of 0.4 s and one of 1 s: (1.6 + 1) / 5 = 0.52.
    Assert.Equal("1", Text("Missed"));
    Assert.Equal(2, PlayerPrefs.GetInt("ChronoscopeResult"));
    Assert.Equal("MODERE", Text("Result"));
  }

  [Fact]
  public void VcmShowsEachPictureAndCountsWrongAnswers() {
    LogIn("vcm2@test", 1111);
    Do("click VCM", "click Start");
    ObjectsTestController test = ObjectsTestController.Instance;
    int wrong = 0;
    for (int i = 0; i < 5; i++) {
      Until(() => Shown("PrepareWarning"));
      Until(() => test.Tasks.Any(task => task.gameObject.activeSelf));
      Task shown = test.Tasks.Single(task => task.gameObject.activeSelf);
      float time = Time.time;
      Until(() => !shown.gameObject.activeSelf);
      Assert.Equal(test.TimeToShowTask, Time.time - time, 1);
      // Where an answer with TrafficLight and Car on and the other three off disagrees with what
      // the picture shows.
      bool[] mismatches = { !shown.TrafficLight, !shown.Car, shown.RoadSign, shown.Pedestrian, shown.BicycleRider };
      if (i == 0) {
        Do("toggle TrafficLight", "toggle Car", "click Answer");
      } else {
        // Unanswered: the timer answers with every toggle off.
        mismatches[0] = !mismatches[0];
        mismatches[1] = !mismatches[1];
        time = Time.time;
        Until(() => !test.Tasks.Contains(shown));
        Assert.Equal(test.TimeToAnswer, Time.time - time, 1);
      }
      wrong += mismatches.Count(mismatch => mismatch);
      Assert.Equal(wrong, test.WrongAnswers);
      // Right counts five per picture less the wrong ones: after two pictures with 3 wrong it
      // reads 7.
      Assert.Equal((5 * (i + 1) - wrong).ToString(), Text("Right"));
      Assert.Equal(wrong.ToString(), Text("Wrong"));
    }
    // One more than the marks 2, 5 and 10 that wrong does not exceed: 4 wrong gives 1 + 2 = 3.
    Assert.Equal(1 + new[] { 2, 5, 10 }.Count(mark => wrong <= mark), PlayerPrefs.GetInt("VCMResult"));
    Assert.True(Shown("ResultPanel"));
  }

  [Fact]
  public void VoitureGradesReactionsAndMissesAndRoadMovesOnlyDuringTheTest() {
    LogIn("cars@test", 1111);
    Do("click Voiture", "click Start");
    CarsTestController test = CarsTestController.Instance;
    Transform tile = test.Roads[0].Tiles[1];
    float z = tile.position.z;
    // Every round but the last gets an answer, so that one is missed and counts TimeToReact.
    for (int i = 0; i < test.Rounds - 1; i++) {
      Until(() => test.Obstacles.Any(obstacle => obstacle.gameObject.activeSelf));
      Assert.True(test.Moving);
      // Obstacle 0 is taken as the left one, and the slider is moved to its far end.
      Slider slider = test.Obstacles[0].gameObject.activeSelf ? Canvaser.Instance.LeftSlider : Canvaser.Instance.RightSlider;
      // A wait of 0.58 s comes out as a reaction of 0.6 s once rounded to two places.
      Do("wait 0.58", "slide " + slider.gameObject.name + " " + (slider.value < 0.5f ? 1 : 0));
    }
    Assert.NotEqual(z, tile.position.z);
    // The last tile wraps ahead, so the road never runs out.
    Assert.All(test.Roads[0].Tiles, t => Assert.InRange(t.position.z, -10, 10.1));
    Until(() => Shown("ResultPanel"));
    Assert.Equal(new[] { 0.6f, 0.6f, 0.6f, 0.6f, test.TimeToReact }, test.Reactions.Select(r => (float)System.Math.Round(r, 2)));
    Assert.Equal("1", Text("Missed"));
    // Precision 1 missed gives 3, the mean reaction of 0.88 s 2: the lower grade counts.
    Assert.Equal("MODERE", Text("Result"));
    Assert.False(test.Moving);
    // The short wait lets the last frame pass before z is taken; after that, a second of frames
    // leaves the tile where it is.
    Do("wait 0.04");
    z = tile.position.z;
    Do("wait 1");
    Assert.Equal(z, tile.position.z);
  }

  [Fact]
  public void LahyTutorialThenPointsInOrderAndTimeOffThePath() {
    LogIn("lahy@test", 1111);
    Do("click Lahy", "exit TutorialPoint1");
    Input.MouseHeld = true;
    Input.mousePosition = new Vector3(4, 5, 0);
    Do("wait 0.02");
    Input.MouseHeld = false;
    // Holding the mouse at y 5 for a frame puts the path at y 5.
    Assert.Equal(5f, PointPath.Instance.transform.position.y);
    PointTestController test = PointTestController.Instance;
    // Leaving point 1 before point 0 does not mark it passed.
    Assert.False(test.TutorialControlPoints[1].Passed);
    Do("exit TutorialPoint0", "exit TutorialPoint1", "enter TutorialFinish");
    Assert.False(Shown("TutorialPath"));
    Assert.True(Shown("CountdownPanel"));
    Do("wait 3");
    Assert.True(PointPath.Instance.Started);
    Do("exit ControlPoint1");
    Assert.False(test.ControlPoints[1].Passed);
    Do("exit ControlPoint0", "exit ControlPoint1", "exit ControlPoint2", "enter Finish");
    // Reaching Finish before ControlPoint3 is passed does not end the test.
    Assert.False(Shown("ResultPanel"));
    Do("exit Path", "wait 2", "enter Path");
    Assert.Equal(2f, PointPath.Instance.OffPathTime, 1);
    Do("exit ControlPoint3", "enter Finish");
    Assert.Equal(test.PassedImg, test.ControlPoints[3].Img.sprite);
    // Off the path 2 s gives 3, a reaction of a few seconds 4: the lower grade counts.
    Assert.Equal(3, PlayerPrefs.GetInt("LahyResult"));
    Assert.Equal("CORRECT", Text("Result"));
  }

  [Fact]
  public void ObjectRotationTurnsByItsRatesPerSecond() {
    ObjectRotation rotation = new GameObject("Rotation").AddComponent<ObjectRotation>();
    rotation.Y = 90;
    Engine.Run(1);
    // Y is a rate in degrees per second: one second of frames turns 90 degrees.
    Assert.Equal(90f, rotation.transform.eulerAngles.y, 1);
  }
}
