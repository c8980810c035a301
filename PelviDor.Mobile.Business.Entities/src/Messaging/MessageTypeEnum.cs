/*
 * Lists the kinds of message the app handles, most with a Spanish display label in their
 * StringValue attribute. Many members are second names that take an earlier member's number, so
 * one stored number maps back to several names. Aliases that carry a StringValue copy the label of
 * the member they alias, so either name gives the same text.
 */
using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Messaging
{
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
        /// <summary>
        /// Statistics and Schedules have no StringValue label, and the numbers 9 and 10 are left
        /// unused.
        /// </summary>
        Statistics = 11,
        Schedules = 12,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Messages = 13,
        /// <summary>
        /// MessagesUnreadByApp and TasksNotRealized have their own numbers and no label.
        /// </summary>
        MessagesUnreadByApp = 14,
        TasksNotRealized = 15,
        [StringValue("Tareas tarde")]
        Pendent = LateTasks,
        [StringValue("Tarea")]
        Pending = Task,
        [StringValue("Mensajes Internos")]
        Message = InternalMessage,
        [StringValue("Mensajes Internos")]
        MessageReceived = InternalMessage,
        /// <summary>
        /// MessageSent has its own number, 20, and is not an alias of a sent or received member.
        /// </summary>
        MessageSent = 20,
        [StringValue("Tarea")]
        TaskType = Task,
        [StringValue("Tarea")]
        Information = Task,
        [StringValue("Tareas tarde")]
        Assignment = LateTasks,
        [StringValue("Tarea")]
        TaskPending = Task,
        [StringValue("Mensajes Internos")]
        InternalNotif = InternalMessage,
        [StringValue("Avisos")]
        SelfMessage = SelfGenerated,
        [StringValue("Confirmaciones inmediatas")]
        DIN = UnconfirmedServices,
        [StringValue("Confirmaciones inmediatas")]
        UnconfirmedServicesFinish = UnconfirmedServices,
        [StringValue("Confirmaciones inmediatas")]
        ExpectedPackages = UnconfirmedServices,
        [StringValue("Confirmaciones inmediatas")]
        ConfirmedService = UnconfirmedServices,
        [StringValue("Mensajes Internos")]
        PENDIENTES = InternalMessage,
        /// <summary>
        /// LEIDOS has its own number, 32, and no label.
        /// </summary>
        LEIDOS = 32,
        [StringValue("Tarea")]
        Tasks = Task,
        /// <summary>
        /// Schedule shares 12 with Schedules and, like it, has no label.
        /// </summary>
        Schedule = Schedules,
        [StringValue("Mensajes Internos")]
        InternalMessages = InternalMessage,
        [StringValue("Tareas tarde")]
        LateTask = LateTasks,
    }
}
