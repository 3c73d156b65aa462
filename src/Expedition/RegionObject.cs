using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Anything that sits in a region cell. Prefabs carry the flags; instances are created
    /// inactive and shown by the cell's RegionObjectView.
    /// </summary>
    public abstract class RegionObject : MonoBehaviour
    {
        [Header("Region Object")]
        public RegionObjectType type;
        public string displayName;
        public string description;

        public bool alwaysVisible;
        public bool blocksPath;
        public bool blocksPathOfBeast;
        public bool blocksSight;

        public SpriteRenderer visibleSprite;
        public SpriteRenderer fogSprite;

        public Vector3Int coords { get; set; }

        /// <summary>
        /// Generators call this on the prefab; the default only asks for an empty cell.
        /// </summary>
        public virtual bool IsValidCell(RegionCell cell, Region region)
        {
            return cell.regionObject == null;
        }

        public virtual Task OnAvatarEnter(Region region) => Task.CompletedTask;

        public virtual Task OnAvatarExit(Region region) => Task.CompletedTask;

        public virtual Task OnReClicked(Region region) => Task.CompletedTask;

        public virtual Task OnBecomeVisible(Region region) => Task.CompletedTask;

        /// <summary>
        /// The cell is already cleared; the object itself goes away at the end of the frame.
        /// </summary>
        public Task OnDestroyed(Region region)
        {
            if (this != null)
            {
                Destroy(gameObject);
            }
            return Task.CompletedTask;
        }

        public virtual Task<Sprite> GetSprite()
        {
            return Task.FromResult(visibleSprite.sprite);
        }

        /// <summary>
        /// Shows the fog renderer instead of the visible one while the cell is not in sight.
        /// </summary>
        public void SetIsInFog(bool inFog)
        {
            visibleSprite.enabled = !inFog;
            fogSprite.enabled = inFog;
        }

        public void FaceLeft() => SetFacing(false);

        public void FaceRight() => SetFacing(true);

        /// <summary>
        /// The art faces right; flipX turns it to the left.
        /// </summary>
        private void SetFacing(bool faceRight)
        {
            visibleSprite.flipX = !faceRight;
            fogSprite.flipX = !faceRight;
        }
    }
}
