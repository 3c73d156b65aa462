/*
 * Shows a tile's sprite, name and description, or fixed localized text for unknown and empty
 * tiles. Every call increments showId, so a sprite still loading from an earlier Show is discarded
 * once another call has changed the panel.
 */
using BeastBreaker.AssetManagement;
using UnityEngine;
using UnityEngine.UI;
using Vodeo.Localization;

namespace BeastBreaker.Expedition {
	public class TrackingTileInfoView : MonoBehaviour {
		[SerializeField] private Image sprite = null!;
		[SerializeField] private TextView nameLabel = null!;
		[SerializeField] private TextView descriptionLabel = null!;
		[SerializeField] private GameObject unknownIcon = null!;

		/* Localized */  [SerializeField] private string unknownTitle = null!;
		/* Localized */  [SerializeField] private string unknownDescription = null!;
		/* Localized */  [SerializeField] private string emptyTitle = null!;
		/* Localized */  [SerializeField] private string emptyDescription = null!;

		/// <summary>
		/// Incremented by Show, ShowUnknown, ShowEmpty and Hide; Show compares it to its own copy
		/// after the await.
		/// </summary>
		private int showId;

		public async void Show(RegionObject regionObject) {
			// An object without a visibleSprite leaves the panel and showId untouched, so a load
			// already in flight can still finish.
			if (regionObject.visibleSprite == null) {
				return;
			}

			this.unknownIcon.SetActive(false);
			int id = ++this.showId;
			
			this.nameLabel.SetString(regionObject.displayName);
			this.descriptionLabel.SetString(regionObject.description);
			// The image is hidden while the sprite loads, so the previous tile's sprite is not
			// shown next to the new text. A load that ends after the panel changed is dropped.
			this.sprite.enabled = false;
			var loaded = await regionObject.GetSprite();
			if (id != this.showId) {
				return;
			}
			this.sprite.sprite = loaded;
			this.sprite.enabled = true;
		}

		public void ShowUnknown() {
			this.showId++;
			this.unknownIcon.SetActive(true);
			// Hiding the image here also hides any sprite an earlier Show had finished loading.
			this.sprite.enabled = false;
			this.nameLabel.SetString(this.unknownTitle);
			this.descriptionLabel.SetString(this.unknownDescription);
		}

		public void ShowEmpty() {
			this.showId++;
			this.unknownIcon.SetActive(false);
			this.sprite.enabled = false;
			this.nameLabel.SetString(this.emptyTitle);
			this.descriptionLabel.SetString(this.emptyDescription);
		}

		public void Hide() {
			this.showId++;
			this.sprite.enabled = false;
			this.unknownIcon.SetActive(false);
			this.nameLabel.SetString(null);
			this.descriptionLabel.SetString(null);
		}
	}
}
