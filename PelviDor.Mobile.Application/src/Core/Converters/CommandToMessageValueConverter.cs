using System;
using System.Globalization;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Converters;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Converters
{
    /// <summary>
    /// <see cref="CommandToMessageValueConverter"/> builds a command from string.
    /// </summary>
    public class CommandToMessageValueConverter : MvxValueConverter<string, ICommand>
    {
        /// <summary>
        /// Converts to <see cref="ICommand"/>.
        /// </summary>
        /// <returns>The command.</returns>
        /// <param name="messageTypeName">the message type name</param>
        /// <param name="targetType">the type</param>
        /// <param name="parameter">the parameter</param>
        /// <param name="culture">the culture</param>
        protected override ICommand Convert(string messageTypeName, Type targetType, object parameter, CultureInfo culture)
        {
            // The command is built on every conversion, but the notification service and the
            // message type are only resolved when it runs, so a bad type name fails on execution,
            // not on binding.
            return new MvxAsyncCommand(() =>
            {
                var notificationService = Mvx.IoCProvider.Resolve<INotificationService>();
                // The message type must be resolvable by Type.GetType and have a constructor
                // taking (sender, parameter); the converter itself is passed as the sender.
                var message = (INotificationOneWayMessage)Activator.CreateInstance(
                    Type.GetType(messageTypeName),
                    new object[] { this, parameter }
                );

                // Every message from this converter is published on the "DEFAULT" channel.
                return notificationService.PublishAsync(message, "DEFAULT");
            });
        }
    }
}
