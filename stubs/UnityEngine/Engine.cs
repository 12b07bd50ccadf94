// Stand-in for the Unity engine (not the engine itself): objects, components, messages found by
// name, coroutines and a frame loop of 0.02 s, with only what the scripts and the host call.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public class Object {
    internal bool destroyed;

    public static implicit operator bool(Object o) => o != null && !o.destroyed;
    /// <summary>
    /// A Component argument throws InvalidCastException here, whereas Unity accepts it and keeps
    /// that component's GameObject.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) => ((GameObject)target).keep = true;
  }

  public class GameObject : Object {
    public string name;
    public Transform transform;
    public bool activeSelf = true;
    internal bool keep;
    internal List<Component> components = new List<Component>();

    public GameObject(string name) {
      this.name = name;
      transform = new Transform { gameObject = this };
      Engine.Objects.Add(this);
    }

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    internal bool Kept => keep || transform.parent != null && transform.parent.gameObject.Kept;
    /// <summary>
    /// The name must match exactly. Unity also treats a name containing '/' as a path through the
    /// hierarchy, which this stub does not.
    /// </summary>
    public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// Awake and OnEnable run at once when the object is active, else when it is first activated.
    /// </summary>
    public T AddComponent<T>() where T : Component, new() {
      T component = new T { gameObject = this };
      components.Add(component);
      if (activeInHierarchy && component is MonoBehaviour behaviour) {
        Enable(behaviour);
      }
      return component;
    }

    /// <summary>
    /// Deactivating calls no OnDisable here, unlike Unity. Only activation runs callbacks.
    /// </summary>
    public void SetActive(bool value) {
      bool was = activeInHierarchy;
      activeSelf = value;
      if (!was && activeInHierarchy) {
        Enable();
      }
    }

    private void Enable() {
      components.OfType<MonoBehaviour>().ToList().ForEach(Enable);
      transform.children.Where(child => child.gameObject.activeSelf).ToList().ForEach(child => child.gameObject.Enable());
    }

    private static void Enable(MonoBehaviour behaviour) {
      if (!behaviour.awake) {
        behaviour.awake = true;
        Engine.Call(behaviour, "Awake");
      }
      Engine.Call(behaviour, "OnEnable");
    }

    /// <summary>
    /// A message that no behaviour handles is silently dropped. Unity, by default, logs an error
    /// when there is no receiver.
    /// </summary>
    public void SendMessage(string methodName, object value = null) {
      components.OfType<MonoBehaviour>().ToList().ForEach(b => Engine.Call(b, methodName, value));
    }
  }

  public class Component : Object {
    public GameObject gameObject;

    public Transform transform => gameObject.transform;
  }

  public class Transform : Component {
    public Vector3 position;
    public Vector3 eulerAngles;
    public Transform parent;
    public List<Transform> children = new List<Transform>();

    public void Rotate(Vector3 eulers) => eulerAngles += eulers;
    public void SetAsLastSibling() => SetParent(parent);

    public void SetParent(Transform newParent) {
      parent?.children.Remove(this);
      parent = newParent;
      parent?.children.Add(this);
    }
  }

  public class MonoBehaviour : Component {
    internal bool awake;
    internal bool started;

    public void StartCoroutine(IEnumerator routine) => Engine.Start(this, routine);
    public void StopCoroutine(IEnumerator routine) => Engine.Routines.FindAll(r => r.Body == routine).ForEach(r => r.Stopped = true);
  }

  /// <summary>
  /// The stand-in's own frame loop: game time moves only when Frame runs.
  /// </summary>
  public static class Engine {
    public const float FrameTime = 0.02f;
    public static List<GameObject> Objects = new List<GameObject>();
    public static bool Running = true;
    internal static int Frames;
    internal static bool Focus;
    internal static ConcurrentQueue<Action> Queue = new ConcurrentQueue<Action>();
    internal static List<Routine> Routines = new List<Routine>();

    internal class Routine {
      public MonoBehaviour Owner;
      public IEnumerator Body;
      public float Until;
      public int Frame;
      public bool Stopped;
    }

    public static void Frame() {
      Frames++;
      if (Focus) {
        Focus = false;
        Behaviours().ForEach(b => Call(b, "OnApplicationFocus", true));
      }
      foreach (MonoBehaviour b in Behaviours().FindAll(b => !b.started)) {
        b.started = true;
        Call(b, "Start");
      }
      Behaviours().FindAll(b => b.started).ForEach(b => Call(b, "Update"));
      foreach (Routine r in Routines.ToList()) {
        if (r.Stopped || !r.Owner || !r.Owner.gameObject.activeInHierarchy) {
          Routines.Remove(r);
        } else if (Frames > r.Frame && Time.time + 0.001f >= r.Until) {
          Step(r);
        }
      }
      while (Queue.TryDequeue(out Action action)) {
        Safe(action);
      }
      SceneManager.Apply();
      Input.Pressed.Clear();
    }

    public static void Run(float seconds) {
      for (int i = 0; i < Math.Round(seconds / FrameTime); i++) {
        Frame();
      }
    }

    // Prints an exception as Unity's console would, and goes on.
    public static void Safe(Action action) {
      try {
        action();
      } catch (Exception e) {
        e = e.InnerException ?? e;
        Console.WriteLine(e.GetType().Name + ": " + e.Message);
      }
    }

    internal static List<MonoBehaviour> Behaviours() {
      return Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
    }

    internal static void Call(MonoBehaviour behaviour, string name, object value = null) {
      MethodInfo method = behaviour.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
      if (method != null) {
        Safe(() => method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value }));
      }
    }

    internal static void Start(MonoBehaviour owner, IEnumerator body) {
      Routine routine = new Routine { Owner = owner, Body = body };
      Routines.Add(routine);
      Step(routine);
    }

    // Runs a coroutine to its next yield: null waits a frame, WaitForSeconds game time.
    private static void Step(Routine routine) {
      bool more = false;
      Safe(() => more = routine.Body.MoveNext());
      if (!more || routine.Stopped) {
        Routines.Remove(routine);
        return;
      }
      routine.Frame = Frames;
      routine.Until = routine.Body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
    }

    internal static void Destroy(Func<GameObject, bool> which) {
      foreach (GameObject o in Objects.Where(which).ToList()) {
        o.destroyed = true;
        o.components.ForEach(c => c.destroyed = true);
        Objects.Remove(o);
      }
    }
  }
}
