/*
 * Camera post-process that sends its angle, center and radius with the inherited material to
 * ImageEffects.RenderDistortion; only the default radius differs from TwirlEffect.
 */
using UnityEngine;

// Twirls the image at the center, applying an ever growing twirl towards the image corners. 
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Displacement/Vortex")]
public class VortexEffect : ImageEffectBase 
{	
	public Vector2 radius = new Vector2(0.4f,0.4f);
	public float angle = 50;
	public Vector2 center = new Vector2 (0.5f, 0.5f);
	
	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
	}
}
