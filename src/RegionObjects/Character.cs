/*
 * A collectible map object for a companion. SetData stores the companion and its dialogue, sets
 * the shown name and attaches the companion's tracking chibi as a child. On entry the avatar waits
 * a second, the collect sound plays, the object leaves the region, and then onCollected gets the
 * stored companion and dialogue. GetSprite reads the stored companion, so SetData has to run
 * first.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Expedition;
using UnityAsync;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace BeastBreaker.RegionObjects
{
	public class Character: RegionObject
	{
		[Header("Character")]
		[FMODUnity.EventRef]
		public string collectSound;
		public AsyncCallback<CompanionData, AssetReferenceDialogueData> onCollected = new AsyncCallback<CompanionData, AssetReferenceDialogueData>();
		public string hiddenNameString = "???";

		private CompanionData companion;
		private AssetReferenceDialogueData dialogue;


		public void SetData(CompanionData companionData, AssetReferenceDialogueData dialogueData)
		{
			// Companions flagged hideTrackingChibiName show hiddenNameString, "???" by default,
			// instead of their real name.
			displayName = companionData.hideTrackingChibiName ? hiddenNameString : companionData.displayName;
			companion = companionData;
			dialogue = dialogueData;
			BBAssetManager.I.Instantiate
			(
				companionData.trackingChibiPrefab,
				(TrackingCharacter obj) => { obj.transform.SetParent(transform, false); },
				BBAssetGroup.UI,
				null
			);
		}

		public override async Task<Sprite> GetSprite()
		{
			return await BBAssetManager.I.Load<Sprite>(companion.icon, BBAssetGroup.UI, $"icon for companion \"{companion.name}\"");
		}

		public override async Task OnAvatarEnter(Region region)
		{
			await base.OnAvatarEnter(region);
			await Await.Seconds(1f);
			SoundController.I.PlayOneShot(collectSound);
			await region.DestroyObject(this);
			// Runs only after the object is removed; when there is no callback, a completed task
			// is awaited instead.
			await (onCollected?.Invoke(companion, dialogue) ?? Task.CompletedTask);
		}
	}
}
