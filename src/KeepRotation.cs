/*
 * Pins this object's world rotation every late frame to its starting rotation or a serialized
 * value.
 */
using UnityEngine;

public class KeepRotation : MonoBehaviour {
  [SerializeField] bool _keepOriginalRotation = true;
  [SerializeField] Quaternion _rotation = Quaternion.identity;

  private void Start() {
    if (_keepOriginalRotation) {
      _rotation = transform.rotation;
    }
  }

  private void LateUpdate() {
    transform.rotation = _rotation;
  }
}
