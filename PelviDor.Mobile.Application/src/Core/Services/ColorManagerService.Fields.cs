using System.Collections.Generic;
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.Core.Services
{
    /// <summary>
    /// The state of <see cref="ColorManagerService"/>: the colours by key and the colours used
    /// for a key that has none.
    /// </summary>
    public partial class ColorManagerService
    {
        #region Fields

        private readonly IDictionary<string, ColorConfiguration> _colorConfigurations;

        #endregion

        /// <summary>
        /// White and black, for keys without colours of their own.
        /// </summary>
        protected static ColorConfiguration DefaultColorConfiguration { get; }
    }
}
