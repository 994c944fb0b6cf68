/*
 * Briefly shrinks an element to Scale and back to 1 around Anchor, which defaults to the centre.
 * Each half takes Length / 2 ms, so the default of 160 gives 80 ms down and 80 ms up.
 */
using System;

using Xamarin.Forms;

namespace Valbedor
{
	class PopTriggerAction : TriggerAction<VisualElement>
	{
		public Point Anchor { get; set; }

		public double Scale { get; set; }

		public uint Length { get; set; }

		public PopTriggerAction()
		{
			Anchor = new Point(0.5, 0.5);
			Scale = 0.9;
			Length = 160;
		}
		protected override async void Invoke(VisualElement visual)
		{
			visual.AnchorX = Anchor.X;
			visual.AnchorY = Anchor.Y;
			await visual.ScaleTo( Scale ,Length / 2, easing: Easing.SinOut);
			await visual.ScaleTo(1, Length / 2, easing: Easing.SinIn);
		}
	}
}
