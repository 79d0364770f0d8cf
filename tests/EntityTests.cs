/*
 * Plays nights of the scene that HouseScene builds in code, through the NightTest helpers. Each
 * test starts a night, drives it with console commands, door toggles, camera switches and waits,
 * and then checks the rooms the entities end up in and the announce lines gathered in Events.
 * Where an outcome depends on random moves, a test loops a bounded number of times, so it fails
 * rather than hangs.
 */
using System.Linq;
using Xunit;

namespace ZenleVia.FiveNightsHosBengansMormor.Tests
{
	public class EntityTests : NightTest
	{
		[Fact]
		public void WandererCreepsIntoTheBedroomThroughAnOpenDoor()
		{
			Start(0);
			Console("SetThreatLevel Wanderer 20");
			// There are at most 40 waits of 4 s, so 160 s, which is less than night 0's six
			// 30-second hours (180 s). The night cannot end before the wanderer gets in.
			for (int i = 0; i < 40 && !Events.Contains("[jumpscare] Wanderer"); i++) Wait(4);
			Assert.Contains(Events, line => line.StartsWith("[moved] Wanderer: Garage -> "));
			Assert.Equal("Bedroom", Entity("Wanderer").CurrentRoom.Name);
			// After the jumpscare, 60 s is two night-0 hours, and the hour must not change in that
			// time.
			int hour = Manager.CurrentHour;
			Wait(60);
			Assert.Equal(hour, Manager.CurrentHour);
		}

		[Fact]
		public void ClosedBedroomDoorSendsTheWandererBackToItsStart()
		{
			Start(0);
			Console("SetEntityRoom Wanderer BedroomDoorRight");
			Console("SetThreatLevel Wanderer 20");
			// Doors start open, so this one toggle closes the right door.
			Manager.ToggleRightDoor();
			Wait(12);
			Assert.Contains("[moved] Wanderer: BedroomDoorRight -> Garage", Events);
			Assert.Contains("[blocked] Wanderer", Events);
			Assert.DoesNotContain("[jumpscare] Wanderer", Events);
		}

		[Fact]
		public void WandererNeverEntersAForbiddenRoom()
		{
			Start(0);
			Console("SetThreatLevel Wanderer 20");
			// The wanderer is put back in the Hall before each 4-second wait, so it keeps choosing
			// among the Hall's neighbours. Bathroom is in its forbidden list.
			for (int i = 0; i < 30; i++)
			{
				Console("SetEntityRoom Wanderer Hall");
				Wait(4);
			}
			Assert.Contains(Events, line => line.StartsWith("[moved] Wanderer: Hall -> "));
			Assert.DoesNotContain(Events, line => line.EndsWith("-> Bathroom"));
		}

		[Fact]
		public void AimoInTheBedroomStrikesOnceTheMonitorIsLowered()
		{
			Start(1);
			Calm("Wanderer", "Bengan");
			Console("SetEntityRoom Aimo BedroomDoorLeft");
			Console("SetThreatLevel Aimo 20");
			Camera("Kitchen");
			// Aimo must reach the Bedroom while another room is on camera. Once the desk view is
			// back, the strike must come after 3 frames and by 8 frames.
			Wait(4.5f);
			Assert.Equal("Bedroom", Entity("Aimo").CurrentRoom.Name);
			Wait(10);
			Camera("desk");
			Wait(0.3f);
			Assert.DoesNotContain("[jumpscare] Aimo", Events);
			Wait(0.5f);
			Assert.Contains("[jumpscare] Aimo", Events);
		}

		[Fact]
		public void AimoHoldsStillWhileItsRoomIsWatched()
		{
			Start(1);
			Calm("Wanderer", "Bengan");
			Console("SetThreatLevel Aimo 20");
			Camera("DiningRoom");
			Wait(20);
			Assert.Equal("DiningRoom", Entity("Aimo").CurrentRoom.Name);
		}

		[Fact]
		public void AimoBlockedAtAClosedDoorRetreatsOneOrTwoRooms()
		{
			Start(1);
			Calm("Wanderer", "Bengan");
			Console("SetThreatLevel Aimo 20");
			Manager.ToggleLeftDoor();
			for (int i = 0; i < 8; i++)
			{
				Console("SetEntityRoom Aimo BedroomDoorLeft");
				Wait(4);
			}
			const string blocked = "[moved] Aimo: BedroomDoorLeft -> ";
			// Across eight tries at the closed left door, the quiet retreats must cover both
			// corridor rooms and no other room.
			Assert.Equal(new[] { "LeftCorridorFar (quiet)", "LeftCorridorNear (quiet)" },
				Events.Where(line => line.StartsWith(blocked) && line.EndsWith("(quiet)")).Select(line => line.Substring(blocked.Length)).Distinct().OrderBy(room => room));
			Assert.Contains("[blocked] Aimo", Events);
		}

