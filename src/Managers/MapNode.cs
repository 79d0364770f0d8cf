using System;
using System.Collections.Generic;

namespace ZenleVia.FiveNightsHosBengansMormor.Managers
{
	/// <summary>
	/// One room of the house map. Links are one-way unless made with Connect, and a door may gate a
	/// link.
	/// </summary>
	public class MapNode
	{
		private readonly Dictionary<MapNode, Func<bool>> doors = new Dictionary<MapNode, Func<bool>>();

		public string Name { get; private set; }
		public List<MapNode> Connections { get; } = new List<MapNode>();

		/// <summary>
		/// Steps to the root along connections, -1 when it cannot be reached; set by
		/// BakeMapDirections.
		/// </summary>
		public int Depth { get; set; }
		public List<MapNode> ForwardNodes { get; } = new List<MapNode>();
		public List<MapNode> BackwardNodes { get; } = new List<MapNode>();
		public List<MapNode> SidewaysNodes { get; } = new List<MapNode>();

		/// <summary>
		/// The nodes that lead into this one; null until BakeMapDirections hands them on.
		/// </summary>
		public List<MapNode> BackLinks { get; internal set; }

		public MapNode(string name)
		{
			Name = name;
		}

		public void Connect(MapNode other)
		{
			ConnectOneWay(other);
			other.ConnectOneWay(this);
		}

		public void ConnectOneWay(MapNode other)
		{
			Connections.Add(other);
		}

		/// <summary>
		/// The door's state is read through isOpen each time the link is checked.
		/// </summary>
		public void AddDoor(MapNode to, Func<bool> isOpen)
		{
			doors[to] = isOpen;
		}

		public bool HasDoorTo(MapNode to, out bool isOpen)
		{
			if (doors.TryGetValue(to, out Func<bool> doorOpen))
			{
				isOpen = doorOpen();
				return true;
			}
			isOpen = true;
			return false;
		}
	}
}
