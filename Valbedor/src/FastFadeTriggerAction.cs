/*
 * When StartsFrom is 1, fades the element out in 100 ms and then hides it. When it is 0, shows it
 * and fades it in over 300 ms. Other values leave it untouched.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Valbedor
{
	public class FastFadeTriggerAction : TriggerAction<VisualElement>
	{
		public int StartsFrom { get; set; }

		protected async override void Invoke(VisualElement sender)
		{
			if (StartsFrom == 1)
			{
				await Task.WhenAll(
					sender.FadeTo(0, 100, Easing.CubicInOut)
				);
				sender.IsVisible = false;
			}
			else if (StartsFrom == 0)
			{
				sender.IsVisible = true;
				await Task.WhenAll(
					sender.FadeTo(1, 300, Easing.CubicInOut)
				);
			}
		}
	}
}
