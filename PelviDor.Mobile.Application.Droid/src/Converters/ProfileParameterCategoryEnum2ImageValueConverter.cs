/*
 * Maps a profile parameter category, passed as its enum name string, to the icon of its tab. The
 * string is compared in turn with ToString of each ProfileParameterCategoryEnum member, and the
 * first exact match picks the drawable. The comparison is ordinal and case-sensitive, so "general"
 * matches nothing and returns 0.
 */
using System;
using System.Globalization;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross.Converters;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class ProfileParameterCategoryEnum2ImageValueConverter : MvxValueConverter<string, int>
    {
        protected override int Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value fails every comparison and falls through to 0 rather than throwing.
                if (ProfileParameterCategoryEnum.General.ToString() == value)
                {
                    return Resource.Drawable.ic_tab_menu_parameters;
                }
                else if (ProfileParameterCategoryEnum.Navigation.ToString() == value)
                {
                    return Resource.Drawable.ic_tab_menu_navigation;
                }
                else if (ProfileParameterCategoryEnum.Distribution.ToString() == value)
                {
                    return Resource.Drawable.ic_tab_menu_distribution;
                }
                else if (ProfileParameterCategoryEnum.Maps.ToString() == value)
                {
                    return Resource.Drawable.ic_tab_maps;
                }
                else if (ProfileParameterCategoryEnum.IVR.ToString() == value)
                {
                    return Resource.Drawable.ic_tab_menu_tts;
                }             
                else if (ProfileParameterCategoryEnum.Inbox.ToString() == value)
                {
                    return Resource.Drawable.ic_tab_inbox;
                }
                else if (ProfileParameterCategoryEnum.GuessKeyboard.ToString() == value)
                {
                    // GuessKeyboard reuses the general menu icon, while General itself uses the
                    // parameters icon.
                    return Resource.Drawable.ic_tab_menu_general;
                }
                else if (ProfileParameterCategoryEnum.Telemetrics.ToString() == value)
                {
                    return Resource.Drawable.ic_tab_telemetry;
                }
                else
                {
                    // Any other category string, including enum members without a branch here,
                    // returns 0.
                    return 0;
                }
                
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
                // The error is logged and mapped to 0, like the unmatched case.
                return 0;
            }
        }
    }
}
