/*
 * Stationary enemy driven by Tick rather than MoveAI. While the monitor shows its start room it
 * may be summoned; once summoned, it appears at the root node the next time the monitor is
 * lowered. In that bedroom state, raising the monitor sends it back to its start room, while
 * keeping the monitor down for MAX_STARE_TIME seconds triggers a jumpscare. The flags and timers
 * form this state machine. wasMonitorUpLastFrame is written at the end of each Tick so the next
 * call can detect the up-to-down edge.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
	public class HermelinEntity : Entity
	{
		private bool isSummoned = false;
		private bool isInBedroom = false;
		private float stareTimer = 0f;
		private const float MAX_STARE_TIME = 4f;

		private float summonCheckTimer = 0f;
		private const float CHECK_INTERVAL = 0.1f;
		/// <summary>
		/// A check every 0.1 s at 0.001 per check gives roughly a 1% chance per second of
		/// continuous watching.
		/// </summary>
		private const float SUMMON_CHANCE_PER_CHECK = 0.001f;
		private bool wasMonitorUpLastFrame = false;


		public HermelinEntity(EntityDefinition definition, int threatLevel, MapNode startRoom, IGameContext context = null)
			: base(definition, threatLevel, startRoom, context) { }

		public override bool ShouldTickContinuously => true;

		public override void MoveAI() { } // Overridden to do nothing (Hermelin doesn't wander)

		public override void Tick()
		{

			bool isMonitorUp = context.IsCameraMonitorUp();

			if (isInBedroom)
				HandleBedroomStare(isMonitorUp);
			else
				HandleSummon(isMonitorUp, Time.deltaTime);

			wasMonitorUpLastFrame = isMonitorUp;
		}

		private void HandleSummon(bool isMonitorUp, float dt)
		{
			// if summoned and the player lowers the monitor, spawn in the bedroom
			if (isSummoned && wasMonitorUpLastFrame && !isMonitorUp)
			{
				SpawnInBedroom();
				return;
			}

			// don't try to summon if already summoned
			if (isSummoned)
				return;

			// accumulate timer while looking at the start room
			if (isMonitorUp && context.IsPlayerWatchingNode(StartRoom))
			{
				summonCheckTimer += dt;

				if (summonCheckTimer >= CHECK_INTERVAL)
				{
					// The timer is reset rather than reduced, so a long frame still yields at most
					// one roll.
					summonCheckTimer = 0f;
					if (Random.value < SUMMON_CHANCE_PER_CHECK)
					{
						Debug.Log($"<color=cyan>[HERMELIN]</color> {Name} has been summoned to the bedroom!");
						isSummoned = true;
					}
				}
			}
			else
				summonCheckTimer = 0f;
		}

		private void HandleBedroomStare(bool isMonitorUp)
		{
			if (isMonitorUp)
			{
				Debug.Log($"<color=cyan>[HERMELIN]</color>{Name} has gone reset since monitor is up.");
				ResetEntity();
				return;
			}

			stareTimer += Time.deltaTime;

			if (stareTimer >= MAX_STARE_TIME)
			{
				Debug.Log($"<color=cyan>[HERMELIN]</color> {Name} has jumpscared the player from the bedroom!");
				context.NotifyEntityJumpscare(this);
			}
		}

		private void SpawnInBedroom()
		{
			isInBedroom = true;
			stareTimer = 0f;
			isSummoned = false;
			// isSummoned was just cleared, so this move is reported as not quiet.
			ChangeRoom(context.GameMap.Root, isSummoned);
			Debug.Log($"<color=cyan>[HERMELIN]</color> {Name} has spawned in the bedroom!");
		}

		private void ResetEntity()
		{
			isInBedroom = false;
			isSummoned = false;
			stareTimer = 0f;
			summonCheckTimer = 0f;

			ChangeRoom(StartRoom, isSummoned);
			Debug.Log($"<color=cyan>[HERMELIN]</color> {Name} has reset to start room.");
		}
	}
}
