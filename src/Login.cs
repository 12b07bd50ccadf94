/*
 * Handles sign-in by email and name. Stored details skip the panel and refresh the credits. New
 * details are checked through RequestManager, and an unknown email offers the credit purchase page
 * or continues without it. Credits, email and name are kept in PlayerPrefs for the menu to read.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Login : MonoBehaviour {
  public InputField Email;
  public InputField Name;
  public bool WasPaused;
  public GameObject GoToWebPanel;

  private void Start() {
    if (HasStoredInfo()) {
      PlayerPrefs.SetInt("Credits", RequestManager.Instance.GetCredits(PlayerPrefs.GetString("Email")));
      LoggedIn();
    }
  }

  public void LoggedIn() {
    Canvaser.Instance.MenuPanel.OpenMenu();
    gameObject.SetActive(false);
  }

  public void LogIn() {
    if (HasInputInfo()) {
      string response = RequestManager.Instance.PostRequestCheck(Email.text);

      // The literal reply "null" means the server does not know this email.
      if (response == "null") {
        GoToWebPanel.SetActive(true);
        return;
      }

      // Surrounding double quotes are trimmed before parsing, so "\"2222\"" becomes 2222; any
      // other non-numeric text makes int.Parse throw.
      PlayerPrefs.SetInt("Credits", int.Parse(response.Trim(new []{'\"'})));
      PlayerPrefs.SetString("Email", Email.text);
      PlayerPrefs.SetString("Name", Name.text);
      LoggedIn();
    }
  }

  public void OpenBuyCreditUrl(bool respond) {
    GoToWebPanel.SetActive(false);
    if (respond) {
      RequestManager.Instance.ToWeb = true;
      Application.OpenURL("http://credits-portal.example/site/start?email=" + Uri.EscapeDataString(Email.text) + "&name=" + Uri.EscapeDataString(Name.text));
    } else {
      // Declining the purchase still stores the entered details and fetches credits before opening
      // the menu.
      PlayerPrefs.SetString("Email", Canvaser.Instance.LoginPanel.Email.text);
      PlayerPrefs.SetString("Name", Canvaser.Instance.LoginPanel.Name.text);
      Canvaser.Instance.LoginPanel.gameObject.SetActive(false);
      PlayerPrefs.SetInt("Credits", RequestManager.Instance.GetCredits(PlayerPrefs.GetString("Email")));
      Canvaser.Instance.MenuPanel.OpenMenu();
    }
  }

  public bool HasInputInfo() {
    return !string.IsNullOrEmpty(Email.text) && !string.IsNullOrEmpty(Name.text);
  }
  
  public bool HasStoredInfo() {
    return !string.IsNullOrEmpty(PlayerPrefs.GetString("Email")) && !string.IsNullOrEmpty(PlayerPrefs.GetString("Name"));
  }

  public void LogOut() {
    // Clears every PlayerPrefs key, including the calibration text and test results, not only the
    // login details.
    PlayerPrefs.DeleteAll();
    gameObject.SetActive(true);
  }
}
