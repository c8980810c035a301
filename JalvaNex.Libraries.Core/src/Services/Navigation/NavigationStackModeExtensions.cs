using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace JalvaNex.Libraries.Core.Services.Navigation
{
    /// <summary>
    /// Carries a <see cref="NavigationStackModeEnum"/> in the presentation values of a navigation.
    /// </summary>
    public static class NavigationStackModeExtensions
    {
        /// <summary>
        /// Key of the stack mode in the presentation values.
        /// </summary>
        public const string PresentationKey = "NavigationStackModeEnum";

        /// <summary>
        /// Builds the presentation bundle of a navigation: the given values plus the stack mode.
        /// </summary>
        /// <param name="mode">Stack mode of the navigation.</param>
        /// <param name="presentationBundle">Presentation values given by the caller, if any.</param>
        /// <returns>The bundle to navigate with.</returns>
        public static IMvxBundle ToPresentationBundle(this NavigationStackModeEnum mode, IMvxBundle presentationBundle = null)
        {
            var values = new Dictionary<string, string>();
            if (presentationBundle?.Data != null)
            {
                foreach (var pair in presentationBundle.Data)
                {
                    values[pair.Key] = pair.Value;
                }
            }

            values[PresentationKey] = mode.ToString();
            return new MvxBundle(values);
        }
    }
}
