/*
 * Message codes for the chat link: the built-in connect and disconnect events, plus one custom
 * code above the highest built-in one.
 */
using UnityEngine.Networking;

public enum MessageType : short {
  Connected = MsgType.Connect,
  Disconnect = MsgType.Disconnect,
  Message = MsgType.Highest + 1
}
