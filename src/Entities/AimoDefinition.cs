/*
 * Builds an Aimo entity for one night's entry by finding its start room in the map, then copying
 * the definition's forbidden rooms and, if present, the entry's hourly aggressiveness schedule
 * onto it.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
	public class AimoDefinition : EntityDefinition
	{
		public override Entity MakeEntity(EntityEntry entry, GameMap gameMap)
		{
			MapNode startNode = gameMap[entry.StartRoomName];
			if (startNode == null)
			{
				Debug.LogError($"Start room '{entry.StartRoomName}' not found for {entry.Name}");
				// An unknown start room produces no entity at all.
				return null;
			}

			// Create Base Entity
			var entity = new AimoEntity(entry.Definition, entry.Aggressiveness, startNode);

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
