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
        Schedules = 12
    }
}
