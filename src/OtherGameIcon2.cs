/*
 * Fills an icon with a game entry's title and id and shows a texture on the icon's renderer.
 */
using UnityEngine;

/// <summary>
/// An icon of the "other games" panel
/// </summary>
public class OtherGameIcon2 : MonoBehaviour
{
    public string  Title;
    public string  Uid;

    //--------------------------------------------------------------------------
    public void  SetGameData( OtherGamesDataProvider2.GameEntry entry, Texture defaultIcon )
    {
        Title = entry.Title;
        Uid = entry.Uid;
        // The icon starts with the default texture; SetIconTexture can replace it later.
        SetIconTexture( defaultIcon );
    }

    //--------------------------------------------------------------------------
    public void  SetIconTexture( Texture texture )
    {
        // Reading renderer.material gives this renderer its own material instance, so other icons
        // keep their textures.
        renderer.material.mainTexture = texture;
    }
}
