/*
 * Tints the skybox material's sky and ground colors by sampling two gradients at the current
 * daylight intensity.
 */
using UnityEngine;

public class SkyboxModule : DNModuleBase
{
	[SerializeField] Gradient skyColor;
	[SerializeField] Gradient horizonColor;


	public override void UpdateModule( float intensity )
	{
		RenderSettings.skybox.SetColor( "_SkyTint", skyColor.Evaluate( intensity ) );
		RenderSettings.skybox.SetColor("_GroundColor", horizonColor.Evaluate( intensity ) ); 
    }
}
