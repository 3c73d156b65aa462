/*
 * Lists a region's corruption pools. SetRegion spawns one entry per beast buff, subscribes to buff
 * updates and draws the list. Each onUpdateBuff redraws every entry from stats.beastBuffs by
 * index. An entry shows its text and icon only once its buff is discovered, activated or
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Lists the region's corruption pools with what is known of each pool's beast buff.
    /// </summary>
    public class TrackingCorruptionPoolsViewController : MonoBehaviour
    {
        /// <summary>
        /// Pool of entry prefabs: a TextView with an Image on the same object for the
        /// buff icon.
        /// </summary>
        public PrefabPool entryPool;
        public string unknownText = "???";

        private readonly List<TextView> entries = new();
        private RegionStats stats;

        public void SetRegion(Region region)
        {
            stats = region.stats;
            stats.onUpdateBuff += OnUpdateBuff;

            // Clearing both the pool and the list keeps the entries aligned by index with
            // beastBuffs. The entry count is set here and is not changed by later updates.
            entryPool.DespawnAll();
            entries.Clear();
            foreach (var buff in stats.beastBuffs)
            {
                entries.Add(entryPool.Spawn<TextView>());
            }

            Refresh();
        }

        private void OnUpdateBuff(RegionStats.BeastBuff buff)
        {
            Refresh();
        }

        private void Refresh()
        {
            var buffs = stats.beastBuffs;
            for (int i = 0; i < entries.Count; i++)
            {
                var buff = buffs[i];
                var entry = entries[i];
                bool known = buff.wasDiscovered || buff.wasActivated || buff.wasDestroyed;

                string text;
                // The latest state wins: a buff that is both activated and destroyed reads
                // "destroyed".
                if (buff.wasDestroyed) text = $"{buff.type}: destroyed";
                else if (buff.wasActivated) text = $"{buff.type}: activated";
                else if (buff.wasDiscovered) text = $"{buff.type}: discovered";
                else text = unknownText;

                entry.SetString(text);

                var icon = entry.GetComponent<Image>();
                // An unknown buff gets no sprite and a disabled Image.
                icon.sprite = known ? RegionViewController.I.GetBeastBuffSprite(buff.type) : null;
                icon.enabled = known;
            }
        }
    }
}
