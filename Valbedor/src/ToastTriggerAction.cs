/*
 * When StartsFrom is 0, makes the element visible, moves it to 10 units below its layout position
 * and fades it in over 700 ms. When it is 1, slides it up to -100 and fades it out over 400 ms,
 * then hides it. Other values do nothing.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valbedor
{
	public class ToastTriggerAction : TriggerAction<VisualElement>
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
					sender.TranslateTo(0, 10, 700, Easing.CubicInOut),
					sender.FadeTo(1, 700, Easing.CubicInOut)
				);
			}
			else if (StartsFrom == 1)
			{
				await Task.WhenAll(
					sender.TranslateTo(0, -100, 400, Easing.CubicInOut),
					sender.FadeTo(0, 400, Easing.CubicInOut)
				);
				sender.IsVisible = false;
			}
		}
	}
}
