/*
 * Camera post-process that passes its angle, center and radius, together with the inherited
 * material, to ImageEffects.RenderDistortion for each rendered frame.
 */
using UnityEngine;

// Twirls the image around its center. Similar to vortex but with a hard center and controllable angle.


[AddComponentMenu("Image Effects/Displacement/Twirl")]
[ExecuteInEditMode]
public class TwirlEffect : ImageEffectBase 
{
    public Vector2 radius = new Vector2(0.3f,0.3f);
	public float angle = 50;
	public Vector2 center = new Vector2 (0.5f, 0.5f);
	
	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{		
		ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
	}
}
