using UnityEngine;

/// <summary>
/// Click and press callbacks for an object, like UIEventListener, with a lock and a cooldown
/// against repeated clicks.
/// </summary>
public class UJUIEventListener : MonoBehaviour
{
  public delegate void VoidDelegate(GameObject go);
  public delegate void BoolDelegate(GameObject go, bool state);

  public enum state
  {
    Normal,
    Lock,
  }

  public VoidDelegate onClick;
  public BoolDelegate onPress;

  /// <summary>
  /// Seconds after a click during which further clicks are ignored.
  /// </summary>
  public float cdTime;

  public state nowState = state.Normal;

  private float _lastClickTime = float.MinValue;

  /// <summary>
  /// A locked listener passes on no click.
  /// </summary>
  public bool isLock
  {
    get { return nowState == state.Lock; }
    set { nowState = value ? state.Lock : state.Normal; }
  }

  /// <summary>
  /// The listener of the object, added if it has none.
  /// </summary>
  public static UJUIEventListener Get(GameObject go)
  {
    UJUIEventListener listener = go.GetComponent<UJUIEventListener>();
    if (listener == null)
      listener = go.AddComponent<UJUIEventListener>();
    return listener;
  }

  private void OnClick()
  {
    if (isLock || Time.realtimeSinceStartup - _lastClickTime < cdTime)
      return;
    _lastClickTime = Time.realtimeSinceStartup;
    if (onClick != null)
      onClick(gameObject);
  }

  private void OnPress(bool isPressed)
  {
    if (onPress != null)
      onPress(gameObject, isPressed);
  }
}
