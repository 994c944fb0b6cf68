/*
 * Builds the header and hidden body in the constructor and routes header taps through Toggle,
 * which flips the body and then raises the static TappedEvent.
 */
using System;
using Xamarin.Forms;

namespace Valbedor
{
    /// <summary>
    /// A section of an accordion: a header that, tapped, opens or closes the body and tells every
    /// listener the section's ID through the static TappedEvent.
    /// </summary>
    public class AccordionSectionView : ContentView
    {
        /// <summary>
        /// Because the event is static, one subscription hears taps from every section. The sender
        /// is the section and the argument is its ID, which is null unless set.
        /// </summary>
        public static event EventHandler<string> TappedEvent;

        readonly Label header = new Label { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(20, 0, 0, 0), FontSize = 20 };
        /// <summary>
        /// The body starts hidden, so each section opens collapsed.
        /// </summary>
        readonly ContentView body = new ContentView { IsVisible = false };

        public AccordionSectionView()
        {
            var headerGrid = new Grid { HeightRequest = 60, Children = { header } };
            headerGrid.SetDynamicResource(BackgroundColorProperty, "PanelHeader");
            header.SetDynamicResource(Label.TextColorProperty, "ValbedorBlack");
            header.SetDynamicResource(Label.FontFamilyProperty, "FontFamily-Light");
            // The recognizer sits on the whole 60-high grid, not only the label, so a tap anywhere
            // on the header bar toggles the section.
            headerGrid.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(Toggle) });
            Content = new StackLayout { Spacing = 0, Children = { headerGrid, body } };
        }

        public string ID { get; set; }

        public string HeaderText { get => header.Text; set => header.Text = value; }

        public View BodyData { get => body.Content; set => body.Content = value; }

        void Toggle()
        {
            body.IsVisible = !body.IsVisible;
            // This is raised on both opening and closing, and the arguments alone do not tell a
            // handler which one happened.
            TappedEvent?.Invoke(this, ID);
        }
    }
}
