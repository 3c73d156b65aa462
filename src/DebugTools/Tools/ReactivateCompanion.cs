/*
 * Lists the companions' display names in a choice popup, then reactivates the chosen companion and
 * redraws the companion view.
 */
using System.Linq;
using BeastBreaker.Expedition;

namespace BeastBreaker.DebugTools.Tools
{
	public class ReactivateCompanion: DebugTool
	{
		public override string name => "Reactivate Companion";
		public override bool isToggle => false;

		public ReactivateCompanion(DebugToolViewController viewController) : base(viewController) {}

		public override void Execute()
		{
			CompanionViewController companionController = RegionViewController.I.companions;
			string[] options = companionController.companions
				.Select(x => x.displayName)
				.ToArray();
			viewController.ShowChoicePopup(options).Then
			(
				choice =>
				{
					// The popup index maps straight into the companions list, because the options
					// were built from that list in the same order.
					companionController.companions[choice].Reactivate();
					companionController.view.ShowCompanions(companionController.companions);
				}
			);
		}
	}
}
