/*
 * A region object type that corruption pools can spawn, with no behaviour of its own.
 */
using BeastBreaker.Data;
using BeastBreaker.Expedition;
using UnityEngine;

namespace BeastBreaker.RegionObjects
{
	public class Pit: RegionObject
	{
	}
}
