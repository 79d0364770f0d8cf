/*
 * Asset pairing a jumpscare's sound and image with its duration, which defaults to 2.
 */
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
	[CreateAssetMenu(fileName = "JumpscareDefinition", menuName = "FNHBM/Jumpscare Definition")]
	public class JumpscareDefinition : ScriptableObject
	{
		[field: SerializeField] public AudioClip Sound { get; private set; }
		[field: SerializeField] public Sprite Image { get; private set; }
		[field: SerializeField] public float Duration { get; private set; } = 2f;
	}
}
