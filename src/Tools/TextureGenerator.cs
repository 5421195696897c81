using UnityEngine;

namespace Tools
{
    public static class TextureGenerator
    {
        //----------------------------------------------------------------------
        // a size x size disc of 'color' ringed by 'borderColor' (borderWidth: the part of the radius),
        // transparent outside; 'smooth' softens the outer edge over a pixel
        public static Texture2D  CreateRadialTextureWithBorder( int size, Color color, float borderWidth, Color borderColor, bool smooth, bool mipmap )
        {
            var  texture = new Texture2D( size, size, TextureFormat.ARGB32, mipmap );
            float  radius = size / 2f;

            for ( int y = 0 ; y < size ; ++y )
            {
                for ( int x = 0 ; x < size ; ++x )
                {
                    float  dx = x + 0.5f - radius;
                    float  dy = y + 0.5f - radius;
                    float  d = Mathf.Sqrt( dx * dx + dy * dy ) / radius;

                    Color  c = d <= 1f - borderWidth ? color : borderColor;
                    c.a *= smooth ? Mathf.Clamp01( ( 1f - d ) * radius ) : ( d <= 1f ? 1f : 0f );
                    texture.SetPixel( x, y, c );
                }
            }
            texture.Apply();
            return texture;
        }
    }
}
