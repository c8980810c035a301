namespace PelviDor.Mobile.Business.Logic.Operation.Services.Order
{
    using Libraries.Utilities;
    using Entities.Configuration;
    using Entities.Operation;
    using Busines.Entities.Operation;

    using MvvmCross;
    using JalvaNex.Libraries.Core.Services.LanguageBinder;

    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Globalization;

    /// <summary>
    /// Class ServicesOrderByDate, service order implementation by date.
    /// </summary>
    /// <seealso cref="ServicesOrderBase" />
    public class ServicesOrderByDate : ServicesOrderBase
    {
        /// <summary>
        /// The date group by string format
        /// </summary>
        private const string DATE_GROUPBY_STRINGFORMAT = "dddd dd MMM";

        /// <summary>
        /// Groups the and orders the services asynchronous.
        /// </summary>
        /// <param name="servicesToOrder">The services to order.</param>
        /// <param name="servicesTransformFunc">The services transform function.</param>
        /// <param name="incidentGroupInfo">Incidents group details, used to set the order of the incident group in the list.</param>
        /// <returns>Task&lt;IEnumerable&lt;ServicesGroup&gt;&gt;.</returns>
        public override async Task<IEnumerable<ServicesGroup>> GroupAndOrderServicesAsync(IEnumerable<ServiceEntity> servicesToOrder, Func<ServiceEntity, Task<IServicePresentation>> servicesTransformFunc, AssignIncidentGroupInfo incidentGroupInfo)
        {
            // Groups are built in the order of the date comparer, then the incident group, then
            // the non-documented group is appended last.
            List<ServicesGroup> groupedServices = new List<ServicesGroup>();
            List<ServiceEntity> orderedServices = (await this.OrderServicesAsync(servicesToOrder)).ToList();

            List<ServiceEntity> servicesWithoutIncants;
            // When incidents are shown first, services with an issue are left out of the date
            // groups so that each one appears only in the incident group; otherwise they stay in
            // their date group.
            if (incidentGroupInfo.Id != AssignIncidentGroupTypeEnum.IncidentsFirst && incidentGroupInfo.Id != AssignIncidentGroupTypeEnum.IncidentsFirstAndGrouped)
            {
                servicesWithoutIncants = orderedServices.Where(s => !s.IsNonDocumented()).ToList();

            }
            else
            {
                servicesWithoutIncants = orderedServices.Where(s => !s.IsNonDocumented() && !s.HasIssue()).ToList();
            }

            // Grouping uses a single captured "now", so every service is classified against the
            // same day even if the loop crosses midnight.
            DateTime currentDate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);

            // Grouping by date
            var groupTasks = servicesWithoutIncants.GroupBy(s => this.GetServiceDateGroupKey(s, currentDate))
                                                .Select(
                                                    async g => {
                                                        var presentationList = new List<IServicePresentation>();
                                                        foreach (var service in g)
                                                        {
                                                            // Transforms are awaited one at a time, so items
                                                            // keep the order produced by OrderServicesAsync
                                                            // inside each group.
                                                            presentationList.Add(await servicesTransformFunc(service));
                                                        }
                                                        // The group title and Id both hold the key; only the
                                                        // Today group starts expanded.
                                                        return new ServicesGroup(g.Key, g.Key, presentationList){ IsTitleVisible = true, IsExpanded = g.Key == this.TextSource.GetText("Label_Item_Group_Date_Today") };
                                                    });
            // Task.WhenAll returns results in GroupBy order, so the comparer alone sets the order
            // of the date groups.
            groupedServices.AddRange((await Task.WhenAll(groupTasks)).OrderBy(g => g.Id, new DateGroupComparer()));

            if (incidentGroupInfo.Id == AssignIncidentGroupTypeEnum.IncidentsFirst || incidentGroupInfo.Id == AssignIncidentGroupTypeEnum.IncidentsFirstAndGrouped)
            {
                await this.AddIncidenceGroup(groupedServices, orderedServices, servicesTransformFunc);
            }

            // Adding non documented services at the end
            await this.AddNonDocumentedGroup(groupedServices, orderedServices, servicesTransformFunc);

            return groupedServices;
        }

        /// <summary>
        /// Orders the services asynchronous.
        /// </summary>
        /// <param name="servicesToOrder">The services to order.</param>
        /// <returns>Task&lt;IEnumerable&lt;ServiceEntity&gt;&gt;.</returns>
        public override Task<IEnumerable<ServiceEntity>> OrderServicesAsync(IEnumerable<ServiceEntity> servicesToOrder)
        {
            return this.InternalOrderServicesAsync(servicesToOrder);
        }

        /// <summary>
        /// Order the services 
        /// </summary>
        /// <param name="servicesToOrder">The services to order.</param>
        /// <param name="convertMinDatesToToday">if set to <c>true</c> [convert minimum dates to today].</param>
        /// <returns>Task&lt;IEnumerable{PelviDor.Mobile.Business.Entities.Operation.ServiceEntity}&gt;.</returns>
        internal Task<IEnumerable<ServiceEntity>> InternalOrderServicesAsync(IEnumerable<ServiceEntity> servicesToOrder, bool convertMinDatesToToday = false)
        {
            // Ties on the time limit are broken by CustomerAddressLocation, so services due at the
            // same moment keep a stable address order.
            IEnumerable<ServiceEntity> orderedServices = servicesToOrder.OrderBy(service => service.GetTimeLimit(convertMinDatesToToday)).ThenBy(service => service.CustomerAddressLocation);

            return Task.FromResult(orderedServices);
        }

        /// <summary>
        /// Gets the service date group key.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="currentDate">The current date.</param>
        /// <returns>System.String.</returns>
        private string GetServiceDateGroupKey(ServiceEntity service, DateTime currentDate)
        {
            if (service.IsYesterday(currentDate))
            {
                return this.TextSource.GetText("Label_Item_Group_Date_Yesterday");
            }
            else if (service.IsToday(currentDate))
            {
                return this.TextSource.GetText("Label_Item_Group_Date_Today");
            }
            else if (service.IsTomorrow(currentDate))
            {
                return this.TextSource.GetText("Label_Item_Group_Date_Tomorrow");
            }

            // Dates other than yesterday, today and tomorrow, including older ones, get a day-name
            // key such as "Monday 05 Mar" in the current culture; the comparer parses it back with
            // the same format and culture.
            return service.GetTimeLimit(false).ToString(DATE_GROUPBY_STRINGFORMAT, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Internal service group comparer.
        /// </summary>
        private class DateGroupComparer : Comparer<string>
        {
            /// <summary>
            /// The text source
            /// </summary>
            private ITextLanguageBinder _textSource;

            /// <summary>
            /// Gets the text languaje binder.
            /// </summary>
            protected ITextLanguageBinder TextSource => this._textSource ?? (this._textSource = Mvx.IoCProvider.Resolve<ITextLanguageBinder>());

            /// <summary>
            /// Compares this instance.
            /// </summary>
            /// <param name="x">The x.</param>
            /// <param name="y">The y.</param>
            /// <returns>System.Int32.</returns>
            public override int Compare(string x, string y)
            {
                // Equal keys return 0 before any label lookup.
                if (x.Equals(y))
                {
                    return 0;
                }
                DateTime? dateY = this.GetParsedDate(y);

                if (x == this.TextSource.GetText("Label_Item_Group_Date_Yesterday"))
                {
                    // Yesterday sorts after a parsed date older than yesterday and before
                    // everything else.
                    return (dateY != null && this.IsDateOlderThanYesterday((DateTime)dateY)) ? 1 : -1;
                }

                if (x == this.TextSource.GetText("Label_Item_Group_Date_Today"))
                {
                    // Today sorts after Yesterday and after any parsed date before today.
                    return ((dateY != null && this.IsDateOlderThanToday((DateTime)dateY)) || y == this.TextSource.GetText("Label_Item_Group_Date_Yesterday")) ? 1 : -1;
                }
                
                if (x == this.TextSource.GetText("Label_Item_Group_Date_Tomorrow"))
                {
                    // Tomorrow sorts after Yesterday, Today and any parsed date before tomorrow.
                    return ((dateY != null && this.IsDateOlderThanTomorrow((DateTime)dateY)) || y == this.TextSource.GetText("Label_Item_Group_Date_Yesterday") || y == this.TextSource.GetText("Label_Item_Group_Date_Today")) ? 1 : -1;
                }

                // At this point x is a parsed date or an unknown string; an unparsable x falls
                // through to 0.
                var dateX = this.GetParsedDate(x);
                if (dateX != null)
                {
                    if (dateY != null)
                    {
                        // Two parsed dates compare by value. The format has no year, so parsing
                        // picks the current, next or previous year in which the weekday matches.
                        return ((DateTime)dateX).CompareTo((DateTime)dateY);
                    }
                    // A parsed x against a label y: older dates go first and later dates go last.
                    if (this.IsDateOlderThanYesterday((DateTime)dateX))
                    {
                        return -1;
                    }
                    else if (this.IsDateNewerThanTomorrow((DateTime)dateX))
                    {
                        return 1;
                    }
                }

                // A parsed date that is neither older than yesterday nor newer than tomorrow, set
                // against a label, counts as equal.
                return 0;
            }

            /// <summary>
            /// Gets the parsed date.
            /// </summary>
            /// <param name="dateAsString">The date as string.</param>
            /// <returns>Nullable&lt;DateTime&gt;.</returns>
            private DateTime? GetParsedDate(string dateAsString)
            {
                DateTime parsedDate = DateTime.Now;
                // Parsing must use the same format and culture as the key builder, or every date
                // key becomes null.
                int currentYear = DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Year;
                foreach (int year in new[] { currentYear, currentYear + 1, currentYear - 1 })
                {
                    if (DateTime.TryParseExact(dateAsString + " " + year.ToString(CultureInfo.InvariantCulture), DATE_GROUPBY_STRINGFORMAT + " yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out parsedDate))
                    {
                        return parsedDate;
                    }
                }

                return (DateTime?)null;
            }

            /// <summary>
            /// Determines whether [is date older than yesterday] [the specified date to compare].
            /// </summary>
            /// <param name="dateToCompare">The date to compare.</param>
            /// <returns><c>true</c> if [is date older than yesterday] [the specified date to compare]; otherwise, <c>false</c>.</returns>
            private bool IsDateOlderThanYesterday(DateTime dateToCompare)
            {
                // Each helper reads the clock again, so a comparison running across midnight can
                // disagree with the grouping pass.
                return dateToCompare.Date < DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date.AddDays(-1);
            }

            /// <summary>
            /// Determines whether [is date older than today] [the specified date to compare].
            /// </summary>
            /// <param name="dateToCompare">The date to compare.</param>
            /// <returns><c>true</c> if [is date older than today] [the specified date to compare]; otherwise, <c>false</c>.</returns>
            private bool IsDateOlderThanToday(DateTime dateToCompare)
            {
                return dateToCompare.Date < DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date;
            }

            /// <summary>
            /// Determines whether [is date older than tomorrow] [the specified date to compare].
            /// </summary>
            /// <param name="dateToCompare">The date to compare.</param>
            /// <returns><c>true</c> if [is date older than tomorrow] [the specified date to compare]; otherwise, <c>false</c>.</returns>
            private bool IsDateOlderThanTomorrow(DateTime dateToCompare)
            {
                return dateToCompare.Date < DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date.AddDays(1);
            }

            /// <summary>
            /// Determines whether [is date newer than tomorrow] [the specified date to compare].
            /// </summary>
            /// <param name="dateToCompare">The date to compare.</param>
            /// <returns><c>true</c> if [is date newer than tomorrow] [the specified date to compare]; otherwise, <c>false</c>.</returns>
            private bool IsDateNewerThanTomorrow(DateTime dateToCompare)
            {
                return dateToCompare.Date > DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date.AddDays(1);
            }
        }
    }
}
