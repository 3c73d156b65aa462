/*
 * A pickup worth materialValue. On entry it plays its sound, stamps the gain at its coords,
 * removes itself and then adds the value to the region's materials.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Expedition;
using UnityAsync;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BeastBreaker.RegionObjects
{
	public class Material: RegionObject
	{
		[Header("Material")]
		public int materialValue;
		[FMODUnity.EventRef]
		public string collectSound;

		public override async Task OnAvatarEnter(Region region)
		{
			await base.OnAvatarEnter(region);
			SoundController.I.PlayOneShot(collectSound);
			// The stamp shows the value; for example, a materialValue of 5 gives "+5 materials!".
			RegionViewController.I.Stamp($"+{materialValue} materials!", coords, RegionViewController.I.gainedMaterialsColor);
			await region.DestroyObject(this);
			await region.stats.materials.Gain(materialValue, false);
		}
	}
}
