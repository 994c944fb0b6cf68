/*
 * When StartsFrom is 1, loops a 1900 ms beat. The scale rises from 1 to 1.05 in the first quarter
 * (about 475 ms), returns to 1 by the halfway point, then rests before the next pass. Any other
 * value stops the loop and shrinks the element to 0 over 100 ms.
 */
using Xamarin.Forms;

namespace Valbedor
{
	public class ScaleTriggerAction : TriggerAction<VisualElement>
	{
		public int StartsFrom { get; set; }

		public Animation scaleAnimation;
		protected override void Invoke(VisualElement visual)
		{
			if (StartsFrom == 1)
			{
				scaleAnimation = new Animation();
				scaleAnimation.Add(0, 0.25, new Animation(v => visual.Scale = v, 1, 1.05));
				scaleAnimation.Add(0.25, 0.50, new Animation(v => visual.Scale = v, 1.05, 1));
				scaleAnimation.Commit(visual, "ScaleAnimation", 10, 1900, Easing.Linear, (v, c) => visual.Scale = 1, () => true);
			}
			else
			{
				visual.AbortAnimation("ScaleAnimation");
				scaleAnimation = null;
				visual.ScaleTo(0, 100);
			}
		}
	}
}
