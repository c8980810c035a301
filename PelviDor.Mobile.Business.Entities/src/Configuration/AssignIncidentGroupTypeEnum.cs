using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Configuration {
    /// <summary>
    /// Ways of grouping assigned incidents; GroupByDate is zero, so it is the default.
    /// </summary>
    public enum AssignIncidentGroupTypeEnum {
      GroupByDate,
      GroupByAll,
      NoGroup,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        PlannedRoute = 3,
        AssignIncidentGroupByDate = GroupByDate,
        CommonGroupByAll = GroupByAll,
        AssignIncidentNoGroupBy = NoGroup,
        Stop = 7,
        IncidentsFirst = 8,
        IncidentsFirstAndGrouped = GroupByAll,
    }
}
