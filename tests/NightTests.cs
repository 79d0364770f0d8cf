/*
 * Tests for the house scene's night logic: map baking, doors, power, the hour schedule, cameras,
 * restarting and the developer console. Each test calls Start with a night number, which seeds
 * Unity's random generator with 1 before loading, so entity moves and threat levels repeat from
 * run to run. Dispose unloads the scene after each test. Some tests set PersistentSettings before
 * Start to check how finishing a night changes the unlocked count.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZenleVia.FiveNightsHosBengansMormor.Managers;

namespace ZenleVia.FiveNightsHosBengansMormor.Tests
{
	public class NightTests : NightTest
	{
		[Fact]
		public void MapBakesDepthsDirectionsAndBackLinks()
		{
			Start(0);
			string[] rooms = { "Bedroom", "BedroomDoorLeft", "LeftCorridorNear", "LeftCorridorFar", "Hall", "Bathroom", "Garage" };
			// Depth rises by one at each step of the chain as listed, from Bedroom at 0 to Garage
			// at 6.
			Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6 }, rooms.Select(room => Room(room).Depth));
			MapNode hall = Room("Hall");
			Assert.Equal(new[] { Room("RightCorridorFar") }, hall.ForwardNodes);
			Assert.Equal(new[] { Room("LivingRoom") }, hall.SidewaysNodes);
			Assert.Equal(new[] { Room("Bathroom") }, hall.BackwardNodes);
			Assert.Equal(new[] { Room("LeftCorridorNear") }, Room("BedroomDoorLeft").BackLinks);
			Assert.Empty(Room("Garage").BackLinks);
		}

		[Fact]
		public void DoorLinksFollowTheirDoorAndUnknownRoomsAreNull()
		{
			Start(0);
			// HasDoorTo returns whether a door joins the two rooms and reports through the out
			// value whether that door is open, which follows the left door toggle.
			Assert.True(Room("BedroomDoorLeft").HasDoorTo(Room("Bedroom"), out bool open));
			Assert.True(open);
			Manager.ToggleLeftDoor();
			Room("BedroomDoorLeft").HasDoorTo(Room("Bedroom"), out open);
			Assert.False(open);
			Assert.False(Room("Hall").HasDoorTo(Room("Bathroom"), out _));
			// An unknown name is expected to give null from the map lookup, not an exception.
			Assert.Null(Room("Attic"));
		}

		[Fact]
		public void NightStartsWithFullPowerOpenDoorsAndItsEntities()
		{
			Start(1);
			Assert.Equal(new[] { "[usage] 1", "[hour] 0", "[night started] 1" }, Events);
			Assert.Equal(100f, Manager.Power, 0.1f);
			Assert.True(Manager.LeftDoorOpen && Manager.RightDoorOpen);
			Assert.Equal(new[] { "Wanderer in Garage at 3", "Aimo in DiningRoom at 2", "Bengan in Hall at 5", "Hermelin in MormorsBedroom at 1" },
				Manager.GetEntities().Select(entity => $"{entity.Name} in {entity.CurrentRoom.Name} at {entity.ThreatLevel}"));
		}

		[Fact]
		public void NightPastTheLastLoadsTheMainMenu()
		{
			Start(2);
			Assert.Equal("MainMenu", Engine.RequestedScene);
			Assert.Empty(Events);
		}

		[Fact]
		public void HoursApplyTheScheduleAndTheLastOneEndsTheNight()
		{
			// Reset to 0 first, so the final check of 2 shows that finishing night 1 unlocks the
			// night after it.
			PersistentSettings.UnlockedNights = 0;
			Start(1);
			string[] levels = new string[6];
			Wait(1);
			for (int hour = 1; hour <= 6; hour++)
			{
				// Calming three entities before each wait means each sample shows only what the
				// schedule set during that wait. Hermelin is never calmed and stays at 1
				// throughout.
				Calm("Wanderer", "Aimo", "Bengan");
				Wait(90);
				levels[hour - 1] = string.Join(",", Manager.GetEntities().Select(entity => entity.ThreatLevel));
			}
			// For example, the fourth sample "8,0,12,1" means Wanderer reached 8 and Bengan
			// reached 12 during that stretch.
			Assert.Equal(new[] { "0,0,0,1", "0,0,0,1", "0,6,0,1", "8,0,12,1", "0,0,0,1", "0,0,0,1" }, levels);
			Assert.Equal(Enumerable.Range(0, 7).Select(hour => $"[hour] {hour}"), Events.Where(line => line.StartsWith("[hour]")));
			Assert.Contains("[night ended] 1", Events);
			Assert.Equal(2, PersistentSettings.UnlockedNights);
		}

		[Fact]
		public void ReplayingAnEarlierNightKeepsLaterNightsUnlocked()
		{
			// Starting from 5 and finishing night 0 must leave the count at 5, so a finished night
			// never lowers it.
			PersistentSettings.UnlockedNights = 5;
			Start(0);
			Calm("Wanderer");
			Wait(181);
			Assert.Contains("[night ended] 0", Events);
			Assert.Equal(5, PersistentSettings.UnlockedNights);
		}

		[Fact]
		public void ClosedDoorsRaiseUsageAndDrainPower()
		{
			Start(0);
			Calm("Wanderer");
			Manager.ToggleLeftDoor();
			Manager.ToggleRightDoor();
			Assert.False(Manager.LeftDoorOpen || Manager.RightDoorOpen);
			float power = Manager.Power;
			Wait(10);
			// With both doors closed, usage is 3 and ten seconds cost 17 power, which works out to
			// 1.7 per second.
			Assert.Equal(power - 17f, Manager.Power, 0.05f);
			Manager.ToggleLeftDoor();
			Assert.True(Manager.LeftDoorOpen);
			// Usage starts at 1, goes up by one for each closed door and falls by one when a door
			// reopens.
			Assert.Equal(new[] { "[usage] 1", "[usage] 2", "[usage] 3", "[usage] 2" }, Events.Where(line => line.StartsWith("[usage]")));
		}

		[Fact]
		public void OutageForcesTheDoorsOpenAndRefusesToggles()
		{
			Start(0);
			Calm("Wanderer");
			Manager.ToggleLeftDoor();
			Manager.ToggleRightDoor();
			Wait(60);
			Assert.Contains("[power depleted]", Events);
			Assert.Equal(0f, Manager.Power);
			Assert.True(Manager.LeftDoorOpen && Manager.RightDoorOpen);
			// After the outage, usage drops back to 1, and the toggle that follows leaves the left
			// door open.
			Assert.Equal(1, Manager.CurrentUsage);
			Manager.ToggleLeftDoor();
			Assert.True(Manager.LeftDoorOpen);
		}

		[Fact]
		public void CamerasSetTheWatchedRoomAndTheMonitor()
		{
			Start(0);
			Assert.False(Manager.IsCameraMonitorUp());
			Camera("Kitchen");
			Assert.True(Manager.IsPlayerWatchingNode(Room("Kitchen")));
			Assert.True(Manager.IsCameraMonitorUp());
			// The "monitor" entry lowers the monitor and stops the watched room from counting.
			Camera("monitor");
			Assert.False(Manager.IsPlayerWatchingNode(Room("Kitchen")));
			Assert.False(Manager.IsCameraMonitorUp());
		}

		[Fact]
		public void RestartDropsPendingRunsAndStartsTheNightAgain()
		{
			Start(1);
			Calm("Wanderer", "Aimo");
			// Bengan at 50 with the left door closed and his room watched should start a run
			// within the waits that follow.
			Console("SetThreatLevel Bengan 50");
			Manager.ToggleLeftDoor();
			Wait(13);
			Camera(Entity("Bengan").CurrentRoom.Name);
			Wait(1);
			Assert.Contains(Events, line => line.StartsWith("[bengan run]"));
			Manager.RestartCurrentNight();
			// Clearing after the restart means the five-second check looks only at lines from the
			// new night, so a run begun before the restart must not block or jumpscare.
			Events.Clear();
			Wait(5);
			Assert.DoesNotContain(Events, line => line.StartsWith("[blocked]") || line.StartsWith("[jumpscare]"));
			Assert.True(Manager.LeftDoorOpen);
			Assert.Equal(0, Manager.CurrentHour);
			Assert.Equal("Hall", Entity("Bengan").CurrentRoom.Name);
		}

		[Fact]
		public void ConsoleSetsThreatRoomAndBenganState()
		{
			Start(1);
			// "aimo" in lowercase matches Aimo, so the console's entity lookup ignores case.
			Assert.True(Console("SetThreatLevel aimo 7").Single().Success);
			Assert.Equal(7, Entity("Aimo").ThreatLevel);
			Assert.True(Console("SetEntityRoom Wanderer Kitchen").Single().Success);
			Assert.Equal("Kitchen", Entity("Wanderer").CurrentRoom.Name);
			Console("SetBenganState 2");
			Assert.Contains("[state] Bengan stage 2", Events);
		}

		[Fact]
		public void ConsoleAnswersUnknownEntitiesAndRoomsWithAnError()
		{
			Start(1);
			Assert.Equal(("Entity 'Nobody' not found.", false), Console("SetThreatLevel Nobody 3").Single());
			Assert.Equal(("Entity 'Nobody' not found.", false), Console("SetEntityRoom Nobody Kitchen").Single());
			Assert.Equal(("Room 'Attic' not found.", false), Console("SetEntityRoom Aimo Attic").Single());
		}
	}
}
