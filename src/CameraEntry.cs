using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	/// <summary>
	/// One camera view. Its GameObject's name is matched to a map node's name, so a room's camera
	/// must be named after the room.
	/// </summary>
	public class CameraEntry : MonoBehaviour
	{
	}
}
