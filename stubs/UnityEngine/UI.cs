// Stand-in for Unity's UI, events and scene management (not the engine itself): only what the
// scripts and the host call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events {
  public delegate void UnityAction();

  public delegate void UnityAction<T>(T arg0);

  /// <summary>
  /// Each listener runs on its own: one that throws is printed and the next still runs.
  /// </summary>
  public class UnityEvent {
    private List<UnityAction> listeners = new List<UnityAction>();

    public void AddListener(UnityAction call) => listeners.Add(call);
    public void Invoke() => listeners.ToList().ForEach(call => Engine.Safe(() => call()));
  }

  public class UnityEvent<T> {
    private List<UnityAction<T>> listeners = new List<UnityAction<T>>();

    public void AddListener(UnityAction<T> call) => listeners.Add(call);
    public void Invoke(T arg0) => listeners.ToList().ForEach(call => Engine.Safe(() => call(arg0)));
  }
}

namespace UnityEngine.UI {
  public class Text : Component {
    public string text = "";
  }

  public class Image : Component {
  }

  public class Selectable : Component {
    public bool interactable = true;
  }

  public class Button : Selectable {
    public UnityEvent onClick = new UnityEvent();
  }

  public class InputField : Selectable {
    public string text = "";
    public UnityEvent<string> onEndEdit = new UnityEvent<string>();
  }

  public class Toggle : Selectable {
    public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
    private bool on;

    public bool isOn {
      get { return on; }
      set {
        if (on != value) {
          on = value;
          onValueChanged.Invoke(value);
        }
      }
    }
  }

  public class Slider : Selectable {
    public UnityEvent<float> onValueChanged = new UnityEvent<float>();
    private float current;

    public float value {
      get { return current; }
      set {
        if (current != value) {
          current = value;
          onValueChanged.Invoke(value);
        }
      }
    }
  }
}

namespace UnityEngine.SceneManagement {
  public struct Scene {
    public string name;
    public int buildIndex;
  }

  /// <summary>
  /// The host gives the build order with a builder per scene. A load is applied at the end of the
  /// frame and destroys every object that is not kept with DontDestroyOnLoad.
  /// </summary>
  public static class SceneManager {
    private static List<(string name, Action build)> scenes = new List<(string, Action)>();
    private static Scene active;
    private static string pending;

    public static void SetBuildOrder(params (string name, Action build)[] order) => scenes = order.ToList();
    public static Scene GetActiveScene() => active;
    public static void LoadScene(string sceneName) => pending = sceneName;
    public static void LoadScene(int sceneBuildIndex) => pending = scenes[sceneBuildIndex].name;

    internal static void Apply() {
      if (pending == null) {
        return;
      }
      active = new Scene { name = pending, buildIndex = scenes.FindIndex(s => s.name == pending) };
      pending = null;
      Engine.Destroy(o => !o.Kept);
      scenes[active.buildIndex].build();
    }
  }
}
