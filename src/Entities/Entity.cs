/*
 * Base enemy that walks the map graph. Each MoveAI call rolls whether to move, picks an action,
 * then picks a neighbouring node by weighted random choice. The move then either succeeds, is
 * stopped by a closed door, or reaches the root node. Every move goes through ChangeRoom, which
 * records the previous room for the backtrack penalty and reports to the shared IGameContext; the
 * context also receives block and jumpscare notifications. ThreatLevel drives both the move chance
 * and the node weights, and NotifyHourChanged can replace it from the hourly schedule. Subclasses
 * override the protected virtual steps, or report ShouldTickContinuously and implement Tick.
 */
using System;
using System.Collections.Generic;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Util.DevCon;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
	public class Entity
	{
		/// <summary>
		/// Holds room names, not nodes; PickWeighted skips any candidate whose Name is in this set.
		/// </summary>
		private readonly HashSet<string> forbiddenRooms = new HashSet<string>();
		/// <summary>
		/// Maps an hour to the threat level that replaces the current one when that hour is
		/// announced.
		/// </summary>
		private readonly Dictionary<int, int> difficultySchedule = new Dictionary<int, int>();
		protected readonly IGameContext context;

		public EntityDefinition Definition { get; set; }
		public string Name => Definition != null ? Definition.EntityName : "Unknown";
		public int ThreatLevel { get; private set; }
		public MapNode CurrentRoom { get; protected set; }
		public MapNode StartRoom { get; protected set; }

		protected MapNode previousRoom;

		/// <summary>
		/// A null context falls back to FNHBMManager.Instance, read once here and kept for the
		/// entity's lifetime.
		/// </summary>
		public Entity(EntityDefinition definition, int threatLevel, MapNode startRoom, IGameContext context = null)
		{
			this.Definition = definition;
			this.ThreatLevel = threatLevel;
			this.CurrentRoom = startRoom;
			this.StartRoom = startRoom;
			this.previousRoom = null;
			this.context = context ?? FNHBMManager.Instance;
		}

		public void AddForbiddenRoom(string roomName)
		{
			if (!forbiddenRooms.Contains(roomName))
				forbiddenRooms.Add(roomName);
		}

		/// <summary>
		/// A later entry for the same hour overwrites an earlier one. The definitions only call
		/// this with a non-null array.
		/// </summary>
		public void SetDifficultySchedule(EntityEntry.AggressivenessIncreaseEntry[] schedule)
		{
			difficultySchedule.Clear();
			foreach (var entry in schedule)
			{
				difficultySchedule[entry.Hour] = entry.NewBaseAggressiveness;
			}
		}

		/// <summary>
		/// Hours missing from the schedule leave ThreatLevel unchanged.
		/// </summary>
		public void NotifyHourChanged(int newHour)
		{
			if (difficultySchedule.TryGetValue(newHour, out int newSkill))
			{
				int oldSkill = ThreatLevel;
				this.ThreatLevel = newSkill;
				Debug.Log($"<color=orange>[AI UPDATE]</color> {Name} changed AI Level: {oldSkill} -> {this.ThreatLevel}");
			}
		}

		public virtual bool ShouldTickContinuously => false;


		public virtual void Tick() { }

		public virtual void MoveAI()
		{
			if (CurrentRoom.Connections.Count == 0) return;
			if (!ShouldAttemptMove()) return;

			EntityAction action = DecideNextAction();
			// The base DecideNextAction never returns Hesitate, so this early exit only matters to
			// overrides.
			if (action == EntityAction.Hesitate) return;

			MapNode targetNode = SelectTargetNode(action);
			if (targetNode != null)
				AttemptMoveTo(targetNode, action);
		}

		protected void ChangeRoom(MapNode newRoom, bool isQuiet = false)
		{
			var oldRoom = this.CurrentRoom;
			this.previousRoom = oldRoom;
			this.CurrentRoom = newRoom;
			context.NotifyEntityMoved(this, oldRoom, newRoom, isQuiet);
		}

		protected virtual bool ShouldAttemptMove()
		{
			// Worked example: level 3 gives 15, so rolls 0–14 of the 0–99 range pass (15%). Being
			// adjacent to the root raises that to at least 25%. Level 20 or more always passes.
			if (ThreatLevel <= 0) return false;

			// Simple movement chance: ThreatLevel * 5%, boosted next to root
			float chance = ThreatLevel * 5f;
			if (CurrentRoom.Connections.Contains(context.GameMap.Root))
				chance = Mathf.Max(chance, 25f);

			return UnityEngine.Random.Range(0, 100) < chance;
		}

		protected virtual EntityAction DecideNextAction()
		{
			// Ten outcomes: 0–4 Advance (50%), 5–7 Roam (30%), 8–9 Retreat (20%).
			int roll = UnityEngine.Random.Range(0, 10);

			if (roll < 5) return EntityAction.Advance;
			if (roll < 8) return EntityAction.Roam;
			return EntityAction.Retreat;
		}

		/// <summary>
		/// Each action falls back to broader node lists when its preferred list yields nothing.
		/// Retreat never falls back to all connections, so it can return null, and MoveAI then
		/// stays put.
		/// </summary>
		protected virtual MapNode SelectTargetNode(EntityAction action)
		{
			MapNode target = null;

			switch (action)
			{
				case EntityAction.Advance:
					target = PickWeighted(CurrentRoom.ForwardNodes);
					if (target == null) target = PickWeighted(CurrentRoom.SidewaysNodes);
					if (target == null) target = PickWeighted(CurrentRoom.Connections);
					break;
				case EntityAction.Retreat:
					target = PickWeighted(CurrentRoom.BackwardNodes);
					if (target == null) target = PickWeighted(CurrentRoom.SidewaysNodes);
					break;
				case EntityAction.Roam:
					target = PickWeighted(CurrentRoom.SidewaysNodes);
					if (target == null) target = PickWeighted(CurrentRoom.Connections);
					break;
			}
			return target;
		}

		protected void AttemptMoveTo(MapNode target, EntityAction actionDebug)
		{
			// The door check runs before the root check, so a closed door into the root counts as
			// a block rather than a jumpscare.
			if (CurrentRoom.HasDoorTo(target, out bool isOpen) && !isOpen)
			{
				OnDoorBlocked(target);
				return;
			}

			if (target == context.GameMap.Root)
			{
				OnEnterRoot();
				return;
			}

			OnMoveSuccessful(target, actionDebug);
		}

		/// <summary>
		/// When the blocked target is not the root, nothing happens and the entity stays in its
		/// current room.
		/// </summary>
		protected virtual void OnDoorBlocked(MapNode target)
		{
			// If they get blocked, they reset to start OR stop
			if (target == context.GameMap.Root)
				OnDoorBlocked();
		}

		protected virtual void OnDoorBlocked()
		{
			ChangeRoom(StartRoom);
			// ChangeRoom has just set previousRoom to the position the entity was blocked from.
			// Clearing it removes the backtrack penalty after the reset.
			previousRoom = null;

			Debug.Log($"<color=green>CLANK!</color> {Name} blocked by door.");
			Debug.Log($"{Name} resets to {StartRoom.Name}.");
			context.NotifyEntityBlocked(this);
		}

		protected virtual void OnEnterRoot()
		{
			ChangeRoom(context.GameMap.Root);
			context.NotifyEntityJumpscare(this);
			Debug.Log($"<color=red>SCREECH!</color> {Name} entered the root node!");
		}

		protected virtual void OnMoveSuccessful(MapNode target, EntityAction action)
		{
			ChangeRoom(target);
			Debug.Log($"{Name} ({action}) moved to {CurrentRoom.Name} [D:{CurrentRoom.Depth}]");
		}

		/// <summary>
		/// Each allowed node is added to a bag weight times, and one entry is drawn uniformly.
		/// Example: Depth 3 at ThreatLevel 7 gives 10 - 3 + 3 = 10 copies. The room just left gets
		/// only one copy, and a deep node still gets at least one.
		/// </summary>
		protected MapNode PickWeighted(List<MapNode> nodes)
		{
			if (nodes == null || nodes.Count == 0) return null;

			List<MapNode> weightedBag = new List<MapNode>();

			foreach (var node in nodes)
			{
				if (forbiddenRooms.Contains(node.Name)) continue;

				// Backtrack penalty (only a single copy in the bag)
				if (node == previousRoom)
				{
					weightedBag.Add(node);
					continue;
				}

				// Add weighted copies
				int weight = Mathf.Max(1, 10 - node.Depth + (ThreatLevel / 2));
				for (int i = 0; i < weight; i++) weightedBag.Add(node);
			}

			// Reached when every candidate was forbidden.
			if (weightedBag.Count == 0) return null;
			return weightedBag[UnityEngine.Random.Range(0, weightedBag.Count)];
		}


		/// <summary>
		/// Updates the first entity whose Name matches case-insensitively. The private ThreatLevel
		/// setter is reachable because this method is inside Entity.
		/// </summary>
		[ConsoleCommand("SetThreatLevel", "Sets the threat level of a specified entity.")]
		public static void SetThreatLevelCommand(Action<string, bool> response, string entityName, int newLevel)
		{
			var ctx = FNHBMManager.Instance;
			if (ctx == null)
			{
				response?.Invoke("Game context not available.", false);
				return;
			}

			foreach (var entity in ctx.GetEntities())
			{
				if (string.Equals(entity.Name, entityName, StringComparison.OrdinalIgnoreCase))
				{
					int old = entity.ThreatLevel;
					entity.ThreatLevel = newLevel;
					response?.Invoke($"Set aggressiveness of {entityName} from {old} to {newLevel}.", true);
					return;
				}
			}

			response?.Invoke($"Entity '{entityName}' not found.", false);
		}

		[ConsoleCommand("SetEntityRoom", "Moves a specified entity to a specified room.")]
		public static void SetRoomCommand(Action<string, bool> response, string entityName, string roomName)
		{
			var ctx = FNHBMManager.Instance;
			if (ctx == null)
			{
				response?.Invoke("Game context not available.", false);
				return;
			}

			// The map indexer yields null for an unknown room name.
			MapNode targetRoom = ctx.GameMap[roomName];
			if (targetRoom == null)
			{
				response?.Invoke($"Room '{roomName}' not found.", false);
				return;
			}

			foreach (var entity in ctx.GetEntities())
			{
				if (string.Equals(entity.Name, entityName, StringComparison.OrdinalIgnoreCase))
				{
					// Goes through ChangeRoom, so the move is reported non-quietly and
					// previousRoom is updated. Doors are not checked.
					entity.ChangeRoom(targetRoom);
					response?.Invoke($"Moved {entityName} to room '{roomName}'.", true);
					return;
				}
			}

			response?.Invoke($"Entity '{entityName}' not found.", false);
		}
	}
}
