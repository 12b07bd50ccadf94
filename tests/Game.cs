/*
 * Base for every test class: the constructor wipes saved prefs and calibration marks and captures
 * console output in Output, and the helpers send text commands to the host, find objects by name
 * and step frames until a condition holds. This state is static, so the assembly runs the tests
 * one at a time.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from empty PlayerPrefs and marks, plays through the host's commands and quits.
/// </summary>
public abstract class Game : IDisposable {
  protected static readonly string[] Tests = { "Chronoscope", "VCM", "Voiture", "Lahy" };
  protected StringWriter Output = new StringWriter();

  protected Game() {
    PlayerPrefs.DeleteAll();
    CalibrationMarks.Marks.Clear();
    Console.SetOut(Output);
  }

  public void Dispose() {
    Application.Quit();
  }

  protected static void Do(params string[] commands) {
    Array.ForEach(commands, Host.Command);
  }

  protected static T Get<T>(string name) {
    return GameObject.Find(name).GetComponent<T>();
  }

  protected static string Text(string name) {
    return Get<Text>(name).text;
  }

  protected static bool Shown(string name) {
    return GameObject.Find(name) != null;
  }

  // Sleeps between frames where the network needs real time.
  protected static void Until(Func<bool> condition, int sleep = 0) {
    for (int i = 0; !condition(); i++) {
      // Fails after 5000 frames; with a sleep of 10 ms that is over 50 s of real time.
      Assert.True(i < 5000, "waited too long");
      Engine.Frame();
      Thread.Sleep(sleep);
    }
  }

  protected static void LogIn(string email, int credits) {
    CreditsPortal.SetCredits(email, credits);
    Host.Start();
    Do("type Email " + email, "type Name Ann", "click LogIn");
  }
}
