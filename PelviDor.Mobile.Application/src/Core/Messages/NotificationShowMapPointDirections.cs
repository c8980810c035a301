/*
 * One-way message with a latitude, a longitude and a number string, all set by the constructor yet
 * publicly settable afterwards; the coordinates are plain doubles with no range check.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowMapPointDirections : NotificationOneWayMessage
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Number { get; set; }
        public NotificationShowMapPointDirections(object sender, double latitude, double longitude, string number ): base(sender)
        {
            Latitude = latitude;
            Longitude = longitude;
            Number = number;
        }
    }
}
