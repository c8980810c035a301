/*
 * Builds a route Schedule from a UserMessage whose Text holds pipe-separated fields. Nine fields
 * are fixed: code, description, service type, vehicle type, predicted entry date, predicted exit
 * time, previous seal, previous plate and active flag. Up to three optional fields follow. Each
 * new Schedule starts marked unread.
 */
using System;
using System.Linq;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync.Converters
{
    public class UserMessageToScheduleConverter : SyncTypeConverter<UserMessage, Schedule>
    {
        public override Schedule GetTargetObject(UserMessage originObject)
        {
            var entity = new Schedule
            {
                Id = Convert.ToInt32(originObject.ID),
                RecordUID = originObject.RecordUID,
                RowVersion = originObject.RowVersion.ToArray()
            };

            // With fewer than nine fields, the fixed indexes below throw IndexOutOfRangeException.
            var parameters = originObject.Text.Split('|');

            entity.RouteCode = parameters[0];
            entity.RouteDescription = parameters[1];
            entity.ServiceTypeId = Convert.ToInt32(parameters[2]);
            entity.VehicleTypeId = Convert.ToInt32(parameters[3]);
            // The parsed ticks are relabelled as UTC without any time-zone shift.
            entity.PredictedEnterDate = new DateTime(Convert.ToDateTime(parameters[4]).Ticks, DateTimeKind.Utc);
            entity.PredictedExitTime = parameters[5];
            entity.PreviousSecurityRibbon = parameters[6]; //Seal
            entity.PreviousLicensePlate = parameters[7];
            // An empty field gives null. Otherwise any nonzero integer gives true, so "0" is false
            // and "1" or "2" is true; non-numeric text throws FormatException.
            entity.Active = !parameters[8].IsNullOrEmpty() ? Convert.ToBoolean(Convert.ToInt32(parameters[8])) : (bool?)null;
            entity.IsUnread = true;

            if (parameters.Count() > 9)
            {
                // The optional dates parse with the current culture, and an empty field maps to
                // DateTime.MinValue rather than null.
                entity.PreviousExitTime = String.IsNullOrEmpty(parameters[9]) ? DateTime.MinValue : Convert.ToDateTime(parameters[9]);
            }

            if (parameters.Count() > 10)
            {
                entity.EntryTime = String.IsNullOrEmpty(parameters[10]) ? DateTime.MinValue : Convert.ToDateTime(parameters[10]);
            }

            if (parameters.Count() > 11)
            {
                entity.UserName = parameters[11];
            }

            return entity;
        }

        public override Schedule Parse(UserMessage value)
        {
            return GetTargetObject(value);
        }
    }
}
