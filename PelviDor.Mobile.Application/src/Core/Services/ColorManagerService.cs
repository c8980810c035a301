/*
 * Maps string keys to four-color ColorConfiguration entries and returns a shared default for any
 * key it does not know. The static constructor builds that default once. Each instance constructor
 * then fills its own dictionary with fixed entries keyed by color names, by section names such as
 * "tasks" or "deliveries", and by numeric strings. GetColorConfiguration is the only lookup, and
 * it falls back to the default instead of failing on an unknown key.
 */
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Services;
using System.Collections.Generic;
using System.Drawing;

namespace PelviDor.Mobile.Application.Core.Services
{
    public partial class ColorManagerService : IColorManager
    {
        #region Protected properties

        /// <summary>
        /// Returns the backing dictionary itself, not a copy, so a derived class that adds or
        /// removes entries changes what GetColorConfiguration returns for this instance.
        /// </summary>
        protected IDictionary<string, ColorConfiguration> ColorConfigurations => _colorConfigurations;

        #endregion

        #region Constructors

        /// <summary>
        /// Runs once, before the type is first used, so the fallback already exists when the first
        /// lookup needs it. The default differs from the "white" entry only in its third color,
        /// which is White here and Silver there.
        /// </summary>
        static ColorManagerService()
        {
            DefaultColorConfiguration = new ColorConfiguration(Color.White, Color.Black, Color.White, Color.Black);
        }

        public ColorManagerService()
        {
            // Created with the default comparer, so keys match case-sensitively: "White" or "RED"
            // do not find the lowercase entries and get the default instead.
            _colorConfigurations = new Dictionary<string, ColorConfiguration>();

            // Dictionary.Add throws ArgumentException when the key is already present, so adding
            // the same key twice in this constructor makes construction fail.
            ColorConfigurations.Add("white",
                new ColorConfiguration(Color.White, Color.Black, Color.Silver, Color.Black));

            ColorConfigurations.Add("red",
                new ColorConfiguration(Color.White, Color.Red, Color.Silver, Color.Red));

            ColorConfigurations.Add("orange",
                new ColorConfiguration(Color.White, Color.FromArgb(255, 152, 0), Color.Silver, Color.FromArgb(255, 152, 0)));

            ColorConfigurations.Add("yellow",
                new ColorConfiguration(Color.White, Color.Khaki, Color.Silver, Color.Khaki));

            ColorConfigurations.Add("green",
                new ColorConfiguration(Color.PaleGreen, Color.Black, Color.PaleGreen, Color.Black));

            ColorConfigurations.Add("blue",
                new ColorConfiguration(Color.PaleTurquoise, Color.Black, Color.PaleTurquoise, Color.Black));

            ColorConfigurations.Add("paleyellow",
                new ColorConfiguration(Color.Khaki, Color.Black, Color.Khaki, Color.Black));

            ColorConfigurations.Add("palered",
                new ColorConfiguration(Color.Salmon, Color.Black, Color.Salmon, Color.Black));

            ColorConfigurations.Add("services",
                new ColorConfiguration(Color.White, Color.Black, Color.White, Color.Black));

            ColorConfigurations.Add("pickings",
                new ColorConfiguration(Color.FromArgb(218, 238, 243), Color.Black, Color.FromArgb(218, 238, 243), Color.Black));

            ColorConfigurations.Add("transit",
                new ColorConfiguration(Color.FromArgb(229, 223, 236), Color.Black, Color.FromArgb(229, 223, 236), Color.Black));

            ColorConfigurations.Add("deliveries",
                new ColorConfiguration(Color.FromArgb(234, 241, 221), Color.Black, Color.FromArgb(234, 241, 221), Color.Black));

            ColorConfigurations.Add("tasks",
                new ColorConfiguration(Color.FromArgb(255, 255, 204), Color.Black, Color.FromArgb(255, 255, 204), Color.Black));

            ColorConfigurations.Add("messages",
                new ColorConfiguration(Color.FromArgb(255, 255, 204), Color.Black, Color.FromArgb(255, 255, 204), Color.Black));

            ColorConfigurations.Add("utilities",
                new ColorConfiguration(Color.FromArgb(255, 255, 204), Color.Black, Color.FromArgb(255, 255, 204), Color.Black));

            // Numeric keys are plain strings: "3" and "4" have no entry and resolve to the
            // default, and "05" does not match "5".
            ColorConfigurations.Add("0",
                new ColorConfiguration(Color.White, Color.Black, Color.Silver, Color.Black));

            ColorConfigurations.Add("1",
                new ColorConfiguration(Color.White, Color.Black, Color.Silver, Color.Black));

            ColorConfigurations.Add("2",
                new ColorConfiguration(Color.White, Color.Black, Color.Silver, Color.Black));

            // Some numeric keys carry identical colors, for example "5" and "9", or "7" and "11".
            // Each is a separate object, so changing one entry leaves its twin as it is.
            ColorConfigurations.Add("5",
                new ColorConfiguration(Constants.COLOR_BLUE_SERVICES_DETAILS, Color.Black, Constants.COLOR_BLUE_SERVICES_DETAILS, Color.Black));

            ColorConfigurations.Add("6",
                new ColorConfiguration(Constants.COLOR_GREEN_SERVICES_DETAILS, Color.Black, Constants.COLOR_GREEN_SERVICES_DETAILS, Color.Black));

            ColorConfigurations.Add("7",
                new ColorConfiguration(Color.IndianRed, Color.Black, Color.IndianRed, Color.Black));

            ColorConfigurations.Add("8",
                new ColorConfiguration(Color.DarkSalmon, Color.Black, Color.DarkSalmon, Color.Black));

            ColorConfigurations.Add("9",
                new ColorConfiguration(Constants.COLOR_BLUE_SERVICES_DETAILS, Color.Black, Constants.COLOR_BLUE_SERVICES_DETAILS, Color.Black));

            ColorConfigurations.Add("10",
                new ColorConfiguration(Constants.COLOR_GREEN_SERVICES_DETAILS, Color.Black, Constants.COLOR_GREEN_SERVICES_DETAILS, Color.Black));

            ColorConfigurations.Add("11",
                new ColorConfiguration(Color.IndianRed, Color.Black, Color.IndianRed, Color.Black));

            ColorConfigurations.Add("12",
                new ColorConfiguration(Color.DarkSalmon, Color.Black, Color.DarkSalmon, Color.Black));

            ColorConfigurations.Add("13",
                new ColorConfiguration(Color.SandyBrown, Color.Black, Color.Peru, Color.Black));
        }

        #endregion

        #region Public methods

        public ColorConfiguration GetColorConfiguration(string configurationKey)
        {
            // Checks ContainsKey before indexing because the indexer throws KeyNotFoundException
            // on a missing key. Example: "green" yields the PaleGreen entry, while "purple" yields
            // DefaultColorConfiguration. A null key makes ContainsKey throw ArgumentNullException
            // instead of returning the default.
            return ColorConfigurations.ContainsKey(configurationKey) ? ColorConfigurations[configurationKey] : DefaultColorConfiguration;
        }

        #endregion
    }
}
