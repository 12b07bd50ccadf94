/*
 * On enable, moves the object to the last sibling so it draws above its siblings.
 */
using UnityEngine;

public class PanelToTop : MonoBehaviour {
  private void OnEnable() {
    transform.SetAsLastSibling();
  }
}
