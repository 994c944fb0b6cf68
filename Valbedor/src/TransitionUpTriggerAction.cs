/*
 * When StartsFrom is 0, shows the element and slides it to its layout position over 700 ms. When
 * it is 1, slides it down by the screen height over 400 ms and then hides it.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valbedor
{
	public class TransitionUpTriggerAction : TriggerAction<VisualElement>
	{
		/// <summary>
		/// Copied from Utils when the action is created, so it holds the page height that Utils
		/// captured when it was first used.
		/// </summary>
		readonly double screenHeight = Utils.ScreenHeight;

        readonly double screenWidth = Utils.ScreenWidth;

		public int StartsFrom { get; set; }

		protected async override void Invoke(VisualElement sender)
		{
			if (StartsFrom == 0)
			{
				sender.IsVisible = true;
				await Task.WhenAll(
					sender.TranslateTo(0, 0, 700, Easing.CubicInOut)
				);
			}
			else if (StartsFrom == 1)
			{
				await Task.WhenAll(
					sender.TranslateTo(0, screenHeight, 400, Easing.CubicInOut)
				);
				sender.IsVisible = false;
			}
		}
	}
}
