namespace PelviDor.Mobile.Business.Entities.Messaging {
    /// <summary>
    /// Kinds of messages the app generates itself. Numbering starts at 1, so
    /// default(MessageKindEnum), which is 0, matches no named kind.
    /// </summary>
    public enum MessageKindEnum {
        /// <summary>Tareas atrasadas</summary>
        SelfGeneratedOverdueTasks = 1,
        /// <summary>Recogidas atrasadas</summary>
        SelfGeneratedOverduePickings = 2,
        /// <summary>Entregas atrasadas</summary>
        SelfGeneratedOverdueDeliveries = 3,
        /// <summary>Batería baja</summary>
        SelfGeneratedLowBattery = 4,
        /// <summary>Nuevos mensajes internos</summary>
        SelfGeneratedNewInternalMessages = 5,
        /// <summary>Nuevo SMS</summary>
        SelfGeneratedNewSMS = 6,
        /// <summary>Llamada</summary>
        SelfGeneratedNewCalls = 7,
        /// <summary>Nueva tarea</summary>
        SelfGeneratedNewTasks = 8,
        /// <summary>Confirmación de servicio</summary>
        SelfGeneratedServiceConfirmations = 9,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        ServiceConfirmation = 10,
        NewSms = 11,
        BAT = 12,
    }
}
