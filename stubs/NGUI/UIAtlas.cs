// Stand-in for NGUI: UIAtlas, the sprite sheet that sprites draw from.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial;
}
