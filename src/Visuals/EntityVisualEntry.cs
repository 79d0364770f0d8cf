/*
 * Serializable links from an entity's name to the scene objects that show it, one object or one
 * per stage.
 */
using System;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Visuals
{
	[Serializable]
	public struct EntityVisualEntry
	{
		public string EntityName;
		public GameObject VisualObject;
	}

	[Serializable]
	public struct StatefulEntityVisualEntry
	{
		public string EntityName;
		[Tooltip("Index 0 = Stage 0, Index 1 = Stage 1, etc.")]
		public GameObject[] StageObjects;
	}
}
