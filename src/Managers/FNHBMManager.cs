/*
 * Runs one night as a scene singleton. Start builds a fixed house graph, bakes each room's
 * distance to the map root and its forward, backward and sideways neighbours, then starts the
 * night held in InitialNight. While the night is active, Update calls MoveAI on every entity every
 * four seconds, advances hours, drains power by door state and ticks continuously ticking entities
 * each frame. As the entities' IGameContext, it turns their callbacks into events for listeners
 * and resolves Bengan's runs against door state after a delay. Door flags come from Door events,
 * and the watched room comes from camera changes.
 */
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.Util.DevCon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZenleVia.FiveNightsHosBengansMormor.Managers
{
	/// <summary>
	/// Inspector data for one entity in one night; name, start room and forbidden rooms are read
	/// through Definition, with placeholder values when it is null.
	/// </summary>
	[System.Serializable]
	public struct EntityEntry
	{
		public EntityDefinition Definition;
		public int Aggressiveness;

		public AggressivenessIncreaseEntry[] AggressivenessIncreases;

		public readonly string Name => Definition != null ? Definition.EntityName : "Unnamed Entity";
		public readonly string StartRoomName => Definition != null ? Definition.StartRoomName : "UndefinedRoom";
		public readonly string[] ForbiddenRooms => Definition != null ? Definition.ForbiddenRooms : Array.Empty<string>();

		/// <summary>
		/// Pairs of hour and new base aggressiveness, handed unchanged to the entity's
		/// SetDifficultySchedule.
		/// </summary>
		[System.Serializable]
		public struct AggressivenessIncreaseEntry
		{
			public int Hour;
			public int NewBaseAggressiveness;
		}
	}

	/// <summary>
	/// Order -100 runs this component's Awake and Update before those of scripts at the default
	/// order 0, so the singleton is assigned before they run.
	/// </summary>
	[DefaultExecutionOrder(-100)]
	public class FNHBMManager : MonoBehaviour, IGameContext
	{
		public delegate void EntityMovedDelegate(Entity entity, MapNode from, MapNode to, bool isQuiet);

		private static FNHBMManager _instance;
		public static FNHBMManager Instance
		{
			get
			{
				// Falls back to a scene search when called before Awake has assigned the instance;
				// Unity's overloaded null check also treats a destroyed instance as missing.
				if (_instance == null)
				{
					_instance = FindAnyObjectByType<FNHBMManager>();
				}
				return _instance;
			}
			private set { _instance = value; }
		}

		public GameMap GameMap { get; private set; } = new GameMap();

		/// <summary>
		/// These flags mirror the last value sent by each Door's state event rather than querying
		/// the doors.
		/// </summary>
		public bool RightDoorOpen { get; private set; } = true;
		public bool LeftDoorOpen { get; private set; } = true;
		public Door PhysicalRightDoor => rightDoor;
		public Door PhysicalLeftDoor => leftDoor;
		public int CurrentHour { get; private set; }
		public int CurrentNight { get; private set; }
		public int CurrentUsage { get; private set; } = 1;
		public float Power { get; private set; }
		public bool HasPower => Power > 0;
		/// <summary>
		/// This is static, so it outlives scene loads; Start reads it to pick the first night.
		/// </summary>
		public static int InitialNight { get; set; }

		[SerializeField] private NightEntry[] nights;

		[Header("Doors")]
		[SerializeField] private Door rightDoor;
		[SerializeField] private Door leftDoor;

		[Header("Power Settings")]
		[SerializeField] private float startPower = 100f;
		[Tooltip("Power drained per second just by existing.")]
		[SerializeField] private float passiveDrain = 0.1f;
		[Tooltip("Additional power drained per second PER closed door.")]
		[SerializeField] private float doorDrainCost = 0.8f;

		private readonly List<Entity> entities = new();
		private NightEntry currentNightEntry;
		private bool isNightActive = false;

		public event EntityMovedDelegate OnEntityMoved;
		public event Action<Entity> OnEntityBlocked;
		public event Action<Entity> OnEntityJumpscared;
		public event Action<BenganEntity, bool, float, bool> OnBenganRunTriggered;
		public event Action<Entity, int> OnEntityStateUpdated;
		public event Action<EntityDefinition.AudioEntry[], MapNode> OnRandomSoundEffectTriggered;
		public event Action<int> OnHourChanged;
		public event Action OnNightEnded;
		public event Action OnNightStarted;
		public event Action<float> OnPowerChanged;
		public event Action OnPowerDepleted;
		public event Action<int> OnUsageChanged;

		public void ToggleLeftDoor()
		{
			if (!HasPower) return; // Cannot change doors if unpowered
			leftDoor.Toggle();
		}

		public void ToggleRightDoor()
		{
			if (!HasPower) return; // Cannot change doors if unpowered
			rightDoor.Toggle();
		}

		public void NotifyEntityMoved(Entity entity, MapNode from, MapNode to, bool isQuiet)
		{
			OnEntityMoved?.Invoke(entity, from, to, isQuiet);
		}

		public void NotifyEntityBlocked(Entity entity)
		{
			OnEntityBlocked?.Invoke(entity);
		}

		public void NotifyEntityJumpscare(Entity entity)
		{
			OnEntityJumpscared?.Invoke(entity);
			// Ending the night here stops Update and makes any pending Bengan run resolve to
			// nothing.
			isNightActive = false;
		}

		public void UpdateEntityState(Entity entity, int state)
		{
			OnEntityStateUpdated?.Invoke(entity, state);
		}

		public void TriggerBenganRun(BenganEntity bengan, bool attackLeft, float runDuration, bool visualConfirm)
		{
			OnBenganRunTriggered?.Invoke(bengan, attackLeft, runDuration, visualConfirm);

			// This runs on the manager, so StopAllCoroutines in RestartCurrentNight cancels it.
			StartCoroutine(BenganRunCoroutine(bengan, attackLeft, runDuration));
		}

		private IEnumerator BenganRunCoroutine(BenganEntity bengan, bool attackLeft, float runDuration)
		{
			yield return new WaitForSeconds(runDuration);

			if (!isNightActive) yield break;

			// Door state is read when the run arrives, not when it starts, which gives the player
			// runDuration seconds to close the door.
			bool doorOpen = attackLeft ? LeftDoorOpen : RightDoorOpen;

			if (!doorOpen) // Door slams shut, Bengan stopped
			{
				UnityEngine.Debug.Log($"<color=green>{bengan.Name} was stopped by the {(attackLeft ? "LEFT" : "RIGHT")} door!</color>");
				// Listeners hear of the block before OnAttackBlocked drains power and resets
				// Bengan.
				NotifyEntityBlocked(bengan);
				bengan.OnAttackBlocked();
			}
			else // Bengan reaches bedroom
			{
				UnityEngine.Debug.Log($"<color=red>{bengan.Name} ran into the bedroom!</color>");
				bengan.OnAttackSuccessful();
			}
		}

		public bool IsPlayerWatchingNode(MapNode node)
		{
			// A reference comparison with the room set by the last camera change; that room stays
			// null until a change happens.
			return watchedNode == node;
		}

		public bool IsCameraMonitorUp()
		{
			if (CameraManager.Instance == null) return false;

			CameraEntry currentEntry = CameraManager.Instance.CurrentEntry;

			// Desk and monitor views count as the monitor being down; any other camera entry
			// counts as up.
			HashSet<CameraEntry> monitorDownEntries = new HashSet<CameraEntry>
			{
				CameraManager.Instance.DeskCameraEntry,
				CameraManager.Instance.MonitorCameraEntry
			};

			return !monitorDownEntries.Contains(currentEntry);
		}

		public void DrainPower(float amount)
		{
			// Power may go below zero here; listeners get the value clamped at 0, and the outage
			// then pins it to 0.
			Power -= amount;
			OnPowerChanged?.Invoke(Mathf.Max(0, Power));
			if (Power <= 0) TriggerPowerOutage();
		}

		public Coroutine RunCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine);
		}

		public void TriggerRandomSoundEffect(EntityDefinition.AudioEntry[] audioEntries, MapNode node)
		{
			OnRandomSoundEffectTriggered?.Invoke(audioEntries, node);
		}

		/// <summary>
		/// Raises only the state event for the first BenganEntity; the entity's own stage is left
		/// as it is.
		/// </summary>
		[ConsoleCommand("SetBenganState", "Sets the state of Bengan (0=Hidden, 1=Peeking, 2=Ready, 3=GONE)")]
		private void SetBenganState(Action<string, bool> response, int state)
		{
			Entity bengan = entities.Find(e => e is BenganEntity);
			UpdateEntityState(bengan, state);
		}

		public IReadOnlyCollection<Entity> GetEntities()
		{
			return entities.AsReadOnly();
		}

		private void Awake()
		{
			// A second manager destroys its own GameObject, so the existing instance stays in
			// charge.
			if (Instance != null && Instance != this)
			{
				Destroy(gameObject);
				return;
			}
			Instance = this;
		}

		private void OnEnable()
		{
			if (rightDoor) rightDoor.OnDoorStateChanged += HandleRightDoorState;
			if (leftDoor) leftDoor.OnDoorStateChanged += HandleLeftDoorState;

			// Camera changes are subscribed only here, so CameraManager.Instance must exist when
			// this component is enabled.
			if (CameraManager.Instance) CameraManager.Instance.OnCameraEntryChanged += HandleCameraChanged;
		}

		private void OnDisable()
		{
			if (rightDoor) rightDoor.OnDoorStateChanged -= HandleRightDoorState;
			if (leftDoor) leftDoor.OnDoorStateChanged -= HandleLeftDoorState;

			if (CameraManager.Instance) CameraManager.Instance.OnCameraEntryChanged -= HandleCameraChanged;
		}

		private void HandleRightDoorState(bool isOpen)
		{
			RightDoorOpen = isOpen;
			CalculateUsage();
		}

		private void HandleLeftDoorState(bool isOpen)
		{
			LeftDoorOpen = isOpen;
			CalculateUsage();
		}
		private void HandleCameraChanged(CameraEntry entry)
		{
			// Camera entries are matched to map rooms by the entry's object name.
			watchedNode = GameMap[entry.name];
		}

		private MapNode watchedNode = null;

		// Timers
		private float moveTimer = -1f;
		private float hourTimer = -1f;

		private void Start()
		{
			if (rightDoor) rightDoor.SetOpen(true);
			if (leftDoor) leftDoor.SetOpen(true);

			// Nodes must exist before baking, and baking must finish before StartNight, because
			// entity constructors look up rooms and Aimo reads BackLinks.
			InitializeMap();
			BakeMapDirections();
			StartNight(InitialNight);
		}

		public void RestartCurrentNight()
		{
			UnityEngine.Debug.Log($"Restarting Night {CurrentNight}...");

			isNightActive = false;
			// Cancels pending Bengan runs and Aimo's monitor wait from the previous attempt.
			StopAllCoroutines();

			if (rightDoor) rightDoor.SetOpen(true);
			if (leftDoor) leftDoor.SetOpen(true);

			StartNight(CurrentNight);
		}

		public void StartNight(int nightNumber)
		{
			// Going past the last configured night returns to the main menu.
			if (nightNumber >= nights.Length)
			{
				SceneManager.LoadScene("MainMenu");
				return;
			}

			CurrentNight = nightNumber;
			CurrentHour = 0;
			currentNightEntry = nights[nightNumber];

			Power = startPower;
			CalculateUsage();
			// CalculateUsage raises its event only when usage changes, so the event is raised here
			// unconditionally to set up listeners.
			OnUsageChanged?.Invoke(CurrentUsage);
			OnPowerChanged?.Invoke(Power); // Initialize UI

			// Spawning replaces last night's entities, which discards their state.
			SpawnEntities();

			moveTimer = 0;
			hourTimer = 0;
			isNightActive = true;

			UnityEngine.Debug.Log($"Starting Night {CurrentNight}.");
			OnHourChanged?.Invoke(0);
			OnNightStarted?.Invoke();
		}

		private void Update()
		{
			if (!isNightActive) return;

			float dt = Time.deltaTime;

			moveTimer += dt;
			// Time beyond four seconds is dropped by resetting to 0 rather than subtracting.
			if (moveTimer >= 4.0f)
			{
				moveTimer = 0;
				UpdateEntityMovements();
			}

			hourTimer += dt;
			if (hourTimer >= currentNightEntry.HourDurationSeconds)
			{
				hourTimer = 0;
				AdvanceHour();
			}

			if (HasPower)
			{
				// With default settings, both doors closed drain 0.1 + 0.8 + 0.8 = 1.7 per second,
				// so 100 power lasts about 59 seconds; with both doors open it lasts 1000 seconds.
				float drainRate = passiveDrain;
				if (!RightDoorOpen) drainRate += doorDrainCost;
				if (!LeftDoorOpen) drainRate += doorDrainCost;

				Power -= drainRate * dt;
				OnPowerChanged?.Invoke(Mathf.Max(0, Power));

				// Once Power is 0, HasPower is false, so this branch raises the outage only once
				// per night.
				if (Power <= 0) TriggerPowerOutage();
			}

			foreach (var entity in entities)
			{
				if (entity.ShouldTickContinuously)
				{
					entity.Tick();
				}
			}
		}

		private void CalculateUsage()
		{
			// Base usage is 1 (the light). Doors add +1 each.
			int newUsage = 1;
			// One closed door gives usage 2, and both closed give 3.
			if (!RightDoorOpen) newUsage++;
			if (!LeftDoorOpen) newUsage++;

			if (newUsage != CurrentUsage)
			{
				CurrentUsage = newUsage;
				OnUsageChanged?.Invoke(CurrentUsage);
			}
		}

		private void TriggerPowerOutage()
		{
			UnityEngine.Debug.Log("<color=red>POWER OUTAGE!</color>");
			Power = 0;

			// Force Doors Open (Automatically turns off their drain and drops usage to 1)
			if (!RightDoorOpen) rightDoor.SetOpen(true);
			if (!LeftDoorOpen) leftDoor.SetOpen(true);

			OnPowerDepleted?.Invoke();
		}

		private void AdvanceHour()
		{
			CurrentHour++;
			OnHourChanged?.Invoke(CurrentHour);
			foreach (var ent in entities) ent.NotifyHourChanged(CurrentHour);

			// With Hours set to 6, the night ends when CurrentHour reaches 6, right after the
			// hour-6 event.
			if (CurrentHour >= currentNightEntry.Hours) EndNight();
		}

		private void EndNight()
		{
			isNightActive = false;

			UnityEngine.Debug.Log($"<color=yellow>Night {CurrentNight} Completed!</color>");
			// Math.Max keeps a higher unlock when an earlier night is replayed.
			PersistentSettings.UnlockedNights = Math.Max(PersistentSettings.UnlockedNights, CurrentNight + 1);
			OnNightEnded?.Invoke();
		}

		/// <summary>
		/// Connect links two rooms both ways, while ConnectOneWay links only from the first room to
		/// the second. As a result the corridors lead only toward the bedroom doors, and the porch
		/// and garage can only be left.
		/// </summary>
		private void InitializeMap()
		{
			// Create Nodes
			var bedroom = new MapNode("Bedroom");

			var bedroomDoorRight = new MapNode("BedroomDoorRight");
			var bedroomDoorLeft = new MapNode("BedroomDoorLeft");

			var leftC_Near = new MapNode("LeftCorridorNear");
			var leftC_Far = new MapNode("LeftCorridorFar");

			var rightC_Near = new MapNode("RightCorridorNear");
			var rightC_Far = new MapNode("RightCorridorFar");

			var livingRoom = new MapNode("LivingRoom");
			var hall = new MapNode("Hall");
			var bath = new MapNode("Bathroom");
			var mormorRoom = new MapNode("MormorsBedroom");
			var kitchen = new MapNode("Kitchen");
			var porch = new MapNode("FrontPorch");
			var diningRoom = new MapNode("DiningRoom");
			var garage = new MapNode("Garage");

			bedroomDoorRight.ConnectOneWay(bedroom);
			bedroomDoorLeft.ConnectOneWay(bedroom);

			// The lambdas read the door flags each time they are called, so the map sees the
			// current door state rather than the state at build time.
			bedroomDoorRight.AddDoor(bedroom, () => RightDoorOpen);
			bedroomDoorLeft.AddDoor(bedroom, () => LeftDoorOpen);

			leftC_Far.ConnectOneWay(leftC_Near);

			leftC_Near.ConnectOneWay(bedroomDoorLeft);

			rightC_Far.ConnectOneWay(rightC_Near);
			rightC_Near.ConnectOneWay(bedroomDoorRight);

			livingRoom.ConnectOneWay(leftC_Far);
			hall.ConnectOneWay(rightC_Far);

			livingRoom.Connect(hall);
			hall.Connect(bath);

			livingRoom.Connect(mormorRoom);
			livingRoom.Connect(kitchen);
			kitchen.Connect(mormorRoom);
			porch.ConnectOneWay(kitchen);

			kitchen.Connect(diningRoom);
			garage.ConnectOneWay(kitchen);

			GameMap.AddRange(bedroom, bedroomDoorRight, bedroomDoorLeft, leftC_Near, leftC_Far, rightC_Near, rightC_Far, livingRoom, hall, bath, mormorRoom, kitchen, porch, diningRoom, garage);
		}
		private void SpawnEntities()
		{
			entities.Clear();

			foreach (var entry in currentNightEntry.Entities)
			{
				// Let the definition build it
				Entity newEntity = entry.Definition.MakeEntity(entry, GameMap);

				entities.Add(newEntity);

				UnityEngine.Debug.Log($"Spawned {newEntity.Name} in {newEntity.StartRoom.Name} (Start AI: {newEntity.ThreatLevel})");
			}
		}

		private void BakeMapDirections()
		{
			if (GameMap.Nodes.Count == 0) return;

			var backLinks = new Dictionary<MapNode, List<MapNode>>();

			// The same lists are handed to the nodes, where Aimo's retreat reads them.
			foreach (var node in GameMap.Nodes)
				backLinks[node] = node.BackLinks = new List<MapNode>();

			// An edge from node to neighbor records node as a back link of neighbor, meaning a
			// room that neighbor can be entered from.
			foreach (var node in GameMap.Nodes)
			{
				foreach (var neighbor in node.Connections)
				{
					// Neighbours outside GameMap.Nodes get no back links and are never reached by
					// the search.
					if (backLinks.ContainsKey(neighbor))
						backLinks[neighbor].Add(node);
				}
			}

			var root = GameMap.Root;

			foreach (var node in GameMap.Nodes)
				node.Depth = -1;

			// A breadth-first search backwards along back links gives each room the fewest moves
			// to the root; rooms that cannot reach the root keep -1.
			Queue<MapNode> queue = new Queue<MapNode>();
			queue.Enqueue(root);
			root.Depth = 0;

			while (queue.Count > 0)
			{
				var current = queue.Dequeue();

				foreach (var parent in backLinks[current])
				{
					if (parent.Depth == -1)
					{
						parent.Depth = current.Depth + 1;
						queue.Enqueue(parent);
					}
				}
			}

			// If Bedroom is the root, Hall has depth 4, so RightCorridorFar (3) is forward,
			// LivingRoom (4) sideways and Bathroom (5) backward; neighbours with depth -1 go into
			// none of the three lists.
			foreach (var node in GameMap.Nodes)
			{
				node.ForwardNodes.Clear();
				node.BackwardNodes.Clear();
				node.SidewaysNodes.Clear();

				foreach (var neighbor in node.Connections)
				{
					if (neighbor.Depth == -1) continue;

					if (neighbor.Depth < node.Depth)
						node.ForwardNodes.Add(neighbor);
					else if (neighbor.Depth > node.Depth)
						node.BackwardNodes.Add(neighbor);
					else
						node.SidewaysNodes.Add(neighbor);
				}
			}
		}

		private void UpdateEntityMovements()
		{
			foreach (var entity in entities)
			{
				// Every entity, Bengan included, gets MoveAI on each pass; Bengan's per-frame
				// logic runs separately through Tick.
				entity.MoveAI();
			}
		}
	}
}
