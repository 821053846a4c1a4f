/*
 * Moves a UI arrow back and forth between two points, spending interval seconds on each leg and
 * flipping direction through _odd.
 */
using UnityEngine;

public sealed class PointerArrow : MonoBehaviour
{
    public RectTransform rectTr;
    public RectTransform targetTr;

    public Vector3 offset;

    public float interval = 0.5f;

    float _ticks;
    Vector3 _fromPos;
    Vector3 _toPos;
    bool _odd = true;

    // Use this for initialization
    void Awake()
    {
        if(rectTr == null)
        {
            rectTr = gameObject.GetComponent<RectTransform>();
        }
        float size = (float)Screen.width / (float)Screen.height;
        // size is sqrt(aspect × 3/4), which is 1 at 4:3; at 16:9 it is sqrt(1.333) ≈ 1.155,
        // widening the leftward shift of 0.45 × screen width × size.
        size = Mathf.Sqrt(size * 3.0f / 4.0f);
        _fromPos = rectTr.localPosition;
        _fromPos.x -= Screen.width * size * 0.9f / 2.0f;
        _toPos = _fromPos + offset * rectTr.sizeDelta.x * 0.2f;
    }

    void Update()
    {
        if(_odd)
        {
            rectTr.localPosition = Vector3.Lerp(_fromPos, _toPos, _ticks / interval);
        }
        else
        {
            rectTr.localPosition = Vector3.Lerp(_toPos, _fromPos, _ticks / interval);
        }
        _ticks += Time.deltaTime;
        if(_ticks >= interval)
        {
            _ticks -= interval;
            _odd = !_odd;
        }
    }
}
