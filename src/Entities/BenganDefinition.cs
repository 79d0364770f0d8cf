using ZenleVia.FiveNightsHosBengansMormor.Managers;
using UnityEngine;
using UnityEngine.Audio;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
	public class BenganDefinition : EntityDefinition
	{
		[field: SerializeField] public AudioResource RunAudio { get; private set; }
		[field: SerializeField] public AudioResource StealthAudio { get; private set; }
		/// <summary>
		/// Room names looked up in the map when a Bengan is constructed; they default to the near
		/// corridors.
		/// </summary>
		[field: SerializeField] public string LeftCorridor { get; private set; } = "LeftCorridorNear";
		[field: SerializeField] public string RightCorridor { get; private set; } = "RightCorridorNear";
		[field: SerializeField] public string HallwayRoomName { get; private set; } = "Hall";

		public override Entity MakeEntity(EntityEntry entry, GameMap gameMap)
		{
			// Returns null when the room is missing; SpawnEntities adds that null to its list
			// unchecked.
			MapNode startNode = gameMap[entry.StartRoomName];
			if (startNode == null)
			{
				Debug.LogError($"Start room '{entry.StartRoomName}' not found for {entry.Name}");
				return null;
			}

			// Create Base Entity
			var entity = new BenganEntity(entry.Definition, entry.Aggressiveness, startNode);

			// Add forbidden rooms
			foreach (var room in entry.ForbiddenRooms)
			{
				entity.AddForbiddenRoom(room);
			}

			// Add aggressiveness increases
			if (entry.AggressivenessIncreases != null)
			{
				entity.SetDifficultySchedule(entry.AggressivenessIncreases);
			}

			return entity;
		}
	}
}