		[Fact]
		public void BenganAdvancesHidesAndRunsInThroughAnOpenDoor()
		{
			Start(1);
			Calm("Wanderer", "Aimo");
			Console("SetThreatLevel Bengan 50");
			Wait(13);
			// Where keeps the order of Events, so the three stages must each appear once and in
			// this order.
			Assert.Equal(new[] { "[state] Bengan stage 1", "[state] Bengan stage 2", "[state] Bengan stage 3" }, Events.Where(line => line.StartsWith("[state]")));
			Assert.Contains(Entity("Bengan").CurrentRoom.Name, new[] { "LeftCorridorNear", "RightCorridorNear" });
			Wait(10);
			// Bengan is off camera and both doors are still open, so his run takes 1 s and ends in
			// a jumpscare.
			Assert.Contains(Events, line => line.StartsWith("[bengan run] Bengan") && line.EndsWith(" in 1s"));
			Assert.Contains("[jumpscare] Bengan", Events);
		}

		[Fact]
		public void BenganMakesRandomSoundsWhileHidden()
		{
			Start(1);
			Calm("Wanderer", "Aimo", "Bengan");
			// At 170 s this is still within night 1's second 90-second hour.
			Wait(170);
			Assert.Contains("[sound] in Hall", Events);
		}

		[Fact]
		public void BenganSeenRunsForThreeSecondsAndAClosedDoorResetsHim()
		{
			Start(1);
			Calm("Wanderer", "Aimo");
			Console("SetThreatLevel Bengan 50");
			Wait(13);
			Camera(Entity("Bengan").CurrentRoom.Name);
			Wait(1);
			Assert.Contains(Events, line => line.StartsWith("[bengan run] Bengan") && line.EndsWith(" in 3s, seen"));
			// Both doors are closed because the side he runs from is random.
			Manager.ToggleLeftDoor();
			Manager.ToggleRightDoor();
			float power = Manager.Power;
			Wait(3);
			Assert.Contains("[blocked] Bengan", Events);
			Assert.Equal("Hall", Entity("Bengan").CurrentRoom.Name);
			// The expected drop is 1.7 × 3 + 11 = 16.1, allowed to be off by 0.2.
			Assert.Equal(power - 1.7f * 3 - 11, Manager.Power, 0.2f);
			Assert.DoesNotContain("[jumpscare] Bengan", Events);
		}

		[Fact]
		public void HermelinSummonedOnCameraStrikesAfterFourSecondsInTheBedroom()
		{
			SummonHermelin();
			// The strike must come after 3.5 s and by 4.5 s.
			Wait(3.5f);
			Assert.DoesNotContain("[jumpscare] Hermelin", Events);
			Wait(1);
			Assert.Contains("[jumpscare] Hermelin", Events);
		}

		[Fact]
		public void RaisingTheMonitorSendsHermelinHome()
		{
			SummonHermelin();
			Camera("Kitchen");
			// A single 0.1-second frame on another camera is enough.
			Wait(0.1f);
			Camera("desk");
			Wait(5);
			Assert.Contains("[moved] Hermelin: Bedroom -> MormorsBedroom", Events);
			Assert.DoesNotContain("[jumpscare] Hermelin", Events);
		}

		/// <summary>
		/// Watches Hermelin's room with the monitor up, lowering it now and then, until it is in the
		/// bedroom; the others are kept still.
		/// </summary>
		private void SummonHermelin()
		{
			Start(1);
			// Each round spends 10 s watching Hermelin's room and one frame on the desk. Forty
			// rounds (404 s) fit inside night 1's 540 s.
			for (int i = 0; i < 40 && Entity("Hermelin").CurrentRoom.Name != "Bedroom"; i++)
			{
				Calm("Wanderer", "Aimo", "Bengan");
				Camera("MormorsBedroom");
				Wait(10);
				Camera("desk");
				Wait(0.1f);
			}
			Assert.Contains("[moved] Hermelin: MormorsBedroom -> Bedroom", Events);
		}
	}
}
