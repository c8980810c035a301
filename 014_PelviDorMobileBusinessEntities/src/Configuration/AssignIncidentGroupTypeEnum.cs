using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Configuration {
    /// <summary>
    /// Ways of grouping assigned incidents; GroupByDate is zero, so it is the default.
    /// </summary>
    public enum AssignIncidentGroupTypeEnum {
      GroupByDate,
      GroupByAll,
      NoGroup,

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        PlannedRoute = 3,
        AssignIncidentGroupByDate = 4,
        CommonGroupByAll = 5,
        AssignIncidentNoGroupBy = 6,
        Stop = 7,
        IncidentsFirst = 8,
        IncidentsFirstAndGrouped = 9,
    }
}
