/*
 * Counts a number shown in a UILabel either up from zero to _value or down from _value to zero, as
 * the tween's factor runs from 0 to 1.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class TweenValue : UITweener
{
  public enum CountStatus
  {
    Increase,
    Decrease
  }

  public CountStatus countStatus;
  public int _value;
  
  private UILabel _label;

  public int CountValue { get; private set; }

  public void SetValue(int value)
  {
    _value = value;
  }

  private void Awake()
  {
    _label = GetComponent<UILabel>();
  }

  private void OnEnable()
  {
    if (countStatus == CountStatus.Increase)
      CountValue = 0;
    else if (countStatus == CountStatus.Decrease)
      CountValue = _value;
    
    _label.text = CountValue.ToString();
  }

  /// <summary>
  /// Linear interpolation truncated to int: with _value 100 and factor 0.25, Increase shows 25 and
  /// Decrease shows 75.
  /// </summary>
  protected override void OnUpdate(float factor, bool isFinished)
  {
    if (countStatus == CountStatus.Increase)
      CountValue = (int) (0 * (1.0f - factor) + _value * factor);
    else
      CountValue = (int) (_value * (1.0f - factor) + 0 * factor);

    _label.text = CountValue.ToString();
  }
}
