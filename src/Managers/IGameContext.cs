/*
 * Services an entity calls to reach the running game: the map, move, block and jumpscare
 * notifications, camera monitor queries, power drain, coroutines and sound effects.
 */
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using System.Collections;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Managers
{
	public interface IGameContext
	{
		GameMap GameMap { get; }
		void NotifyEntityMoved(Entity entity, MapNode from, MapNode to, bool isQuiet);
		void NotifyEntityBlocked(Entity entity);
		void NotifyEntityJumpscare(Entity entity);
		void UpdateEntityState(Entity entity, int state);
		void TriggerBenganRun(BenganEntity bengan, bool attackLeft, float runDuration, bool visualConfirm);
		bool IsPlayerWatchingNode(MapNode node);
		bool IsCameraMonitorUp();
		void DrainPower(float amount);
		Coroutine RunCoroutine(IEnumerator routine);
		void TriggerRandomSoundEffect(EntityDefinition.AudioEntry[] audioEntries, MapNode node);
	}
}
