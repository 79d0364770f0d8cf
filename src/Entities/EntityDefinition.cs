/*
 * ScriptableObject describing one enemy type: its name, jumpscare, and the audio sets played for
 * its moves and door thuds. MakeEntity is the factory that turns a night's EntityEntry into a live
 * Entity placed on the GameMap. It returns null when the start room name does not resolve.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
	[CreateAssetMenu(fileName = "EntityDefinition", menuName = "FNHBM/Entity Definition")]
	public class EntityDefinition : ScriptableObject
	{
		[field: SerializeField] public string EntityName { get; private set; }
		[field: SerializeField] public string StartRoomName { get; private set; }
		[field: SerializeField] public string[] ForbiddenRooms { get; private set; }
		
		[Header("Jumpscare")]
		[field: SerializeField] public JumpscareDefinition Jumpscare { get; private set; }

		/// <summary>
		/// The start room, aggressiveness, forbidden rooms and schedule are all read from entry,
		/// not from this asset's StartRoomName or ForbiddenRooms. No context is passed, so the
		/// Entity binds to FNHBMManager.Instance.
		/// </summary>
		public virtual Entity MakeEntity(EntityEntry entry, GameMap gameMap)
		{
			MapNode start = gameMap[entry.StartRoomName];
			if (start == null)
			{
				Debug.LogError($"Start room '{entry.StartRoomName}' not found for {entry.Name}");
				return null;
			}

			var e = new Entity(entry.Definition, entry.Aggressiveness, start);

			foreach (var forbidden in entry.ForbiddenRooms)
				e.AddForbiddenRoom(forbidden);

			if (entry.AggressivenessIncreases != null)
				e.SetDifficultySchedule(entry.AggressivenessIncreases);

			return e;
		}


		[Serializable]
		public struct AudioEntry
		{
			public static AudioEntry Empty => new AudioEntry() { Volume = 0f, Audio = null };


			[Range(0f, 1f)]
			public float Volume;
			public Vector2 PitchRange;
			[Tooltip("The max allowed depth (nodes away from root) the sound can be heard from")]
			public int MaxDepth;
			public AudioResource Audio;


			/// <summary>
			/// Equality compares only Audio and Volume. An entry with null audio and zero volume
			/// therefore equals Empty whatever its PitchRange or MaxDepth.
			/// </summary>
			public static bool operator ==(AudioEntry a, AudioEntry b)
			{
				return a.Audio == b.Audio && a.Volume == b.Volume;
			}
			public static bool operator !=(AudioEntry a, AudioEntry b)
				=> !(b == a);
			public override readonly bool Equals(object obj)
			{
				if (obj is AudioEntry entry &&
					Audio == entry.Audio &&
					Volume == entry.Volume)
					return true;
				else
					return false;
			}
			public override readonly int GetHashCode()
				=> HashCode.Combine(Audio, Volume);
		}

		[Serializable]
		public struct MoveAudioEntry
		{
			/// <summary>
			/// Room this group of sounds is tied to, matched by name.
			/// </summary>
			public string RoomName;
			public AudioEntry[] MoveAudioEntries;
		}


		[Header("Movement Audio")]
		[field: SerializeField] public MoveAudioEntry[] MoveToAudioEntries { get; private set; } = Array.Empty<MoveAudioEntry>();
		[field: SerializeField] public MoveAudioEntry[] MoveFromAudioEntries { get; private set; } = Array.Empty<MoveAudioEntry>();
		[field: SerializeField] public AudioEntry[] DefaultMoveAudioEntries { get; private set; } = Array.Empty<AudioEntry>();

		[Header("Misc Audio")]
		[field: SerializeField] public AudioEntry[] DoorThudAudioEntries { get; private set; } = Array.Empty<AudioEntry>();
	}
}
