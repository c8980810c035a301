using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Libraries.Logging.DBModel
{
    /// <summary>
    /// Entity used to store logs in memory only.
    /// </summary>
    class LogTransaction
    {
        public Guid Id { get; private set; }

        public IList<Log> Logs { get; set; }

        /// <summary>
        /// Each transaction gets a fresh Id and an empty list, so Logs is never null when built.
        /// </summary>
        public LogTransaction()
        {
            this.Id = Guid.NewGuid();
            this.Logs = new List<Log>();
        }
    }
}
