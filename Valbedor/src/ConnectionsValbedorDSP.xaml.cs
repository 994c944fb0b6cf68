/*
 * Wraps a Lottie animation view declared in XAML and reports, through IsAnimated, whether that
 * animation has signalled that it finished.
 */
using System;
using Xamarin.Forms;

namespace Valbedor
{
    public partial class ConnectionsValbedorDSP : ContentView
    {
        bool isAnimated;
        public Lottie.Forms.AnimationView AnimationValbedorDSP => animationValbedorDSP;
        public bool IsAnimated => isAnimated;

        public ConnectionsValbedorDSP()
        {
            InitializeComponent();

            isAnimated = false;
        }

        /// <summary>
        /// Finish handler that sets the flag to true; nothing in this class sets it back to false.
        /// </summary>
        void Handle_OnFinish(object sender, EventArgs e)
        {
            isAnimated = true;
        }
    }
}
