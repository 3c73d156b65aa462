/*
 * Shows a two-item choice popup and sets the current beast's frozen flag from the answer, logging
 * the result to the console.
 */
using BeastBreaker.Expedition;
using UnityEngine;

namespace BeastBreaker.DebugTools.Tools
{
	public class FreezeBeast: DebugTool
	{
		public override string name => "Freeze Beast";
		public override bool isToggle => false;

		public FreezeBeast(DebugToolViewController viewController) : base(viewController) {}

		public override void Execute()
		{
			string[] options = new[]
			{
				"Freeze",
				"Unfreeze",
			};
			viewController.ShowChoicePopup(options).Then
			(
				async choice =>
				{
					// Index 0 is "Freeze"; any other index, including 1, unfreezes.
					if (choice == 0)
					{
						RegionViewController.I.beast.isFrozen = true;
						Debug.Log($"<color=yellow>Beast frozen!</color>");
					}
					else
					{
						RegionViewController.I.beast.isFrozen = false;
						Debug.Log($"<color=yellow>Beast unfrozen!</color>");
					}
				}
			);
		}
	}
}
