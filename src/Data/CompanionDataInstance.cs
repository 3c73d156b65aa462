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
        /// Tooltip with the name as title and the chosen parts in the description.
        /// </summary>
        public TooltipDetail GetTooltipDetail(bool showName, bool showTrackingAbility, bool showDescription)
        {
            if (data == null)
            {
                return null;
            }

            var description = string.Empty;
            if (showTrackingAbility)
            {
                description = $"{data.trackingAbilityName}: {data.trackingAbilityDescription}";
            }
            if (showDescription && !string.IsNullOrEmpty(data.description))
            {
                description = string.IsNullOrEmpty(description) ? data.description : description + "\n" + data.description;
            }

            return new TooltipDetail
            {
                title = showName ? data.displayName : string.Empty,
                description = description
            };
        }
    }
}
