// Stand-in for the Lottie.Forms animation view (package not served): the properties, Play, Pause
// and OnFinish that the app uses. It draws nothing; an animation that does not loop finishes as
// soon as it plays.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    /// <summary>
    /// Bindable properties hold the settings the app binds to. Play acts only when Loop is off, and
    /// Pause does nothing in this stub, whereas Lottie pauses a running animation.
    /// </summary>
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView));
        public static readonly BindableProperty LoopProperty = BindableProperty.Create(nameof(Loop), typeof(bool), typeof(AnimationView), false);
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), false);
        public static readonly BindableProperty SpeedProperty = BindableProperty.Create(nameof(Speed), typeof(float), typeof(AnimationView), 1f);
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(float), typeof(AnimationView), 0f);

        public string Animation { get => (string)GetValue(AnimationProperty); set => SetValue(AnimationProperty, value); }
        public bool Loop { get => (bool)GetValue(LoopProperty); set => SetValue(LoopProperty, value); }
        public bool AutoPlay { get => (bool)GetValue(AutoPlayProperty); set => SetValue(AutoPlayProperty, value); }
        public float Speed { get => (float)GetValue(SpeedProperty); set => SetValue(SpeedProperty, value); }
        public float Progress { get => (float)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }

        public event EventHandler OnFinish;

        public void Play()
        {
            if (!Loop)
            {
                Progress = 1;
                OnFinish?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Pause()
        {
        }
    }
}
