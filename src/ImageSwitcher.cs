/*
 * Component whose Start and Update callbacks are empty.
 */
using UnityEngine;

public class ImageSwitcher : MonoBehaviour {
  
  void Start () {
  }
  
  void Update () {
  }
}
