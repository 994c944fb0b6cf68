/*
 * When StartsFrom is 1, hides the element after a 500 ms fade-out. When it is 0, makes it visible
 * and fades it in within 100 ms. Other values are ignored.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Valbedor
{
	public class DimTriggerAction : TriggerAction<VisualElement>
	{
		public int StartsFrom { get; set; }

		protected async override void Invoke(VisualElement sender)
		{
			if (StartsFrom == 1)
			{
				await Task.WhenAll(
					sender.FadeTo(0, 500, Easing.CubicInOut)
				);
				sender.IsVisible = false;
			}
			else if (StartsFrom == 0)
			{
				sender.IsVisible = true;
				await Task.WhenAll(
					sender.FadeTo(1, 100, Easing.CubicInOut)
				);
			}
		}
	}
}
