using System;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	/// <summary>
	/// A bedroom door; FNHBMManager keeps its open flags and usage in step through
	/// OnDoorStateChanged.
	/// </summary>
	public class Door : MonoBehaviour
	{
		private bool isOpen = true;

		public event Action<bool> OnDoorStateChanged;

		/// <summary>
		/// Raises OnDoorStateChanged even when the state stays the same, so listeners can sync.
		/// </summary>
		public void SetOpen(bool open)
		{
			isOpen = open;
			OnDoorStateChanged?.Invoke(isOpen);
		}

		public void Toggle()
		{
			SetOpen(!isOpen);
		}
	}
}
