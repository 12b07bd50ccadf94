/*
 * Hosts a single-connection UNet server on port 5555 and shows chat traffic plus this device's
 * IPv4 address. Start registers the handlers, configures the topology and listens, and a failure
 * in either step ends setup before the object is kept across scenes. Received messages are
 * appended to the chat text, and a new connection is announced to all clients. SendResult turns a
 * stored test result into a readable line and broadcasts it.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ChatServer : MonoBehaviour {
  public static ChatServer Instance;
  
  [SerializeField]
  private string _ip = "127.0.0.1";
  private int _port = 5555;
  /// <summary>
  /// Only one client may be connected at a time.
  /// </summary>
  private int _maxConnections = 1;
  // UI
  [SerializeField]
  private Text _chatText;
  [SerializeField]
  private InputField _sendTextInput;

  private void Awake() {
    Instance = this;
  }

  // Use this for initialization
  void Start () {
    _ip = LocalIPAddress();
    _chatText.text = "IP: " + _ip;
    RegisterHandlers();

    ConnectionConfig config = new ConnectionConfig();
    config.AddChannel(QosType.ReliableFragmentedSequenced);
    config.AddChannel(QosType.UnreliableFragmented);

    HostTopology hostTop = new HostTopology(config, _maxConnections);
    
    if (!NetworkServer.Configure(hostTop)) {
      return;
    }

    if (!NetworkServer.Listen(_port)) {
      return;
    }

    DontDestroyOnLoad(gameObject);
  }
  
  void OnApplicationQuit() {
    NetworkServer.Shutdown();
  }

  private void RegisterHandlers() {
    RegisterHandler(MessageType.Message, OnMessageReceived);
    RegisterHandler(MessageType.Connected, OnClientConnected);
    RegisterHandler(MessageType.Disconnect, OnClientDisconnected);
  }
  
  private void RegisterHandler(MessageType t, NetworkMessageDelegate handler) {
    NetworkServer.RegisterHandler((short)t, handler);
  }

  // Server function
  private void AddMessageToChat(string message) {
    _chatText.text += "\n" + message;
  }

  // Server handler
  private void OnMessageReceived(NetworkMessage netMes) {
    AddMessageToChat(netMes.ReadMessage<ChatMessageMsg>().Message);
  }

  // Server handler
  private void OnClientConnected(NetworkMessage netMes) {
    _chatText.text = "Connected";
    // Broadcasts so the connected client also sees the confirmation in its own chat.
    SendChatMessage("Connected");
  }

  private void OnClientDisconnected(NetworkMessage netMes) {
    // Restores the address display so another client can connect.
    _chatText.text = "IP: " + _ip;
  }
  
  // Server function
  public void SendChatMessage(string msg) {
    var chatMessage = new ChatMessageMsg();
    chatMessage.Message = msg;
    NetworkServer.SendToAll((short)MessageType.Message, chatMessage);
  }

  /// <summary>
  /// -2 is a sentinel: with it the result is read from PlayerPrefs under testName + "Result"; any
  /// other value is used directly.
  /// </summary>
  public void SendResult(string testName, int res = -2) {
    if (res == -2) {
      SendChatMessage(testName + ": " + ResultToString(testName + "Result"));
    } else {
      SendChatMessage(testName + ": " + ResultToString(res));
    }
  }

  public string ResultToString(int val) {
    string result;
    // Example: 3 gives "CORRECT", while 0, which PlayerPrefs.GetInt returns for a missing key,
    // falls to "---".
    switch (val) {
      case -1:
        result = "NON FINI";
        break;
      case 1:
        result = "FAIBLE";
        break;
      case 2:
        result = "MODERE";
        break;
      case 3:
        result = "CORRECT";
        break;
      case 4:
        result = "ELEVE";
        break;
      default:
        result = "---";
        break;
    }

    return result;
  }

  public string ResultToString(string testName) {
    return ResultToString(PlayerPrefs.GetInt(testName));
  }

  public string LocalIPAddress() {
    string localIP = "";

    // Returns the first IPv4 address in this host's DNS entry, or an empty string when there is
    // none.
    IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
    foreach (IPAddress ip in host.AddressList) {
      if (ip.AddressFamily == AddressFamily.InterNetwork) {
        localIP = ip.ToString();
        break;
      }
    }
    return localIP;
  }
}
