/*
 * Slides this object's local position from where it sat at Start toward _End, reaching it after
 * time seconds, then holding there.
 */
using UnityEngine;

public class MagicMove : MonoBehaviour {
  public MagicBehaviour _Be;
  public Vector3 _End;
  public float time;
  private Vector3 _Start;
  private float _CurTime;

  void Start()
  {
    _Start = transform.localPosition;
  }

  void FixedUpdate()
  {
    _CurTime += Time.deltaTime;
    if (_CurTime > time) {
      _CurTime = time;
    }
    transform.localPosition = Vector3.Lerp(_Start, _End, _CurTime / time);
  }
}
