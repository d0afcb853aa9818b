namespace LanteTra.Tools.Unity
{
	/// <summary>
	/// Unit conversions of the car physics: the engine keeps its speed as a "ratio", the shaft's
	/// angular velocity in radians per second; RPM is revolutions per minute.
	/// </summary>
	public static class Utils
	{
		/// <summary>Multiply a ratio (rad/s) by this to get RPM: 60 / 2π.</summary>
		public const float ratioToRPM = 60f / (2f * UnityEngine.Mathf.PI);

		/// <summary>Multiply RPM by this to get a ratio (rad/s): 2π / 60.</summary>
		public const float RPMToRatios = (2f * UnityEngine.Mathf.PI) / 60f;
	}
}
