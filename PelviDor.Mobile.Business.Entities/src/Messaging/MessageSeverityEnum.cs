namespace PelviDor.Mobile.Business.Entities.Messaging {
    /// <summary>
    /// High is 1 and Low is 2, so ascending order puts High first.
    /// </summary>
    public enum MessageSeverityEnum {
        /// <summary>Severidad alta</summary>
        High = 1,
        /// <summary>Severidad baja</summary>
        Low = 2,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Critic = 3,
        Warning = 4,
    }
}
