/*
 * Holds the decal tools' settings, including the world radius, normal limits, pattern, colour,
 * tiling and opacity. RollTileOffset sets each axis of tileOffset to a random value from 0 to 1.
 */
using UnityEngine;

public class DecalSettings : MonoBehaviour
{
    public float radius = 0.05f;
    public float normalFront = 2f;
    public float normalFade = 0.02f;
    public Texture2D patternTexture;
    public bool tiling;
    public Color color = Color.black;
    public float tileSize = 0.25f;
    public Vector2 tileOffset;
    public float opacity = 1f;
    public float targetAlpha = 1f;

    public void RollTileOffset()
    {
        tileOffset = new Vector2(Random.value, Random.value);
    }
}
