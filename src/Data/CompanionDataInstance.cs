using BeastBreaker.UI;

namespace BeastBreaker.Data
{
    /// <summary>
    /// A companion as the player owns it.
    /// </summary>
    public class CompanionDataInstance
    {
        public CompanionData data;

        /// <summary>
        /// Tooltip with the name as title and the tracking ability in the description.
        /// </summary>
        public TooltipDetail GetTooltipDetail(bool showName, bool showTrackingAbility, bool showDescription)
        {
            var description = showTrackingAbility ? $"{data.trackingAbilityName}: {data.trackingAbilityDescription}" : string.Empty;

            return new TooltipDetail
            {
                title = showName ? data.displayName : string.Empty,
                description = description
            };
        }
    }
}
