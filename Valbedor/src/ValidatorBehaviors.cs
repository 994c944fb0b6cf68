/*
 * Two entry behaviors that recompute a bindable IsValid on every TextChanged, so other elements
 * can bind to it. Both subscribe on attach and unsubscribe on detach.
 */
using System.Net;
using Xamarin.Forms;

namespace Valbedor
{
    /// <summary>
    /// IsValid while the entry holds something other than white space.
    /// </summary>
    public class NullValidatorBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(NullValidatorBehavior), false);

        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
            // Set from the text already present at attach, so an entry that starts filled is valid
            // before any typing.
            IsValid = !string.IsNullOrWhiteSpace(bindable.Text);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            IsValid = !string.IsNullOrWhiteSpace(e.NewTextValue);
        }
    }

    /// <summary>
    /// IsValid while the entry holds a dotted IPv4 address; an invalid one is shown in red.
    /// </summary>
    public class IPAddressValidatorBehaviour : Behavior<Entry>
    {
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(IPAddressValidatorBehaviour), false);

        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            // Unlike the null validator, IsValid is not computed here. It stays false until the
            // text first changes, even if the entry starts with a valid address.
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            string text = e.NewTextValue ?? "";
            IsValid = text.Split('.').Length == 4 && IPAddress.TryParse(text, out _);
            ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
        }
    }
}
