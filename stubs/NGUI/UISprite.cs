// Stand-in for NGUI: UISprite, a widget that shows one sprite of an atlas.
using UnityEngine;

public class UISprite : UIWidget
{
    [SerializeField] private UIAtlas _atlas;
    [SerializeField] private string _spriteName;

    public UIAtlas atlas
    {
        get { return _atlas; }
        set { _atlas = value; }
    }

    public string spriteName
    {
        get { return _spriteName; }
        set { _spriteName = value; }
    }
}
