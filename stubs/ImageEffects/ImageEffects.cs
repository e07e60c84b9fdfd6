// Stand-in for the legacy Standard Assets image effects: the shared distortion pass used by the
// twirl and vortex effects.
using UnityEngine;

public static class ImageEffects
{
    // Hands the distortion's rotation (radians), center and radius to the material and draws the
    // source through it into the destination.
    public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination,
        float angle, Vector2 center, Vector2 radius)
    {
        material.SetFloat("_Angle", angle * Mathf.Deg2Rad);
        material.SetVector("_Center", new Vector4(center.x, center.y, 0f, 0f));
        material.SetVector("_Radius", new Vector4(radius.x, radius.y, 0f, 0f));
        Graphics.Blit(source, destination, material);
    }
}
