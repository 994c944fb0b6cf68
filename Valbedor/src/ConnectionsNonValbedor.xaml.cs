/*
 * Exposes a Lottie animation view and a flag that turns true once the finish handler runs, so
 * callers can tell whether it has played.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConnectionsNonValbedor : ContentView
	{
		bool isAnimated;

		public Lottie.Forms.AnimationView AnimationValbedorCoax => animationValbedorCoax;

		public bool IsAnimated => isAnimated;

		public ConnectionsNonValbedor()
		{
			InitializeComponent();
			isAnimated = false;
		}

		void Handle_OnFinish(object sender, EventArgs e)
		{
			// Nothing in this class sets the flag back to false.
			isAnimated = true;
		}
	}
}
