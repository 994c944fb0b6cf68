/*
 * When StartsFrom is 0, rotates the element to 180 degrees over 700 ms. When it is 1, rotates it
 * back to 0 over 400 ms. The angles are absolute, so repeating either case leaves the element
 * where it is.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valbedor
{
	public class Rotate180TriggerAction : TriggerAction<VisualElement>
	{
		readonly double screenHeight = Utils.ScreenHeight;

        readonly double screenWidth = Utils.ScreenWidth;

		public int StartsFrom { get; set; }

		protected async override void Invoke(VisualElement sender)
		{
			if (StartsFrom == 0)
			{
				await Task.WhenAll(
					sender.RotateTo(180, 700, Easing.CubicInOut)
				);
			}
			else if (StartsFrom == 1)
			{
				await Task.WhenAll(
					sender.RotateTo(0, 400, Easing.CubicInOut)
				);
			}
		}
	}
}
