/*
 * Bengan climbs stages on the manager's four-second move passes, each pass rolling a ThreatLevel×2
 * percent chance. Reaching stage 3 puts him in a randomly chosen corridor and moves him on to
 * stage 4, where move passes stop. Each frame, Tick counts down any stun, plays rare sounds in
 * stages 0 and 1, and in stage 4 runs the ambush: being watched starts a three-second run, and
 * waiting too long starts a one-second one. The manager then checks the door; a block drains power
 * and resets him stunned, while an open door ends in OnEnterRoot.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
	public class BenganEntity : Entity
	{
		private int currentStage = 0;
		private const int MAX_STAGE = 3;

		private bool isRunning;
		private float stunTimer;
		private readonly MapNode leftCorridor;
		private readonly MapNode rightCorridor;
		private MapNode selectedCorridor;

		private float soundTimer;
		private const float SOUND_CHECK_INTERVAL = 1.0f;
		private const float SOUND_CHANCE = 0.014f;

		private float stealthTimer; // Time spent in the corridor
		private const float MAX_STEALTH_TIME = 20f; // Base max time before he rushes regardless
		private const float MIN_STEALTH_TIME = 5f;
		private const float NON_VISUAL_ARRIVE_TIME = 1.0f; // Time for non-visual attack to happen (warning time for the player to react)

		public override bool ShouldTickContinuously => true;

		public BenganEntity(EntityDefinition definition, int threatLevel, MapNode startRoom, IGameContext context = null) : base(definition, threatLevel, startRoom, context)
		{
			// Retrieve specific locations from definition
			var benganDefinition = definition as BenganDefinition;
			// this.context is needed because the constructor parameter of the same name shadows
			// the field.
			leftCorridor = this.context.GameMap[benganDefinition.LeftCorridor];
			rightCorridor = this.context.GameMap[benganDefinition.RightCorridor];
		}

		public override void MoveAI()
		{
			if (isRunning) return;
			if (stunTimer > 0) return;
			if (currentStage > MAX_STAGE) return; // Already in corridor

			if (!ShouldAttemptMove()) return;

			AdvanceStage();
		}

		protected override bool ShouldAttemptMove()
		{
			// ThreatLevel 10 gives 20, and Range(0, 100) returns 0 to 99, so 20 of 100 values
			// pass; a ThreatLevel of 50 or more always moves.
			float chance = ThreatLevel * 2;
			return UnityEngine.Random.Range(0, 100) < chance;
		}

		private void AdvanceStage()
		{
			currentStage++;

			// Listeners only ever receive states 0 to 3; the stealth stage 4 is never reported.
			context.UpdateEntityState(this, Mathf.Min(currentStage, MAX_STAGE));
			Debug.Log($"<color=orange>[BENGAN UPDATE]</color> {Name} advanced to stage {currentStage}.");

			// Move to a specific corridor when he advances to stage 3
			if (currentStage == MAX_STAGE)
			{
				// Only choose corridor when he reaches step 3
				selectedCorridor = UnityEngine.Random.value > 0.5f ? leftCorridor : rightCorridor;
				ChangeRoom(selectedCorridor, true);

				currentStage++; // Move to stealth stage
			}
		}
		public override void Tick()
		{
			if (stunTimer > 0)
			{
				stunTimer -= Time.deltaTime;
				return;
			}
			if (isRunning) return;

			// Sound Logic (Stage 0 & 1)
			if (currentStage == 0 || currentStage == 1)
			{
				soundTimer += Time.deltaTime;
				if (soundTimer >= SOUND_CHECK_INTERVAL)
				{
					soundTimer = 0;
					if (Random.value < SOUND_CHANCE) context.TriggerRandomSoundEffect(Definition.DefaultMoveAudioEntries, CurrentRoom);
				}
			}

			// Corridor Logic
			if (currentStage > MAX_STAGE)
			{
				HandleAmbushLogic();
			}
		}

		private void HandleAmbushLogic()
		{
			bool playerIsWatching = context.IsPlayerWatchingNode(selectedCorridor);

			// The first half second in the corridor is a grace period in which watching has no
			// effect.
			if (stealthTimer < 0.5f)
			{
				stealthTimer += Time.deltaTime;
				return;
			}

			if (playerIsWatching)
			{
				Debug.Log($"<color=orange>[BENGAN]</color> {Name} noticed the player is watching and is now running!");
				StartRunningAttack(true); // 3-second visual confirm
				return;
			}

			// ThreatLevel 10 gives 20 − 5 = 15 s, and a ThreatLevel of 30 or more clamps to 5 s.
			float dynamicMaxTime = Mathf.Clamp(MAX_STEALTH_TIME - (ThreatLevel * 0.5f), MIN_STEALTH_TIME, MAX_STEALTH_TIME);

			if (stealthTimer >= dynamicMaxTime)
			{
				Debug.Log($"<color=orange>[BENGAN]</color> {Name} waited too long and is now sneaking!");
				StartRunningAttack(false); // 1-second sneak
				return;
			}

			stealthTimer += Time.deltaTime;
		}

		private void StartRunningAttack(bool visualConfirm)
		{
			isRunning = true;
			stealthTimer = 0;
			bool attackLeft = (selectedCorridor == leftCorridor);

			Debug.Log($"<color=red>FLUSH!</color> {Name} is coming from the {(attackLeft ? "LEFT" : "RIGHT")}!");

			float runDuration = visualConfirm ? 3.0f : NON_VISUAL_ARRIVE_TIME;
			context.TriggerBenganRun(this, attackLeft, runDuration, visualConfirm);
		}

		public void OnAttackBlocked()
		{
			Debug.Log($"{Name} was blocked and is resetting.");

			// ThreatLevel 10 gives 0.5, a coin flip for a full reset; at 20 or above Random.value
			// never exceeds 1, so he only falls back to stage 1.
			float threatOffset = Mathf.Clamp(ThreatLevel, 0, 20) / MAX_STEALTH_TIME;
			bool totallyReset = Random.value > threatOffset;

			// Integer division: ThreatLevel 12 drains 1 + 2 = 3 power.
			context.DrainPower(1 + (ThreatLevel / 5));
			ResetBengan(totallyReset);
		}

		public void OnAttackSuccessful()
		{
			OnEnterRoot();
		}

		private void ResetBengan(bool totallyReset)
		{
			isRunning = false;
			stealthTimer = 0;
			soundTimer = 0;

			// ThreatLevel 10 gives a stun of 9 to 14 seconds; above 25 the range starts below
			// zero, and a non-positive draw means no stun.
			float stunOffset = 15f - ThreatLevel * 0.6f;
			stunTimer = Random.Range(stunOffset, stunOffset + 5f);

			currentStage = totallyReset ? 0 : 1;

			context.UpdateEntityState(this, currentStage);
			ChangeRoom(StartRoom, true);
			Debug.Log($"{Name} resets to {StartRoom.Name} and is stunned for {stunTimer:F1}s.");
		}
	}
}
