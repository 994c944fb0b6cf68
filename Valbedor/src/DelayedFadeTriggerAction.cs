/*
 * When StartsFrom is 1, fades the element out over 700 ms and then hides it. When it is 0, shows
 * it, waits 500 ms and fades it in over 400 ms. Other values do nothing.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Valbedor
{
	public class DelayedFadeTriggerAction : TriggerAction<VisualElement>
	{
		public int StartsFrom { get; set; }

		protected async override void Invoke(VisualElement sender)
		{
			if (StartsFrom == 1)
			{
				await Task.WhenAll(
					sender.FadeTo(0, 700, Easing.CubicInOut)
				);
				sender.IsVisible = false;
			}
			else if (StartsFrom == 0)
			{
				sender.IsVisible = true;
				await Task.Delay(500);
				await Task.WhenAll(
					sender.FadeTo(1, 400, Easing.CubicInOut)
				);
			}
		}
	}
}
