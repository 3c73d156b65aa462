/*
 * A settlement that raises the biome's in-settlement ambience while the avatar is on it, and opens
 * the recipes shop on entry or on re-click. ShowBaseShop starts the shop without awaiting it,
 * subscribes to its close event and waits until that event sets didCloseShop. Callers therefore
 * resume only after the shop is closed.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Expedition;
using UnityAsync;
using UnityEngine;
using Vodeo;

namespace BeastBreaker.RegionObjects
{
	public class Settlement: RegionObject
	{
		private bool didCloseShop;

		public override async Task OnAvatarEnter(Region region)
		{
			SoundController.I.SetAmbienceParameter(RegionViewController.I.expeditionData.biome.ambienceTrack, AmbienceParameter.InSettlement, 1f);
			await base.OnAvatarEnter(region);
			await ShowBaseShop();
		}

		public override async Task OnAvatarExit(Region region)
		{
			SoundController.I.SetAmbienceParameter(RegionViewController.I.expeditionData.biome.ambienceTrack, AmbienceParameter.InSettlement, 0f);
			await base.OnAvatarExit(region);
		}

		public override async Task OnReClicked(Region region)
		{
			await ShowBaseShop();
		}

		public async Task ShowBaseShop(bool everythingIsFree = false)
		{
			AsyncUtils.FireAndForget(() => RegionViewController.I.recipesViewController.Show(everythingIsFree: everythingIsFree));
			RegionViewController.I.recipesViewController.onClosed += OnWindowClosed;
			// The flag is reset after subscribing, so a true value left from an earlier visit
			// doesn't end the wait at once.
			didCloseShop = false;
			await Await.Until(this, x => x.didCloseShop);
		}

		private void OnWindowClosed()
		{
			// Unsubscribing on each close keeps one handler per opening, so a later close doesn't
			// run this twice.
			RegionViewController.I.recipesViewController.onClosed -= OnWindowClosed;
			didCloseShop = true;
		}
	}
}
