using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Advances the time of day and hands the daylight intensity to every registered module each frame.
/// </summary>
public class DayNightCycle : MonoBehaviour
{
	[SerializeField] float dayLength = 120f;

	// 0 is midnight, 0.5 is noon.
	float timeOfDay;

	List<DNModuleBase> modules = new List<DNModuleBase>();


	public void AddModule( DNModuleBase module )
	{
		modules.Add( module );
	}

	public void RemoveModule( DNModuleBase module )
	{
		modules.Remove( module );
	}

	void Update()
	{
		timeOfDay = ( timeOfDay + Time.deltaTime / dayLength ) % 1f;

		// Rises from 0 at midnight to 1 at noon, then falls back.
		float intensity = 1 - Mathf.Abs( 2 * timeOfDay - 1 );

		foreach (var module in modules)
			module.UpdateModule( intensity );
	}
}
