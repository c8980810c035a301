/*
 * Exception that records the id of a mobile operation that failed to persist; the wrapping
 * constructor copies that id and adds it and the sync state to its message.
 */
using System;


namespace PelviDor.Mobile.Libraries.CustomExceptions
{
    public class MobileOperationPersistenceException : Exception
    {


        public string OperationId { get; set; }


        /// <summary>
        /// The message is built from the wrapped exception's OperationId, so ex must be non-null.
        /// </summary>
        public MobileOperationPersistenceException(MobileOperationPersistenceException ex, bool currentlySyncing) :
            base(string.Format("Error persisting MO / OperationID: {0}; CurrentlySyncing: {1}", ex.OperationId,
                currentlySyncing))
        {
            this.OperationId = ex.OperationId;
        }

        public MobileOperationPersistenceException(string operID)
        {
            this.OperationId = operID;
        }
    }
}
