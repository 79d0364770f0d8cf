/*
 * Factory asset for the Hermelin enemy. It repeats the base MakeEntity steps but builds a
 * HermelinEntity, so the result is driven by Tick instead of wandering.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
	public class HermelinDefinition : EntityDefinition
	{
		public override Entity MakeEntity(EntityEntry entry, GameMap gameMap)
		{
			MapNode start = gameMap[entry.StartRoomName];
			if (start == null)
			{
				Debug.LogError($"Start room '{entry.StartRoomName}' not found for {entry.Name}");
				return null;
			}

			var e = new HermelinEntity(entry.Definition, entry.Aggressiveness, start);

			foreach (var forbidden in entry.ForbiddenRooms)
				e.AddForbiddenRoom(forbidden);

			if (entry.AggressivenessIncreases != null)
				e.SetDifficultySchedule(entry.AggressivenessIncreases);

			return e;
		}
	}
}
