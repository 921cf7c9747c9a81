/*
 * Drives the moon light from daylight intensity, strengthening it as day fades.
 */
using UnityEngine;

public class MoonModule : DNModuleBase
{
	[SerializeField] Light moon;
	[SerializeField] Gradient moonColor;

	[SerializeField] float baseIntensity;


	public override void UpdateModule( float intensity )
	{
		moon.color = moonColor.Evaluate( 1 - intensity );
		// At intensity 1 only the 0.05 floor remains; at 0 it reaches baseIntensity + 0.05.
		moon.intensity = (1 - intensity) * baseIntensity + 0.05f;
	}
}
