namespace PelviDor.Mobile.Business.Entities.Messaging {
    /// <summary>
    /// High is 1 and Low is 2, so ascending order puts High first.
    /// </summary>
    public enum MessageSeverityEnum {
        /// <summary>Severidad alta</summary>
        High = 1,
        /// <summary>Severidad baja</summary>
        Low = 2,
    }
}
