// Stand-in for NGUI: UIWidget, the base of everything drawn (colour, depth, size).
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        BottomLeft,
    }

    [SerializeField] private Color _color = Color.white;
    [SerializeField] private int _depth;
    [SerializeField] private int _width = 100;
    [SerializeField] private int _height = 100;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public override float alpha
    {
        get { return _color.a; }
        set { _color.a = value; }
    }

    public int depth
    {
        get { return _depth; }
        set { _depth = value; }
    }

    public int width
    {
        get { return _width; }
        set { _width = value; }
    }

    public int height
    {
        get { return _height; }
        set { _height = value; }
    }

    public Vector2 localSize
    {
        get { return new Vector2(_width, _height); }
    }

    /// <summary>The stand-in knows no texture sizes, so the size stays as set.</summary>
    public void MakePixelPerfect()
    {
    }
}
