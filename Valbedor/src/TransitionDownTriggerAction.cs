/*
 * When StartsFrom is 0, slides the element back to its layout position in 300 ms while fading it
 * in over 700 ms. When it is 1, lifts it 1000 units up while fading it out over 400 ms. Visibility
 * is never changed.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valbedor
{
	public class TransitionDownTriggerAction : TriggerAction<VisualElement>
	{
		readonly double screenHeight = Utils.ScreenHeight;

        readonly double screenWidth = Utils.ScreenWidth;

		public int StartsFrom { get; set; }

		protected async override void Invoke(VisualElement sender)
		{
			if (StartsFrom == 0)
			{
				await Task.WhenAll(
					sender.TranslateTo(0, 0, 300, Easing.CubicInOut),
					sender.FadeTo(1, 700, Easing.CubicInOut)
				);
			}
			else if (StartsFrom == 1)
			{
				await Task.WhenAll(
					sender.TranslateTo(0, -1000, 400, Easing.CubicInOut),
					sender.FadeTo(0, 400, Easing.CubicInOut)
				);
			}
		}
	}
}
