/*
 * Connects the companion client to the chat server and checks both ways: a grade sent by the
 * server shows on the client as its word, and a typed line reaches the server and empties the
 * field.
 */
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class CompanionTests : Game {
  [Fact]
  public void CompanionReceivesResultsAndSendsLines() {
    Host.Start();
    Host.Companion();
    Do("click Connect");
    Until(() => Text("ClientChat") == "\nConnected", 10);
    Assert.Equal("Connected", Text("Chat"));
    ChatServer.Instance.SendResult("VCM", 3);
    Until(() => Text("ClientChat").EndsWith("\nVCM: CORRECT"), 10);
    Do("type ClientInput hello", "click Send");
    Until(() => Text("Chat").EndsWith("\nhello"), 10);
    Assert.Equal("", Get<UnityEngine.UI.InputField>("ClientInput").text);
    // Listening on 5555 must fail while this connection stands.
    Assert.False(NetworkServer.Listen(5555));
    GameObject.Find("ChatClient").SendMessage("OnApplicationQuit");
    Until(() => Text("Chat").StartsWith("IP: "), 10);
  }
}
