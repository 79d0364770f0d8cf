using System;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	/// <summary>
	/// Tracks which camera view the player is on; the desk, monitor and camera-map buttons switch
	/// it.
	/// </summary>
	public class CameraManager : MonoBehaviour
	{
		private static CameraManager _instance;
		public static CameraManager Instance
		{
			get
			{
				// Falls back to a scene search because FNHBMManager subscribes in its OnEnable,
				// before this Awake runs.
				if (_instance == null)
				{
					_instance = FindAnyObjectByType<CameraManager>();
				}
				return _instance;
			}
			private set { _instance = value; }
		}

		[field: SerializeField] public CameraEntry DeskCameraEntry { get; private set; }
		[field: SerializeField] public CameraEntry MonitorCameraEntry { get; private set; }
		public CameraEntry CurrentEntry { get; private set; }

		public event Action<CameraEntry> OnCameraEntryChanged;

		private void Awake()
		{
			Instance = this;
			CurrentEntry = DeskCameraEntry;
		}

		public void SwitchCamera(CameraEntry entry)
		{
			CurrentEntry = entry;
			OnCameraEntryChanged?.Invoke(entry);
		}
	}
}
