using UnityEngine;

public abstract class DNModuleBase : MonoBehaviour
{
	// reference to component controlling day-night cycle
	protected DayNightCycle dayNightControl;

	/// <summary>
	/// Performs all the updates needed by this module. Called each frame by DayNightCycle component.
	/// </summary>
	/// <param name="intensity"> Intensity of daylight, ranging from 0 to 1 (0=night, 1=daytime). </param>
	public abstract void UpdateModule( float intensity );


	#region PRIVATE_FUNCTIONS

	/// <summary>
	/// Registers with a DayNightCycle on the same GameObject when enabled and unregisters when
	/// disabled. Without that component, nothing is registered.
	/// </summary>
	void OnEnable()
	{
		dayNightControl = GetComponent<DayNightCycle>();

		if (dayNightControl != null)
			dayNightControl.AddModule( this );
	}

	void OnDisable()
	{
		if (dayNightControl != null)
			dayNightControl.RemoveModule( this );
	}

	#endregion
}
