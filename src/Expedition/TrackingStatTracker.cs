/*
 * Counts expedition statistics through a StatTracker. Start registers four stat ids and waits for
 * the region's onStarted. OnStarted then subscribes to material gains, crystal gains, beast trait
 * reveals and each chosen companion's use, and OnDestroy removes those same handlers. The
 * accumulated values are read through allStats.
 */
using System.Collections.Generic;
using BeastBreaker.Data;
using BeastBreaker.Resources;
using BeastBreaker.Shared.StatTracking;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Vodeo.Localization;

namespace BeastBreaker.Expedition {
	public class TrackingStatTracker : MonoBehaviour {
		private readonly StatTracker tracker = new StatTracker();
		public IEnumerable<StatData?> allStats => this.tracker.allStats;

		private void Start() {
			VoSingleton<RegionViewController>.I.onStarted += this.OnStarted;
			this.tracker.RegisterStat(StatId.SpacesMoved);
			this.tracker.RegisterStat(StatId.BeastRevealed);
			this.tracker.RegisterStat(StatId.MaterialsGained);
			this.tracker.RegisterStat(StatId.CrystalsScourged);
		}

		private void OnDestroy() {
			// During teardown the region controller may already be gone and its stats may be null,
			// so both are checked before any unsubscribing.
			if (VoSingleton<RegionViewController>.I == null) {
				return;
			}

			if (VoSingleton<RegionViewController>.I.stats != null) {
				VoSingleton<RegionViewController>.I.stats.materials.onGain -= this.OnMaterialsGained;
				VoSingleton<RegionViewController>.I.stats.crystals.onGain -= this.OnCrystalAbsorbed;
			}
			
			VoSingleton<RegionViewController>.I.onBeastTraitRevealed -= this.OnBeastTraitRevealed;
			
			foreach (var companion in VoSingleton<RegionViewController>.I.chosenCompanions!) {
				companion.onUsed -= this.OnCompanionUsed;
			}
		}

		private void OnStarted() {
			// Removing itself first means the subscriptions below are made only once for this
			// subscription.
			VoSingleton<RegionViewController>.I.onStarted -= this.OnStarted;

			VoSingleton<RegionViewController>.I.stats.materials.onGain += this.OnMaterialsGained;
			VoSingleton<RegionViewController>.I.stats.crystals.onGain += this.OnCrystalAbsorbed;
			
			VoSingleton<RegionViewController>.I.onBeastTraitRevealed += this.OnBeastTraitRevealed;
			
			foreach (var companion in VoSingleton<RegionViewController>.I.chosenCompanions!) {
				companion.onUsed += this.OnCompanionUsed;
			}
			
			// CrystalsScourged is first modified by the crystal maximum and then by each negated
			// gain, so with a max of 5 and a gain of 2 the calls pass 5 and then -2.
			this.tracker.ModifyStat(StatId.CrystalsScourged, VoSingleton<RegionViewController>.I.stats.crystals.max);
		}

		private void OnBeastTraitRevealed(RegionViewController.RevealDetail revealDetail) {
			// A reveal of None is not counted.
			if (revealDetail == RegionViewController.RevealDetail.None) {
				return;
			}
			this.tracker.ModifyStat(StatId.BeastRevealed, 1);
		}
		
		private void OnMaterialsGained(ResourceChangeRecord record) {
			this.tracker.ModifyStat(StatId.MaterialsGained, record.changeAmount);
		}
		
		private void OnCrystalAbsorbed(ResourceChangeRecord record) {
			this.tracker.ModifyStat(StatId.CrystalsScourged, -record.changeAmount);
		}
		
		/// <summary>
		/// Each companion use adds one to SpacesMoved.
		/// </summary>
		private void OnCompanionUsed() {
			this.tracker.ModifyStat(StatId.SpacesMoved, 1);
		}
	}
}
