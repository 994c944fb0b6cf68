/*
 * Xamarin.Forms page that animates its title into view each time the page appears.
 */
using Lottie.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnableBLE : ContentPage
    {

        public EnableBLE()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
        }

        protected override void OnAppearing()
        {
            TitleAnimation();
        }

        /// <summary>
        /// Being async void, OnAppearing returns without waiting for the animation to finish.
        /// </summary>
        async void TitleAnimation()
        {
            // Fade and slide run together; the await ends when the 300 ms slide ends, leaving the
            // title opaque at zero offset.
            await Task.WhenAll(
                // Fade Opacity from 0 to 1
                PageTitle.FadeTo(1, 250, Easing.Linear),

                // Move Horizontally
                PageTitle.TranslateTo(0, 0, 300)
            );
        }
    }
}
