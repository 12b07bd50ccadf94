// The host's part, standing in for the Unity editor's scenes and player: builds each scene's
// objects in code, runs the frame loop and takes typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host {
  /// <summary>
  /// The order matters: the menu's start actions, the result labels and the calibration rows are
  /// all matched to these names by index.
  /// </summary>
  private static readonly string[] Tests = { "Chronoscope", "VCM", "Voiture", "Lahy" };
  /// <summary>
  /// The countdown panel of the most recently built test scene. Point reads it right after
  /// TestScene has set it.
  /// </summary>
  private static CountdownPanel countdown;

  public static void Main(string[] args) {
    // Passing "companion" as the first argument builds only the chat client scene.
    Start(args.Length > 0 && args[0] == "companion");
    Print();
    // Frames go on in real time while a command is awaited.
    var line = System.Threading.Tasks.Task.Run(Console.ReadLine);
    while (Engine.Running) {
      // Waits at most one frame's length, 20 ms. If no line arrives, one frame runs, so the game
      // keeps moving while idle.
      if (line.Wait((int)(Engine.FrameTime * 1000))) {
        // ReadLine gives null at the end of input, which is treated as quit.
        Command(line.Result ?? "quit");
        Print();
        // Only one read is pending at a time; the next starts after the previous line has been
        // handled.
        line = System.Threading.Tasks.Task.Run(Console.ReadLine);
      } else {
        Engine.Frame();
      }
    }
  }

  public static void Start(bool companion = false) {
    Engine.Running = true;
    // The requests go to the local portal, which answers on a free loopback port.
    RequestManager.Url = CreditsPortal.Start();
    if (companion) {
      // Each pair is a scene name and the method that builds it; LoadScene(0) opens the first
      // pair.
      SceneManager.SetBuildOrder(("Companion", Companion));
    } else {
      SceneManager.SetBuildOrder(("Start", StartScene), ("Sound", Sound), ("Objects", Objects), ("Cars", Cars), ("Point", Point));
    }
    SceneManager.LoadScene(0);
    // 0.04 s is two frames of 0.02 s, run before the first command.
    Engine.Run(0.04f);
  }

  /// <summary>
  /// Runs one command, then one frame (wait runs its own frames).
  /// </summary>
  public static void Command(string line) {
    // Splits into at most three parts, so the text keeps its spaces: "type Name Ann Lee" gives a
    // text of "Ann Lee". An empty line ends in the no-object message.
    string[] words = line.Trim().Split(' ', 3);
    string text = words.Length > 2 ? words[2] : "";
    // Matches only active objects, by exact name.
    GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
    if (words[0] == "wait") {
      // The seconds are rounded to whole frames: "wait 1" runs 50 frames. No extra frame follows.
      Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
      return;
    } else if (words[0] == "quit") {
      Application.Quit();
      return;
    } else if (words[0] == "back") {
      // Frame clears Input.Pressed at its end, so the press is seen only by the single frame run
      // at the end of this method.
      Input.Pressed.Add("Cancel");
    } else if (target == null) {
      Console.WriteLine("No active object for: " + line);
    } else if (target.GetComponent<Selectable>()?.interactable == false) {
      Console.WriteLine(words[1] + " is not interactable");
    } else if (words[0] == "click") {
      target.GetComponent<Button>().onClick.Invoke();
    } else if (words[0] == "type") {
      // The text is set first and onEndEdit is raised after, as if the user had finished typing.
      target.GetComponent<InputField>().text = text;
      target.GetComponent<InputField>().onEndEdit.Invoke(text);
    } else if (words[0] == "toggle") {
      target.GetComponent<Toggle>().isOn = !target.GetComponent<Toggle>().isOn;
    } else if (words[0] == "slide") {
      target.GetComponent<Slider>().value = float.Parse(text, CultureInfo.InvariantCulture);
    } else {
      // Any other verb ends up here: "enter" sends OnTriggerEnter2D, and every other word sends
      // OnTriggerExit2D. No argument is sent, so a handler that takes a collider receives null.
      target.SendMessage(words[0] == "enter" ? "OnTriggerEnter2D" : "OnTriggerExit2D");
    }
    // One frame runs so that Start, Update and queued network actions see the change before Print.
    Engine.Frame();
  }

  public static void Print() {
    Console.WriteLine("-- " + SceneManager.GetActiveScene().name);
    foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy)) {
      // A Selectable wins over a Text on the same object. The cast lets ?? join the two component
      // types.
      Component shown = o.GetComponent<Selectable>() ?? (Component)o.GetComponent<Text>();
      // A Button matches none of the cases and prints "(button)", for example "Chronoscope:
      // (button) (off)" while disabled.
      string value = shown switch {
        Text label => label.text,
        InputField field => "[" + field.text + "]",
        Toggle toggle => toggle.isOn ? "[x]" : "[ ]",
        Slider slider => slider.value.ToString(CultureInfo.InvariantCulture),
        _ => "(button)"
      };
      // Objects with neither component are skipped, even though the switch above already gave them
      // the default text.
      if (shown != null) {
        Console.WriteLine(o.name + ": " + value + (shown is Selectable { interactable: false } ? " (off)" : ""));
      }
    }
  }

  private static T Add<T>(string name, Component parent = null, bool active = true) where T : Component, new() {
    GameObject o = new GameObject(name);
    // The active flag and the parent are set before AddComponent. That way, an inactive object, or
    // a child of one, defers its Awake and OnEnable until it is shown.
    o.SetActive(active);
    o.transform.SetParent(parent?.transform);
    return o.AddComponent<T>();
  }

  private static Text Label(string name, Component parent = null, string text = "") {
    Text label = Add<Text>(name, parent);
    label.text = text;
    return label;
  }

  private static Button Btn(string name, Component parent, UnityAction click) {
    Button button = Add<Button>(name, parent);
    button.onClick.AddListener(click);
    return button;
  }

  // Sets a private [SerializeField] field, as the editor does.
  private static void Serialized(object target, string field, object value) {
    // GetField on the runtime type finds only fields declared on that class, not private fields of
    // a base class. A wrong name gives null and then a NullReferenceException.
    target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
  }

  private static Canvaser Canvas(string testName) {
    Canvaser canvas = Add<Canvaser>("Canvaser");
    canvas.TestName = testName;
    // The panel starts hidden. Its buttons are its children, so they are hidden with it and cannot
    // be found until it is shown.
    canvas.QuitPanel = Add<PanelToTop>("QuitPanel", canvas, false).gameObject;
    Btn("QuitYes", canvas.QuitPanel.transform, canvas.Quit);
    Btn("QuitNo", canvas.QuitPanel.transform, () => canvas.QuitPanel.SetActive(false));
    return canvas;
  }

  private static void StartScene() {
    Canvaser canvas = Canvas("");
    Add<RequestManager>("RequestManager");
    Add<CalibrationMarks>("CalibrationMarks");
    ChatServer server = Add<ChatServer>("ChatServer");
    // ChatServer is active, so its Awake already ran inside Add, before these fields were set.
    // Only its Start, at the next frame, sees them.
    Serialized(server, "_chatText", Label("Chat"));
    Serialized(server, "_sendTextInput", Add<InputField>("ChatInput"));

    // The same component is kept in a local and on the canvas. Its Awake and OnEnable run here,
    // before Email and Name are assigned.
    Login login = canvas.LoginPanel = Add<Login>("LoginPanel", canvas);
    login.Email = Add<InputField>("Email", login);
    login.Name = Add<InputField>("Name", login);
    Btn("LogIn", login, login.LogIn);
    login.GoToWebPanel = Add<Image>("GoToWebPanel", login, false).gameObject;
    Btn("GoToWebYes", login.GoToWebPanel.transform, () => login.OpenBuyCreditUrl(true));
    Btn("GoToWebNo", login.GoToWebPanel.transform, () => login.OpenBuyCreditUrl(false));

    MainMenu menu = canvas.MenuPanel = Add<MainMenu>("MenuPanel", canvas);
    menu.Name = Label("UserName", menu);
    menu.Credits = Label("Credits", menu);
    // Must follow the order of Tests, so that button i starts test i.
    UnityAction[] starts = { menu.StartChronoscope, menu.StartVCM, menu.StartVoiture, menu.StartLahy };
    menu.TestButtons = Tests.Select((test, i) => Btn(test, menu, starts[i])).ToList();
    // All four test buttons start disabled, and Print marks them (off).
    menu.TestButtons.ForEach(button => button.interactable = false);
    Btn("BuyCredits", menu, canvas.BuyCredits);
    Btn("Results", menu, () => canvas.TestsResult.SetActive(true));
    Btn("Calibrate", menu, () => canvas.Calibration.SetActive(true));
    Btn("LogOut", menu, login.LogOut);
    menu.UnfinishedPanel = Add<Image>("UnfinishedPanel", menu, false).gameObject;
    Btn("RetryYes", menu.UnfinishedPanel.transform, () => menu.RetryUnfinishedTest(true));
    Btn("RetryNo", menu.UnfinishedPanel.transform, () => menu.RetryUnfinishedTest(false));

    // Added inactive, because TestsResults fills Results in OnEnable. If it were enabled now, the
    // list would still be null; instead that runs when the Results button shows it.
    canvas.testsResults = Add<TestsResults>("TestsResult", canvas, false);
    canvas.TestsResult = canvas.testsResults.gameObject;
    canvas.testsResults.Results = Tests.Select(test => Label(test + "Result", canvas.testsResults)).ToList();
    Btn("Close", canvas.testsResults, canvas.CloseTestsResults);

    CalibretionSettings settings = Add<CalibretionSettings>("Calibration", canvas, false);
    canvas.Calibration = settings.gameObject;
    // Split on spaces, "Precision Reaction" gives two rows. Chronoscope gets only Reaction and VCM
    // only Precision, matching the marks their controllers ask for.
    string[] results = { "Reaction", "Precision", "Precision Reaction", "Precision Reaction" };
    settings.Tests = Tests.Select((name, t) => {
      CalibrationTest test = Add<CalibrationTest>(name + "Marks", settings, false);
      test.Name = Label(name + "Test", test, name);
      test.Results = results[t].Split(' ').Select(result => {
        CalibrationResult row = Add<CalibrationResult>(name + result, test);
        row.Name = Label(name + result + "Name", row, result);
        // Three mark fields per row, named for example LahyPrecision0 to LahyPrecision2.
        row.Marks = Enumerable.Range(0, 3).Select(index => {
          InputField field = Add<InputField>(name + result + index, row);
          // Each field passes its own captured index. The row result is updated before the
          // settings receive the index and the text.
          field.onEndEdit.AddListener(text => {
            row.SetResult();
            settings.SetIndex(index);
            settings.SetMarkString(text);
          });
          return field;
        }).ToList();
        return row;
      }).ToList();
      // The toggle, for example OpenLahy, passes its new state to test.Open.
      Add<Toggle>("Open" + name, settings).onValueChanged.AddListener(test.Open);
      return test;
    }).ToList();
  }

  private static Canvaser TestScene(string testName) {
    Canvaser canvas = Canvas(testName);
    canvas.Missed = Label("Missed", canvas, "0");
    // Stays hidden until one of ResultPanel's Show methods activates it.
    canvas.Result = Add<ResultPanel>("ResultPanel", canvas, false);
    canvas.Result.Result = Label("Result", canvas.Result);
    Btn("Next", canvas.Result, canvas.NextTest);
    Btn("Menu", canvas.Result, canvas.OpenMenu);
    // Kept in the static field so that Point can hand it to the PointPath.
    countdown = Add<CountdownPanel>("CountdownPanel", canvas, false);
    countdown.Counter = Label("Counter", countdown);
    Btn("Start", canvas, countdown.Show);
    return canvas;
  }

  private static void Sound() {
    TestScene("Chronoscope");
    SoundTestController test = Add<SoundTestController>("SoundTestController");
    // The signal plays through an AudioSource on the controller's own object.
    test.Sound = test.gameObject.AddComponent<AudioSource>();
    Btn("React", null, test.React);
  }

  private static void Objects() {
    TestScene("VCM");
    ObjectsTestController test = Add<ObjectsTestController>("ObjectsTestController");
    string[] items = { "TrafficLight", "Car", "RoadSign", "Pedestrian", "BicycleRider" };
    // Missing art: blank pictures, each holding a different set of items.
    test.Tasks = Enumerable.Range(0, 6).Select(i => {
      Task task = Add<Task>("Task" + i, null, false);
      // Bit b of i*11+5 decides whether items[b] is set, by setting the Task field of the same
      // name. For example, i = 0 gives 5 (binary 101): TrafficLight and RoadSign. i = 2 gives 27
      // (11011): TrafficLight, Car, Pedestrian and BicycleRider.
      items.Where((item, bit) => ((i * 11 + 5) >> bit & 1) == 1).ToList().ForEach(item => typeof(Task).GetField(item).SetValue(task, true));
      return task;
    }).ToList();
    test.Toggles = items.Select(item => {
      Toggle toggle = Add<Toggle>(item);
      // Needs a public property on ObjectsTestController named exactly like the item. Otherwise
      // GetProperty gives null and the listener throws.
      toggle.onValueChanged.AddListener(on => typeof(ObjectsTestController).GetProperty(item).SetValue(test, on));
      return toggle;
    }).ToList();
    test.AnswerButton = Btn("Answer", null, test.Answer).gameObject;
    test.NextTaskButton = Btn("NextTask", null, test.OpenNextTask).gameObject;
    test.Right = Label("Right", null, "0");
    test.Wrong = Label("Wrong", null, "0");
    // The covers are bare objects with no components.
    test.TaskCover = new GameObject("TaskCover");
    test.AnswerCover = new GameObject("AnswerCover");
    test.PrepareWarning = Add<Image>("PrepareWarning", null, false).gameObject;
  }

  private static void Cars() {
    Canvaser canvas = TestScene("Voiture");
    CarsTestController test = Add<CarsTestController>("CarsTestController");
    canvas.LeftSlider = Add<Slider>("LeftSlider");
    canvas.RightSlider = Add<Slider>("RightSlider");
    test.Cars = new List<Car>();
    test.Obstacles = new List<Transform>();
    test.Roads = new List<MoveTiles>();
    foreach (Slider slider in new[] { canvas.LeftSlider, canvas.RightSlider }) {
      // The left lane is centred at x = -3 and the right one at x = 3.
      float x = slider == canvas.LeftSlider ? -3 : 3;
      Road road = Add<Road>("Road" + x);
      // Each lane spans 2 on either side: (-5, -1) on the left and (1, 5) on the right.
      road.Borders = new Vector2(x - 2, x + 2);
      road.StartPosition = new Vector3(x, 0, 0);
      MoveTiles tiles = road.gameObject.AddComponent<MoveTiles>();
      tiles.TilesSpeed = 10;
      tiles.Tiles = new List<Transform> { Add<SpriteRenderer>("Tile").transform, Add<SpriteRenderer>("Tile").transform };
      // The first tile is moved to z = 10; the second stays at the origin.
      tiles.Tiles[0].position = new Vector3(x, 0, 10);
      test.Roads.Add(tiles);
      Car car = Add<Car>("Car" + x);
      car.CarsRoad = road;
      test.Cars.Add(car);
      test.Obstacles.Add(Add<SpriteRenderer>("Obstacle" + x, null, false).transform);
      // The value is set before the listener is attached, so this starting value never reaches
      // MoveCar.
      slider.value = 0.5f;
      slider.onValueChanged.AddListener(car.MoveCar);
    }
  }

  private static void Point() {
    TestScene("Lahy");
    // Must come before ControlPoints below. Its Awake, which runs inside Add, sets the Instance
    // whose NotPassedImg the points read.
    PointTestController test = Add<PointTestController>("PointTestController");
    test.PassedImg = new Sprite();
    test.NotPassedImg = new Sprite();
    PointPath point = Add<PointPath>("Point");
    point.gameObject.AddComponent<Collider2D>();
    point.Countdown = countdown;
    // The tutorial points and the tutorial finish are children of this path, so hiding it also
    // hides them.
    Transform tutorial = Add<SpriteRenderer>("TutorialPath").transform;
    point.TutorialPath = tutorial.gameObject;
    test.TutorialControlPoints = ControlPoints("TutorialPoint", tutorial, 2);
    // Two tutorial points under the tutorial path and four main points at the root.
    test.ControlPoints = ControlPoints("ControlPoint", null, 4);
    Add<Finish>("TutorialFinish", tutorial).IsTutorial = true;
    Add<Finish>("Finish");
    Add<Path>("Path");
  }

  private static List<ControlPoint> ControlPoints(string name, Transform parent, int count) {
    return Enumerable.Range(0, count).Select(i => {
      ControlPoint point = Add<ControlPoint>(name + i, parent);
      point.index = i;
      // A point counts as a tutorial point exactly when it has a parent.
      point.IsTutorial = parent != null;
      point.Img = point.gameObject.AddComponent<SpriteRenderer>();
      point.Img.sprite = PointTestController.Instance.NotPassedImg;
      return point;
    }).ToList();
  }

  public static void Companion() {
    // The companion's only scene: a chat client with a text box and buttons to connect and send.
    ChatClient client = Add<ChatClient>("ChatClient");
    // As the scene sets it: the companion connects to this machine unless another address is typed.
    client.DefaultIp = "127.0.0.1";
    Serialized(client, "_chatText", Label("ClientChat"));
    Serialized(client, "_sendTextInput", Add<InputField>("ClientInput"));
    Btn("Connect", null, client.StartClient);
    Btn("Send", null, client.SendChatMessage);
  }
}
