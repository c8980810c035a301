/*
 * Holds four colors, background and foreground for a normal and for a pressed state. The
 * constructor sets all four and the private setters keep them fixed after that.
 */
using System.Drawing;

namespace PelviDor.Mobile.Presentation.Logic.Common
{
    public sealed class ColorConfiguration
    {
        public Color BackgroundColor { get; private set; }

        public Color ForegroundColor { get; private set; }

        public Color BackgroundColorPressed { get; private set; }

        public Color ForegroundColorPressed { get; private set; }

        public ColorConfiguration(Color backgroundColor, Color foregroundColor, Color backgroundColorPressed, Color foregroundColorPressed)
        {
            BackgroundColor = backgroundColor;
            ForegroundColor = foregroundColor;
            BackgroundColorPressed = backgroundColorPressed;
            ForegroundColorPressed = foregroundColorPressed;
        }
    }
}
