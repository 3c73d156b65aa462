/*
 * A map object that holds an expedition's next clue. SetData names it after the quest's clues and
 * loads the clue icon into both its visible and fog sprites. On entry it waits a second, plays its
 * sound, removes itself and then passes the expedition to onCollected.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Expedition;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.RegionObjects
{
	public class Clue: RegionObject
	{
		[Header("Clue")]
		[FMODUnity.EventRef]
		public string collectSound;
		public AsyncCallback<ExpeditionData> onCollected = new AsyncCallback<ExpeditionData>();

		private ExpeditionData expedition;


		public void SetData(ExpeditionData expeditionData)
		{
			displayName = expeditionData.quest.clues.name;
			expedition = expeditionData;
			BBAssetManager.I.Load<Sprite>
			(
				expeditionData.nextClueIcon,
				(asset) =>
				{
					// The same icon goes on both sprites, so the clue shows it whether its cell is
					// seen or fogged.
					visibleSprite.sprite = asset;
					fogSprite.sprite = asset;
				},
				BBAssetGroup.UI,
				"expedition clue icon"
			);
		}

		public override async Task OnAvatarEnter(Region region)
		{
			await base.OnAvatarEnter(region);
			await Await.Seconds(1f);
			SoundController.I.PlayOneShot(collectSound);
			await region.DestroyObject(this);
			await (onCollected?.Invoke(expedition) ?? Task.CompletedTask);
		}
	}


}
