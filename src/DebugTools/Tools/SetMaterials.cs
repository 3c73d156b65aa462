/*
 * Asks for a number in a value popup and passes it on as the region's new material amount.
 */
using BeastBreaker.Expedition;

namespace BeastBreaker.DebugTools.Tools
{
	public class SetMaterials: DebugTool
	{
		public override string name => "Set Materials";
		public override bool isToggle => false;

		public SetMaterials(DebugToolViewController viewController) : base(viewController) {}

		public override void Execute()
		{
			viewController.ShowValuePopup().Then(RegionViewController.I.region.stats.materials.SetAmount);
		}
	}
}
