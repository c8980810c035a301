using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Configuration {
    /// <summary>
    /// Ways of grouping assigned incidents; GroupByDate is zero, so it is the default.
    /// </summary>
    public enum AssignIncidentGroupTypeEnum {
      GroupByDate,
      GroupByAll,
      NoGroup
    }
}
