using System;
using BeastBreaker.Data;
using BeastBreaker.Resources;

namespace BeastBreaker.Expedition
{
    /// <summary>
    /// Per-region resources and inventory. Crystals and recon are replaced by the region view
    /// controller once the region is generated.
    /// </summary>
    public class RegionStats
    {
        public enum BeastBuffType
        {
            Strength,
            Defense,
            Level,
            Speed,
            Aggro
        }

        /// <summary>
        /// A class, so flags set through a foreach variable or a pool reach the shared instance.
        /// </summary>
        public class BeastBuff
        {
            public BeastBuffType type;
            public bool wasActivated;
            public bool wasDiscovered;
            public bool wasDestroyed;
        }

        public enum AttackType
        {
            Normal,
            PlayerSurprise,
            BeastSurprise
        }

        public const int MaxMaterials = 99;

        public Resource materials;
        public Resource turns;
        public Resource crystals { get; set; }
        public Resource recon { get; set; }

        /// <summary>
        /// Slots 0 and 1 are the crafted inventory; slot 2 holds the companion-made consumable.
        /// </summary>
        public ConsumableData[] consumables;
        public EssenceData essence { get; set; }
        public BeastBuff[] beastBuffs { get; set; }
        public AttackType attackType { get; set; }

        // Plain delegate fields: callers outside this class invoke them.
        public Action onUpdateItems;
        public Action<BeastBuff> onUpdateBuff;

        public RegionStats()
        {
            materials = new Resource(0, MaxMaterials);
            turns = new Resource(0, int.MaxValue);
            crystals = new Resource(0, 0);
            recon = new Resource(0, 0);
            consumables = new ConsumableData[3];
            beastBuffs = new BeastBuff[0];
        }
    }
}
