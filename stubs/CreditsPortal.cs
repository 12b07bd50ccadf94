// Stand-in for the credits portal, which sells nothing here: it knows no customer, so every email
// is unpaid unless a test's own setup gives it credits with SetCredits.
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

public static class CreditsPortal {
  private static Dictionary<string, int> credits = new Dictionary<string, int>();
  private static HttpListener listener;

  /// <summary>
  /// Serves POST check (email) and test (email, test, platform) on a free port of 127.0.0.1 and
  /// gives its address. Each answers null for an email without credits, else the count in quotes.
  /// </summary>
  public static string Start() {
    if (listener == null) {
      TcpListener free = new TcpListener(IPAddress.Loopback, 0);
      free.Start();
      listener = new HttpListener();
      listener.Prefixes.Add("http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/");
      free.Stop();
      listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }
    return listener.Prefixes.First();
  }

  public static void SetCredits(string email, int count) {
    lock (credits) {
      credits[email] = count;
    }
  }

  private static void Serve() {
    while (true) {
      HttpListenerContext context = listener.GetContext();
      var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
      string email = form["email"] ?? "";
      byte[] answer;
      lock (credits) {
        if (context.Request.Url.AbsolutePath == "/test" && credits.TryGetValue(email, out int count) && count >= int.Parse(form["test"])) {
          credits[email] = count - int.Parse(form["test"]);
        }
        answer = Encoding.UTF8.GetBytes(credits.TryGetValue(email, out int left) && left > 0 ? "\"" + left + "\"" : "null");
      }
      context.Response.OutputStream.Write(answer, 0, answer.Length);
      context.Response.Close();
    }
  }
}
