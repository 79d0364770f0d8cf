/*
 * Aimo skips its move while the player's camera shows its current room; otherwise it advances nine
 * times in ten and roams the rest of the time. When a door blocks it, it falls back one or two
 * steps along first back links. Reaching the root starts a coroutine on the game context, which
 * waits for the camera monitor to come down before the jumpscare.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using System.Collections;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
	public class AimoEntity : Entity
	{
		public AimoEntity(EntityDefinition definition, int threatLevel, MapNode startRoom, IGameContext context = null) : base(definition, threatLevel, startRoom, context) { }

		public override void MoveAI()
		{
			if (context.IsPlayerWatchingNode(CurrentRoom))
			{
				Debug.Log($"<color=purple>[AIMO]</color> {Name} hesitates because the player is watching.");
				return;
			}
			base.MoveAI();
		}

		protected override EntityAction DecideNextAction()
		{
			// Aimo is mostly aggressive
			if (Random.value < 0.90f) return EntityAction.Advance;
			return EntityAction.Roam;
		}

		protected override void OnDoorBlocked()
		{
			// BackLinks are filled by the manager's map bake, and a room that nothing connects
			// into has an empty list.
			if (CurrentRoom.BackLinks == null || CurrentRoom.BackLinks.Count == 0)
			{
				Debug.LogWarning($"{Name} blocked at {CurrentRoom.Name} but has no path back! Resetting to start.");
				base.OnDoorBlocked();
				return;
			}

			var prevNode1 = CurrentRoom.BackLinks[0];

			// With no second back link, both choices land on the same room.
			var prevNode2 = prevNode1.BackLinks != null && prevNode1.BackLinks.Count > 0 ? prevNode1.BackLinks[0] : prevNode1;

			var selectedNode = Random.value < 0.50f ? prevNode1 : prevNode2;

			ChangeRoom(selectedNode, true);
			Debug.Log($"<color=purple>[AIMO]</color> {Name} blocked. Retreated to {selectedNode.Name}.");
			context.NotifyEntityBlocked(this);
		}

		protected override void OnEnterRoot()
		{
			ChangeRoom(context.GameMap.Root, true);

			Debug.Log($"<color=purple>[AIMO]</color> {Name} has entered the root room. Triggering special event!");

			context.RunCoroutine(WaitForMonitorDownCoroutine());
		}

		private IEnumerator WaitForMonitorDownCoroutine()
		{
			// With no CameraManager this counts as monitor down, so the wait ends at once.
			while (context.IsCameraMonitorUp())
			{
				yield return null;
			}

			yield return new WaitForSeconds(0.5f);

			Debug.Log($"<color=purple>[AIMO]</color> {Name} notices the monitor is down and proceeds to move.");
			context.NotifyEntityJumpscare(this);
		}
	}
}
