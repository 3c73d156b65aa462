/*
 * A region object that only adds a sound field for blocked moves.
 */
using BeastBreaker.Data;
using BeastBreaker.Expedition;
using UnityAsync;
using UnityEngine;
using Vodeo;

namespace BeastBreaker.RegionObjects
{
	public class Obstacle: RegionObject
	{
		[FMODUnity.EventRef]
		public string blockMoveSound;
	}
}
