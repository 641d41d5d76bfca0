/*
 * Every time the camera renders, this effect puts the colour texture, tint, noise texture, their
 * strengths and a fixed sample distance of 1 on the material, then blits the rendered image
 * through that material into the destination.
 */
#pragma warning disable 168

using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu ("Image Effects/Color Effect")]
public class ColorEffect : ImageEffectBase
{
	public Texture colorTexture;
	public float colorPower;
	
	public Color color;
	
	public Texture noiseTexture;
	public float noisePower;
	
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		material.SetTexture("_ColorTex", colorTexture);
		material.SetFloat("_ColorPower", colorPower);
		
		material.SetColor("_Color", color);
		
		material.SetTexture("_NoiseTex", noiseTexture);
		material.SetFloat("_NoisePower", noisePower);
		
		material.SetFloat("_SampleDistance", 1.0f);
		
		Graphics.Blit (source, destination, material);
	}
}
