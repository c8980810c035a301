using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Messaging
{
    /// <summary>
    /// Values are fixed integers, so renumbering any member changes what stored or exchanged codes
    /// mean. Statistics and Schedules carry no StringValue label.
    /// </summary>
    public enum MessageTypeEnum
    {
        [StringValue("Unknown")]
        Unknown = -1,
        [StringValue("Mensajes Internos")]
        InternalMessage = 1,
        [StringValue("Tarea")]
        Task = 2,
        [StringValue("SMS")]
        SMS = 3,
        [StringValue("Avisos")]
        SelfGenerated = 4,
        [StringValue("Confirmaciones inmediatas")]
        UnconfirmedServices = 5,
        [StringValue("Tareas tarde")]
        LateTasks = 6,
        [StringValue("Mensajes internos nuevos")]
        NewInternalMessages = 7, // Ahora lo envia el mobile
        [StringValue("Mensajes SMS nuevos")]
        NewSMSs = 8, // Ahora lo envia el mobile
        Statistics = 11,
        Schedules = 12,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Messages = 13,
        MessagesUnreadByApp = 14,
        TasksNotRealized = 15,
        Pendent = 16,
        Pending = 17,
        Message = 18,
        MessageReceived = 19,
        MessageSent = 20,
        TaskType = 21,
        Information = 22,
        Assignment = 23,
        TaskPending = 24,
        InternalNotif = 25,
        SelfMessage = 26,
        DIN = 27,
        UnconfirmedServicesFinish = 28,
        ExpectedPackages = 29,
        ConfirmedService = 30,
        PENDIENTES = 31,
        LEIDOS = 32,
        [StringValue("Tarea")]
        Tasks = Task,
        Schedule = Schedules,
        [StringValue("Mensajes Internos")]
        InternalMessages = InternalMessage,
        [StringValue("Tareas tarde")]
        LateTask = LateTasks,
    }
}
