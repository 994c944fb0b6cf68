using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Valbedor
{
	public class FadeTriggerAction : TriggerAction<VisualElement>
	{
		public int StartsFrom { get; set; }

		/// <summary>
		/// StartsFrom 1 fades out over 250 ms, then hides. StartsFrom 0 shows the element first,
		/// then fades it in over 250 ms.
		/// </summary>
		protected async override void Invoke(VisualElement sender)
		{
			if (StartsFrom == 1)
			{
				await Task.WhenAll(
					sender.FadeTo(0, 250, Easing.CubicInOut)
				);
				sender.IsVisible = false;
			}
			else if (StartsFrom == 0)
			{
				sender.IsVisible = true;
				await Task.WhenAll(
					sender.FadeTo(1, 250, Easing.CubicInOut)
				);
			}
		}
	}
}
