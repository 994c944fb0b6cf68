/*
 * Wraps a Lottie pair animation in a view and reports through IsAnimated whether it has finished,
 * a flag that starts false.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompletePairBluetooth : ContentView {
        public Lottie.Forms.AnimationView AnimationBluetoothPair => animationBluetoothPair;

        private bool isAnimated;
        public bool IsAnimated => isAnimated;

        public CompletePairBluetooth() {
            InitializeComponent();
            isAnimated = false;
        }

        /// <summary>
        /// Nothing in this class resets the flag, so it stays true after the first finish.
        /// </summary>
        private void Handle_OnFinish(object sender, EventArgs e) {
            isAnimated = true;
        }
    }
}
