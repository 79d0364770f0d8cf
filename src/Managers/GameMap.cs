using System.Collections.Generic;

namespace ZenleVia.FiveNightsHosBengansMormor.Managers
{
	/// <summary>
	/// The rooms of the house; the first node added is the root, the bedroom every path leads to.
	/// </summary>
	public class GameMap
	{
		public List<MapNode> Nodes { get; } = new List<MapNode>();
		public MapNode Root => Nodes.Count > 0 ? Nodes[0] : null;

		/// <summary>
		/// Null for a name that no room has.
		/// </summary>
		public MapNode this[string name] => Nodes.Find(node => node.Name == name);

		public void AddRange(params MapNode[] nodes)
		{
			Nodes.AddRange(nodes);
		}
	}
}
