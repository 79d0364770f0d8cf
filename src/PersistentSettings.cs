using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	/// <summary>
	/// Progress kept between sessions through PlayerPrefs.
	/// </summary>
	public static class PersistentSettings
	{
		private const string UnlockedNightsKey = "UnlockedNights";

		/// <summary>
		/// The highest night number the player may start.
		/// </summary>
		public static int UnlockedNights
		{
			get => PlayerPrefs.GetInt(UnlockedNightsKey);
			set
			{
				PlayerPrefs.SetInt(UnlockedNightsKey, value);
				PlayerPrefs.Save();
			}
		}
	}
}
