// Stand-in for NGUI: UITexture, a widget that shows a whole texture.
using UnityEngine;

public class UITexture : UIWidget
{
    [SerializeField] private Texture _mainTexture;
    [SerializeField] private Material _material;
    [SerializeField] private Shader _shader;

    public Texture mainTexture
    {
        get { return _mainTexture; }
        set { _mainTexture = value; }
    }

    public Material material
    {
        get { return _material; }
        set { _material = value; }
    }

    public Shader shader
    {
        get { return _shader; }
        set { _shader = value; }
    }
}
