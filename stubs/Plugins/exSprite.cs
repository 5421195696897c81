// Stand-in for ex2D's exSprite (asset-store plug-in): a sprite component, only its tint colour.
using UnityEngine;

public class exSprite : MonoBehaviour
{
    public Color color = Color.white;
}
