// Stand-in for NGUI: TweenTransform, a tween of position, rotation and scale from one transform to another.
using UnityEngine;

public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;

    private bool _hasStart;
    private Vector3 _startPosition;
    private Quaternion _startRotation;
    private Vector3 _startScale;

    /// <summary>Without a `from`, the tween starts from where the object was when it first moved.</summary>
    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (to == null)
        {
            return;
        }
        Transform t = transform;
        if (from != null)
        {
            _startPosition = from.position;
            _startRotation = from.rotation;
            _startScale = from.localScale;
        }
        else if (!_hasStart)
        {
            _hasStart = true;
            _startPosition = t.position;
            _startRotation = t.rotation;
            _startScale = t.localScale;
        }
        t.position = Vector3.Lerp(_startPosition, to.position, factor);
        t.rotation = Quaternion.Slerp(_startRotation, to.rotation, factor);
        t.localScale = Vector3.Lerp(_startScale, to.localScale, factor);
    }
}
