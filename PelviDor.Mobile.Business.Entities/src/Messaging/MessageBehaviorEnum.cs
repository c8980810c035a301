namespace PelviDor.Mobile.Business.Entities.Messaging {
    /// <summary>
    /// Plain sequential values, not flags, so only one editing right applies at a time;
    /// AllowNotesField (3) is not AllowSubjectField plus AllowMessageFieldEdition.
    /// </summary>
    public enum MessageBehaviorEnum {        
        /// <summary>No permite realizar ningún cambio</summary>
        None = 0,
        /// <summary>Se permite editar el asunto</summary>
        AllowSubjectField = 1,
        /// <summary>Se permite editar el texto</summary>
        AllowMessageFieldEdition = 2,
        /// <summary>Se permite editar la nota</summary>
        AllowNotesField = 3,
        /// <summary>Se permite editar el estado</summary>
        AllowStateField = 4
    }
}
