using System.Collections.Specialized;
using System.Net;
using System.Text;
using UnityEngine;

public class RequestManager : MonoBehaviour {
  public static RequestManager Instance;
  public static string Url = "http://credits-portal.example/";
  public bool ToWeb;

  private void Awake() {
    Instance = this;
  }

  /// <summary>
  /// Answers "null" for an email without credits, else the count in quotes.
  /// </summary>
  public string PostRequestCheck(string email) {
    return Post("check", new NameValueCollection { { "email", email } });
  }

  public int GetCredits(string email) {
    string response = PostRequestCheck(email);
    return response == "null" ? 0 : int.Parse(response.Trim('\"'));
  }

  public void PostRequest(int test, string platform) {
    Post("test", new NameValueCollection { { "email", PlayerPrefs.GetString("Email") }, { "test", test.ToString() }, { "platform", platform } });
  }

  private string Post(string path, NameValueCollection values) {
    using (WebClient client = new WebClient()) {
      return Encoding.UTF8.GetString(client.UploadValues(Url + path, values));
    }
  }

  private void OnApplicationFocus(bool focus) {
    // Back from the purchase site, the credits of a stored user are read again.
    if (focus && ToWeb) {
      ToWeb = false;
      if (Canvaser.Instance.LoginPanel.HasStoredInfo()) {
        PlayerPrefs.SetInt("Credits", GetCredits(PlayerPrefs.GetString("Email")));
        Canvaser.Instance.MenuPanel.OpenMenu();
      }
    }
  }
}
