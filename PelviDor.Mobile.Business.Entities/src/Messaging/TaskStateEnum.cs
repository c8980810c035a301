using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Messaging
{
    /// <summary>
    /// Each StringValue holds two texts: the first names the action, the second names the state it
    /// leads to. Numbering starts at 0 with Assigned.
    /// </summary>
    public enum TaskStateEnum
    {
        [StringValue("Asignar", "Asignada")]
        Assigned = 0, // Asignada
        [StringValue("Aceptar", "En curso")]
        Accepted = 1, // En curso
        [StringValue("Rechazar","Rechazada")]
        Refused = 2, // Rechazada
        [StringValue("Finalizar","Finalizada")]
        Completed = 3, // Finalizada con exito
        [StringValue("Pendiente","Pendiente")]
        Pending = 4, // Pendiente de realizar, pendiente de confirmar y que quede cerrado por backoffice.
        [StringValue("Reasignar","Reasignar")]
        Reasigned = 5, // Reasignar tarea/nota de aviso.

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Read = 6,
        NoTask = 7,
        Unread = 8,
        Finished = Completed,
        NonFinishable = Refused,
        Done = Completed,
    }
}
