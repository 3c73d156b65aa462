/*
 * Companion subclass with no members of its own; all its behavior comes from Companion.
 */
using UnityEngine;

namespace BeastBreaker.Expedition.Companions
{
	public class Granny : Companion
	{
	}
}
