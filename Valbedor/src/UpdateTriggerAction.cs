/*
 * When StartsFrom is 0, makes the element visible, then moves it to its layout position and fades
 * it in together over 700 ms. When it is 1, drops it by the stored screen height while fading it
 * out over 400 ms, then hides it.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valbedor
{
	public class UpdateTriggerAction : TriggerAction<VisualElement>
	{
		readonly double screenHeight = Utils.ScreenHeight;

        readonly double screenWidth = Utils.ScreenWidth;

		public int StartsFrom { get; set; }

		protected async override void Invoke(VisualElement sender)
		{
			if (StartsFrom == 0)
			{
				sender.IsVisible = true;
				await Task.WhenAll(
					sender.TranslateTo(0, 0, 700, Easing.CubicInOut),
					sender.FadeTo(1, 700, Easing.CubicInOut)
				);
			}
			else if (StartsFrom == 1)
			{
				await Task.WhenAll(
					sender.TranslateTo(0, screenHeight, 400, Easing.CubicInOut),
					sender.FadeTo(0, 400, Easing.CubicInOut)
				);
				sender.IsVisible = false;
			}
		}
	}
}
