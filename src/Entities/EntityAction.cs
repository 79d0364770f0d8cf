/*
 * Possible outcomes of an entity's decision when it tries to move.
 */
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
	public enum EntityAction
	{
		Hesitate,
		Advance,
		Retreat,
		Roam
	}
}
