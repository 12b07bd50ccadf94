/*
 * Network message carrying one chat string; Serialize and Deserialize must write and read the
 * fields in the same order.
 */
using UnityEngine.Networking;

public class ChatMessageMsg : MessageBase {
  public string Message;

  // constructors: needed for serialization
  public ChatMessageMsg() {
  }

  public override void Serialize(NetworkWriter writer) {
    writer.Write(Message);
  }

  public override void Deserialize(NetworkReader reader) {
    Message = reader.ReadString();
  }
}
