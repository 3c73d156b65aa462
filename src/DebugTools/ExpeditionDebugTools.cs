/*
 * A debug key press shows or hides a debug tool panel. On the first press the panel is created
 * from its prefab and given the five expedition tools, each built around that same panel.
 */
using BeastBreaker.DebugTools.Tools;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using Vodeo;

namespace BeastBreaker.DebugTools
{
	public class ExpeditionDebugTools: MonoBehaviour
	{
		[SerializeField]
		private DebugToolViewController viewControllerPrefab;
		[SerializeField]
		private InputAction debugKey;

		private DebugToolViewController viewController;

		private void OnEnable()
		{
			// The input action must be enabled here, or WasPressedThisFrame never reports a press.
			debugKey.Enable();
		}

		private void Update()
		{
			if (!debugKey.WasPressedThisFrame())
			{
				return;
			}
			if (viewController == null)
			{
				viewController = Instantiate(viewControllerPrefab);
				viewController.SetTools(new DebugTool[]
				{
					new FreezeBeast(viewController),
					new ReactivateCompanion(viewController),
					new RevealMap(viewController),
					new SetMaterials(viewController),
					new SwitchCompanion(viewController),
				});
			}
			// Every press after the first reuses the existing panel.
			viewController.Toggle();
		}
	}
}
