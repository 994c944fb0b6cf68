/*
 * Wraps a Lottie animation view defined in XAML and reports whether its finish handler has run.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lottie.Forms;

namespace Valbedor
{
    public partial class ConnectionsValbedorController : ContentView
    {
        bool isAnimated;
        public ConnectionsValbedorController()
        {
            InitializeComponent();
            isAnimated = false;
        }

        public AnimationView AnimationValbedorController => animationValbedorController;
        public bool IsAnimated => isAnimated;

        /// <summary>
        /// Once set here, the flag stays true, because only the constructor resets it.
        /// </summary>
        void Handle_OnFinish(object sender, EventArgs e)
        {
            isAnimated = true;
        }
    }
}
