/*
 * Connects to a ChatServer over UNet and shows the chat lines it receives. StartClient drops any
 * previous client, picks an address, configures the same two channels as the server, registers the
 * message handler and connects. SendChatMessage sends the input field's text as a ChatMessageMsg.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ChatClient : MonoBehaviour {
  [SerializeField]
  private Text _chatText;
  [SerializeField]
  private InputField _sendTextInput;

  public string DefaultIp = "192.168.43.1";
  public string _ip = "192.168.43.1";
  private int _port = 5555;

  private NetworkClient _client;

  public void StartClient() {
    StartClient("button");
  }

  /// <summary>
  /// The literal "button" means the address comes from the input field; an empty field, or any
  /// other empty argument, falls back to DefaultIp.
  /// </summary>
  public void StartClient(string ip = "button") {
    if (_client != null) {
      _client.Disconnect();
      _client.Shutdown();
      _client = null;
    }

    if (ip == "button") {
      if (string.IsNullOrEmpty(_sendTextInput.text)) {
        _ip = DefaultIp;
      } else {
        _ip = _sendTextInput.text;
      }
    } else {
      if (!string.IsNullOrEmpty(ip)) {
        _ip = ip;
      } else {
        _ip = DefaultIp;
      }
    }

    _chatText.text = "";

    ConnectionConfig config = new ConnectionConfig();
    // Channel 0 is reliable and sequenced and channel 1 is unreliable, in the same order that
    // ChatServer adds them.
    config.AddChannel(QosType.ReliableFragmentedSequenced);
    config.AddChannel(QosType.UnreliableFragmented);
        
    _client = new NetworkClient();
    _client.Configure(config, 1);

    RegisterHandlers();
    _client.Connect(_ip, _port);

    DontDestroyOnLoad(gameObject);
  }

  void OnApplicationQuit() {
    if (_client != null) {
      _client.Disconnect();
      _client.Shutdown();
      _client = null;
    }
  }

  private void RegisterHandlers() {
    _client.RegisterHandler((short)MessageType.Message, OnMessageReceived);
  }
    
  // Client function
  private void AddMessageToChat(string message) {
    _chatText.text += "\n" + message;
  }

  // Client handler
  private void OnMessageReceived(NetworkMessage netMes) {
    var msg = netMes.ReadMessage<ChatMessageMsg>();
    AddMessageToChat(msg.Message);
  }

  // Client function
  public void SendChatMessage() {
    var msg = new ChatMessageMsg();
    msg.Message = _sendTextInput.text;
    _sendTextInput.text = "";

    // Requires a prior StartClient so that _client exists; the input field is cleared before the
    // message is sent.
    _client.Send((short)MessageType.Message, msg);
  }
}
