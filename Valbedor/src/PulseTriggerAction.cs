/*
 * When StartsFrom is 1, repeatedly grows the element from scale 0 to 3 while fading it from opaque
 * to clear over 2000 ms, resetting the scale to 1 after each pass. Any other value stops the loop
 * and shrinks the element to 0 in 100 ms.
 */
using Xamarin.Forms;

namespace Valbedor
{
	public class PulseTriggerAction : TriggerAction<VisualElement>
	{
		public int StartsFrom { get; set; }

		public Animation pulseAnimation;
		protected override void Invoke(VisualElement visual)
		{
			if (StartsFrom == 1)
			{
				pulseAnimation = new Animation();
				pulseAnimation.Add(0, 1, new Animation(v => visual.Scale = v, 0, 3));
				pulseAnimation.Add(0, 1, new Animation(v => visual.Opacity = v, 1, 0));
				// The repeat callback returns true, so each pass restarts until AbortAnimation is
				// called with the same name.
				pulseAnimation.Commit(visual, "PulseAnimation", 5, 2000, Easing.Linear, (v, c) => visual.Scale = 1, () => true);
			}
			else
			{
				visual.AbortAnimation("PulseAnimation");
				pulseAnimation = null;
				visual.ScaleTo(0, 100);
			}
		}
	}
}
