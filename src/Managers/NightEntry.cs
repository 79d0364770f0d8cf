using System;

namespace ZenleVia.FiveNightsHosBengansMormor.Managers
{
	/// <summary>
	/// Describes summary night course, with enemies to spawn, hours and duration of hours.
	/// </summary>
	[Serializable]
	public struct NightEntry
	{
		/// <summary>
		/// Each entry spawns one entity for this night.
		/// </summary>
		public EntityEntry[] Entities;
		public int Hours;
		/// <summary>
		/// Real seconds per in-game hour; the night lasts Hours times this.
		/// </summary>
		public float HourDurationSeconds;
	}
}
