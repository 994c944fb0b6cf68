using System;
using Xamarin.Forms;

namespace Valbedor
{
    /// <summary>
    /// An ImageButton that, held down, sends its Command again every 200 ms until released.
    /// </summary>
    public class RepeatImageButton : ImageButton
    {
        bool isPressed;

        public RepeatImageButton()
        {
            Pressed += (s, e) =>
            {
                isPressed = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(200), Repeat);
            };
            Released += (s, e) => isPressed = false;
        }

        bool Repeat()
        {
            if (isPressed && Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
            return isPressed;
        }
    }
}
