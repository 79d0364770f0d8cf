/*
 * Serializable pair linking a room name to the UI button that selects its camera.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	[Serializable]
	public struct CameraMapEntry
	{
		public string RoomName;
		public Button CameraButton;
	}
}
