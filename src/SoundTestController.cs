/*
 * Restart clears the earlier reactions and starts one coroutine that plays Signals sounds one
 * after another. React, called by the button, records the delay only while a signal is awaited.
 * After the last signal, the result panel grades the average delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Chronoscope test: after a random pause a signal sounds and React must follow within
/// TimeToReact. A missed signal counts as TimeToReact.
/// </summary>
public class SoundTestController : MonoBehaviour {
  public static SoundTestController Instance;

  public AudioSource Sound;
  public int Signals = 5;
  public float TimeToReact = 1f;
  public float[] ReactionMarks;
  public List<float> Reactions = new List<float>();
  private int missed;
  private bool waiting;
  private float signalTime;

  private void Awake() {
    Instance = this;
  }

  private void Start() {
    if (CalibrationMarks.Instance) {
      ReactionMarks = CalibrationMarks.Instance.GetMarks("Chronoscope", "Reaction").ToArray();
    }
  }

  public void Restart() {
    Reactions.Clear();
    missed = 0;
    StartCoroutine(PlaySignals());
  }

  private IEnumerator PlaySignals() {
    for (int i = 0; i < Signals; i++) {
      // The pause before each signal is random, between 1 and 3 seconds.
      yield return new WaitForSeconds(Random.Range(1f, 3f));
      Sound.Play();
      signalTime = Time.time;
      waiting = true;
      // Checks once per frame until React clears waiting or TimeToReact has passed.
      while (waiting && Time.time - signalTime < TimeToReact) {
        yield return null;
      }
      // If waiting is still set, React never came: the full TimeToReact is recorded and the missed
      // counter on screen goes up.
      if (waiting) {
        waiting = false;
        Reactions.Add(TimeToReact);
        missed++;
        Canvaser.Instance.Missed.text = missed.ToString();
      }
    }
    Canvaser.Instance.Result.ShowChronoscope();
  }

  public void React() {
    if (waiting) {
      waiting = false;
      Reactions.Add(Time.time - signalTime);
    }
  }
}
