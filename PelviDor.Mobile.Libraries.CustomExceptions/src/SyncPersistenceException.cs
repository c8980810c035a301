/*
 * Builds a diagnostic message for a failed sync persistence step from per-kind counters.
 * SyncPersistenceExceptionParams collects these counters as the sync runs. MustCreateException
 * tells the caller whether the tallies disagree and an exception should be raised. The
 * three-argument constructor then turns the same params object into a compact message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PelviDor.Mobile.Libraries.CustomExceptions
{
    public class SyncPersistenceException : Exception
    {
        public SyncPersistenceException() : base()
        {
        }
        public SyncPersistenceException(string message) : base(message)
        {
        }
        /// <summary>
        /// The final message is the caller's text followed by the formatted counters from param.
        /// </summary>
        public SyncPersistenceException(string message, SyncPersistenceExceptionParams param) : base(GetExceptionMessage(message, param))
        {
        }

        /// <summary>
        /// Appends eleven tagged fields in a fixed order. Plain counters are written as they are,
        /// and collections are written as their Count. For example, "Save failed" with SyncDeletes
        /// 2 and one persisted delete starts "Save failed;SD:2;PD:1;EXD:0". param and each of its
        /// collections must be non-null.
        /// </summary>
        private static string GetExceptionMessage(string message, SyncPersistenceExceptionParams param)
        {
            var messageBuilder = new StringBuilder(message);
            messageBuilder.Append(string.Format(";SD:{0}", param.SyncDeletes));
            messageBuilder.Append(string.Format(";PD:{0}", param.PersistedDeletes.Count));
            messageBuilder.Append(string.Format(";EXD:{0}", param.ExcludedDeletes.Count));
            messageBuilder.Append(string.Format(";SI:{0}", param.SyncInserts));
            messageBuilder.Append(string.Format(";RI:{0}", param.ReconciledInserts));
            messageBuilder.Append(string.Format(";PI:{0}", param.PersistedInserts.Count));
            messageBuilder.Append(string.Format(";EXI:{0}", param.ExcludedInserts.Count));
            messageBuilder.Append(string.Format(";SU:{0}", param.SyncUpdates));
            messageBuilder.Append(string.Format(";RU:{0}", param.ReconciledUpdates));
            messageBuilder.Append(string.Format(";PU:{0}", param.PersistedUpdates.Count));
            messageBuilder.Append(string.Format(";EXU:{0}", param.ExcludedUpdates.Count));
            return messageBuilder.ToString();
        }
    }


    /// <summary>
    /// Mutable tally filled in during sync and passed to the exception. It has ints for expected
    /// work and id collections for what was persisted or excluded.
    /// </summary>
    public class SyncPersistenceExceptionParams
    {
        public int SyncDeletes;
        public int SyncInserts;
        public int SyncUpdates;
        public int ReconciledInserts;
        public int ReconciledUpdates;
        public List<Guid> PersistedDeletes;
        public Dictionary<Guid, byte[]> PersistedInserts;
        public Dictionary<Guid, byte[]> PersistedUpdates;
        public List<Guid> ExcludedDeletes;
        public List<Guid> ExcludedInserts;
        public List<Guid> ExcludedUpdates;

        /// <summary>
        /// Every collection starts empty so counts can be taken at once. ReconciledInserts and
        /// ReconciledUpdates keep the int default of zero.
        /// </summary>
        public SyncPersistenceExceptionParams() : base()
        {
            this.SyncDeletes = 0;
            this.SyncUpdates = 0;
            this.SyncInserts = 0;
            this.PersistedDeletes = new List<Guid>();
            this.PersistedInserts = new Dictionary<Guid, byte[]>();
            this.PersistedUpdates = new Dictionary<Guid, byte[]>();
            this.ExcludedDeletes = new List<Guid>();
            this.ExcludedInserts = new List<Guid>();
            this.ExcludedUpdates = new List<Guid>();
        }

        /// <summary>
        /// Returns true when the ids handled differ from the work expected. For example,
        /// SyncDeletes 2, ReconciledInserts 3 and ReconciledUpdates 1 expect 6, and a total of 5
        /// persisted plus excluded ids gives true.
        /// </summary>
        public bool MustCreateException()
        {
            // SyncInserts and SyncUpdates are not part of this comparison.
            return !(((this.PersistedDeletes.Count +
                        this.ExcludedDeletes.Count +
                        this.PersistedInserts.Count +
                        this.ExcludedInserts.Count +
                        this.PersistedUpdates.Count +
                        this.ExcludedUpdates.Count) ==
                        (SyncDeletes + this.ReconciledInserts + this.ReconciledUpdates)));
        }
    }
}
