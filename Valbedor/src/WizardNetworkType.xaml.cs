/*
 * Moves a wizard view between its sections by scrolling: a new binding context or Cancel scrolls
 * to the network selection, Wi-Fi scrolls to the connection method, and a scroll prompt hides near
 * the bottom.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WizardNetworkType : ContentView
	{
		public WizardNetworkType()
		{
			InitializeComponent();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (BindingContext != null)
			{
				Init();
			}
		}

		async void Init()
		{
			await Task.Delay(250);
			await networkTypeScrollView.ScrollToAsync(networkSelection, ScrollToPosition.Start, true);
		}

		void Grid_Scrolled(object sender, ScrolledEventArgs e)
		{
			var scrollspace = networkTypeScrollView.ContentSize.Height - networkTypeScrollView.Height;
			var arrowHeight = 32;
			// With content height 1000 and view height 600, space is 400, so the prompt shows at
			// ScrollY 360 (400 > 392) but hides at 370 (400 > 402 fails).
			ScrollPrompt.IsVisible = scrollspace > e.ScrollY + arrowHeight;
		}

		async void WiFi_Clicked(object sender, EventArgs e)
		{
			await Task.Delay(500);
			await networkTypeScrollView.ScrollToAsync(wifiConnectioMethod, ScrollToPosition.Start, true);
		}

		void Cancel_Clicked(object sender, EventArgs e)
		{
			Init();
		}

		void Ethernet_Clicked(object sender, EventArgs e)
		{
			animationEthernet.Play();
		}

		void WiFiConnect_Clicked(object sender, EventArgs e)
		{
			// Scrolls to vertical offset 1 without awaiting the result.
			networkTypeScrollView.ScrollToAsync(0, 1, true);
		}
	}
}
