// Stand-in for Unity's networking (not the engine itself) over TCP on 127.0.0.1: frames of an int
// length, a short message type and the payload. Handlers run in the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking {
  public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

  public class MsgType {
    public const short Connect = 32;
    public const short Disconnect = 33;
    public const short Highest = 47;
  }

  public enum QosType {
    ReliableFragmentedSequenced,
    UnreliableFragmented
  }

  // TCP keeps order and delivery: channels change nothing here.
  public class ConnectionConfig {
    public void AddChannel(QosType value) {
    }
  }

  public class HostTopology {
    public int MaxDefaultConnections;

    public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections) {
      MaxDefaultConnections = maxDefaultConnections;
    }
  }

  public class NetworkWriter {
    internal MemoryStream Stream = new MemoryStream();

    public void Write(string value) => new BinaryWriter(Stream).Write(value);
  }

  public class NetworkReader {
    internal BinaryReader Reader;

    public string ReadString() => Reader.ReadString();
  }

  public class MessageBase {
    public virtual void Serialize(NetworkWriter writer) {
    }

    public virtual void Deserialize(NetworkReader reader) {
    }
  }

  public class NetworkMessage {
    public NetworkReader reader;

    public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() {
      TMsg msg = new TMsg();
      msg.Deserialize(reader);
      return msg;
    }
  }

  internal class Connection {
    public TcpClient Tcp;
    public Dictionary<short, NetworkMessageDelegate> Handlers;

    private void Deliver(short type, byte[] payload) {
      Dictionary<short, NetworkMessageDelegate> handlers = Handlers;
      Engine.Queue.Enqueue(() => {
        if (handlers.TryGetValue(type, out NetworkMessageDelegate handler)) {
          handler(new NetworkMessage { reader = new NetworkReader { Reader = new BinaryReader(new MemoryStream(payload)) } });
        }
      });
    }

    public bool Send(short type, MessageBase msg) {
      NetworkWriter writer = new NetworkWriter();
      msg.Serialize(writer);
      byte[] payload = writer.Stream.ToArray();
      try {
        lock (this) {
          BinaryWriter stream = new BinaryWriter(Tcp.GetStream());
          stream.Write(payload.Length + 2);
          stream.Write(type);
          stream.Write(payload);
        }
        return true;
      } catch (Exception) {
        return false;
      }
    }

    /// <summary>
    /// Connect is delivered first, then each message read, then Disconnect when the stream ends.
    /// </summary>
    public void Open(Action closed) {
      Deliver(MsgType.Connect, new byte[0]);
      new Thread(() => {
        try {
          BinaryReader reader = new BinaryReader(Tcp.GetStream());
          while (true) {
            int length = reader.ReadInt32();
            short type = reader.ReadInt16();
            Deliver(type, reader.ReadBytes(length - 2));
          }
        } catch (Exception) {
          Tcp.Close();
        }
        closed();
        Deliver(MsgType.Disconnect, new byte[0]);
      }) { IsBackground = true }.Start();
    }
  }

  public static class NetworkServer {
    private static Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
    private static List<Connection> connections = new List<Connection>();
    private static TcpListener listener;
    private static int maxConnections;

    public static bool Configure(HostTopology topology) {
      maxConnections = topology.MaxDefaultConnections;
      return true;
    }

    /// <summary>
    /// Listens on 127.0.0.1 only; false when the port is taken.
    /// </summary>
    public static bool Listen(int serverPort) {
      TcpListener opened = new TcpListener(IPAddress.Loopback, serverPort);
      try {
        opened.Start();
      } catch (SocketException) {
        return false;
      }
      listener = opened;
      new Thread(() => {
        try {
          while (true) {
            Accept(opened.AcceptTcpClient());
          }
        } catch (Exception) {
        }
      }) { IsBackground = true }.Start();
      return true;
    }

    private static void Accept(TcpClient tcp) {
      lock (connections) {
        if (connections.Count >= maxConnections) {
          tcp.Close();
          return;
        }
        Connection connection = new Connection { Tcp = tcp, Handlers = handlers };
        connections.Add(connection);
        connection.Open(() => {
          lock (connections) {
            connections.Remove(connection);
          }
        });
      }
    }

    public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;

    public static bool SendToAll(short msgType, MessageBase msg) {
      lock (connections) {
        return connections.Count(c => !c.Send(msgType, msg)) == 0;
      }
    }

    public static void Shutdown() {
      listener?.Stop();
      listener = null;
      lock (connections) {
        connections.ForEach(c => c.Tcp.Close());
      }
      handlers = new Dictionary<short, NetworkMessageDelegate>();
    }
  }

  public class NetworkClient {
    private Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
    private Connection connection;

    /// <summary>
    /// Ignores both arguments and always returns true, unlike Unity, which applies the
    /// configuration.
    /// </summary>
    public bool Configure(ConnectionConfig config, int maxConnections) => true;
    public void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;
    public bool Send(short msgType, MessageBase msg) => connection != null && connection.Send(msgType, msg);
    public void Shutdown() => Disconnect();

    public void Connect(string serverIp, int serverPort) {
      new Thread(() => {
        try {
          TcpClient tcp = new TcpClient();
          tcp.Connect(serverIp, serverPort);
          connection = new Connection { Tcp = tcp, Handlers = handlers };
          connection.Open(() => { });
        } catch (Exception e) {
          Console.WriteLine("Could not connect to " + serverIp + ": " + e.Message);
        }
      }) { IsBackground = true }.Start();
    }

    public void Disconnect() {
      connection?.Tcp.Close();
      connection = null;
    }
  }
}
