/*
 * Keeps per-test calibration thresholds in a static two-level map (test name to result name to a
 * list of floats) and persists it as text under the PlayerPrefs key "Marks". Start loads the saved
 * text. It falls back to the bundled "Marks" XML resource when nothing is saved or nothing parses,
 * and then writes the XML values back as text. Other components read lists through GetMarks and
 * change single values through SetMark, which saves at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class CalibrationMarks : MonoBehaviour {
  public static CalibrationMarks Instance;
  /// <summary>
  /// Static, so the values outlive scene loads; ConvertFromString replaces the whole map rather
  /// than merging into it.
  /// </summary>
  public static Dictionary<String, Dictionary<String, List<float>>> Marks = new Dictionary<String, Dictionary<String, List<float>>>();

  private void Awake() {
    Instance = this;
  }

  // Use this for initialization
  void Start () {
    if (String.IsNullOrEmpty(PlayerPrefs.GetString("Marks"))) {
      ReadFromXML();
      ConvertToString();
    } else {
      ConvertFromString();
      if (Marks.Count == 0) {
        ReadFromXML();
        ConvertToString();
      }
    }
    DontDestroyOnLoad(gameObject);
  }

  public List<float> GetMarks(string test, string result) {
    // Throws KeyNotFoundException for an unknown test or result name, and returns the stored list
    // itself, so edits to it change the map but are saved only by a later ConvertToString.
    return Marks[test][result];
  }

  public void SetMark(string test, string result, int index, float value) {
    // The index must already exist in the list; the whole map is rewritten to PlayerPrefs after
    // every single change.
    Marks[test][result][index] = value;
    ConvertToString();
  }

  private void ReadFromXML() {

    TextAsset xmlAsset = Resources.Load("Marks") as TextAsset;

    XmlDocument xmlDoc = new XmlDocument();
    xmlDoc.LoadXml(xmlAsset.text);

    // Walks the children of the document's second top-level node: each child's element name
    // becomes a test key and each grandchild's name a result key, and a repeated name makes Add
    // throw.
    foreach (XmlNode test in xmlDoc.ChildNodes[1].ChildNodes) {
      Dictionary<String, List<float>> dict = new Dictionary<String, List<float>>();
      foreach (XmlNode res in test.ChildNodes) {
        List<float> marks = new List<float>();
        // Inner text is split on ';' and each piece is parsed with invariant culture, so
        // "0.5;1.25" gives [0.5, 1.25]; a piece that is not a number throws FormatException.
        string[] str = res.InnerText.Split(';');
        for (int i = 0; i < str.Length; i++) {
          marks.Add(float.Parse(str[i], CultureInfo.InvariantCulture));
        }
        dict.Add(res.Name, marks);
      }
      Marks.Add(test.Name, dict);
    }
  }
  
  public static void ConvertToString() {
    StringBuilder saveData = new StringBuilder();

    foreach (KeyValuePair<String, Dictionary<String, List<float>>> test in Marks) {
      foreach (KeyValuePair<String, List<float>> res in test.Value) {
        string[] values = new string[res.Value.Count];
        for (int i = 0; i < values.Length; i++) {
          // The "R" round-trip format with invariant culture lets ConvertFromString read back
          // exactly the same float.
          values[i] = res.Value[i].ToString("R", CultureInfo.InvariantCulture);
        }
        // Writes one line per test/result pair, e.g. "Voiture|Precision|0.5;1.25\n", so names must
        // not contain '|', ';' or a newline.
        saveData.Append(test.Key).Append('|').Append(res.Key).Append('|').Append(String.Join(";", values)).Append('\n');
      }
    }

    PlayerPrefs.SetString("Marks", saveData.ToString());
  }

  public static void ConvertFromString() {
    string saveData = PlayerPrefs.GetString("Marks");

    Dictionary<String, Dictionary<String, List<float>>> marks = new Dictionary<String, Dictionary<String, List<float>>>();
    foreach (string line in saveData.Split('\n')) {
      string[] parts = line.Split('|');
      // Skips malformed lines, including the empty piece after the final '\n'.
      if (parts.Length != 3) {
        continue;
      }
      List<float> values = new List<float>();
      foreach (string str in parts[2].Split(';')) {
        float value;
        // Unparseable values are dropped instead of failing the whole load.
        if (float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
          values.Add(value);
        }
      }
      if (!marks.ContainsKey(parts[0])) {
        marks.Add(parts[0], new Dictionary<String, List<float>>());
      }
      // A later line with the same test and result overwrites the earlier one.
      marks[parts[0]][parts[1]] = values;
    }

    Marks = marks;
  }
}
