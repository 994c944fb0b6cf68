using System;
using Xamarin.Forms;

namespace Valbedor
{
    /// <summary>
    /// The main page once a product is connected: Control in the detail, and a menu that switches
    /// to Configuration and Advanced, or disconnects. Each detail page is in its own NavigationPage,
    /// whose bar shows its title view, its toolbar items and the menu button. Tapping the menu's
    /// title eight times opens Development.
    /// </summary>
    public class RootMasterDetailPage : FlyoutPage
    {
        public RootMasterDetailPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

            var title = new Label { Text = "MENU", Style = (Style)Application.Current.Resources["Label_Heading"] };
            title.GestureRecognizers.Add(new TapGestureRecognizer { Command = GlobalResources.Current.ShowDevCommand });
            var menu = new StackLayout { Padding = 20, Spacing = 10, Children = { title } };
            AddMenuItem(menu, "CONTROL", () => new Control());
            AddMenuItem(menu, "CONFIGURATION", () => new Configuration());
            AddMenuItem(menu, "ADVANCED", () => new Advanced());
            menu.Children.Add(new Button
            {
                Text = "DISCONNECT",
                Style = (Style)Application.Current.Resources["buttonLight"],
                Command = GlobalResources.Current.DisconnectCommand
            });

            Flyout = new ContentPage { Title = "Menu", Content = menu };
            Detail = new NavigationPage(new Control());
        }

        void AddMenuItem(StackLayout menu, string text, Func<Page> page)
        {
            menu.Children.Add(new Button
            {
                Text = text,
                Style = (Style)Application.Current.Resources["buttonLight"],
                Command = new Command(() =>
                {
                    Detail = new NavigationPage(page());
                    IsPresented = false;
                })
            });
        }
    }
}
