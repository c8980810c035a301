using System;

using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Messaging {
    /// <summary>
    /// Enumerado con las diferentes acciones que se pueden realizar sobre un mensaje
    /// </summary>
    [Flags]
    public enum MessageActionsEnum {
        /// <summary>Cancelar</summary>
        [StringValue("Cancelar")] Unknown = 0x01,
        /// <summary>Nuevo mensaje</summary>
        [StringValue("Nuevo")] New = 0x02,
        /// <summary>Responder</summary>
        [StringValue("Contestar")] Reply = 0x04,
        /// <summary>Ver mensajes</summary>
        [StringValue("Veer")] View = 0x08,
        /// <summary>Procesar un mensaje</summary>
        [StringValue("Procesar")] Process = 0x10,
        /// <summary>Archivar un mensaje</summary>
        [StringValue("Archivar")] Archive = 0x20,
        /// <summary>Marcar un mensaje como leido</summary>
        [StringValue("Marcar como leído")] MarkAsRead = 0x40,
        /// <summary>Eliminar mensaje</summary>
        [StringValue("Borrar")] Delete = 0x80,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Read = 0x100,
        StatusChanging = 0x200,
        CancelMessage = Process,
        ArchiveMessage = 0x800,
        ReadMessage = 0x1000,
        ReceiveMessage = 0x2000,
        SEND = 0x4000,
        MARK_READ = 0x8000,
        Update = 0x10000,
        Add = 0x20000,
        DELETE = Delete,
    }
}
