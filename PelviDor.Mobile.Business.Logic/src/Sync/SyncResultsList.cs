using PelviDor.Mobile.Business.Entities.Sync;
using System.Collections.Generic;
using System.Linq;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    /// <summary>
    /// The categories a download reads (date, reference data, services, messages) are added up front, so the indexer never misses for these keys.
    /// </summary>
    public class SyncResultsList : Dictionary<SyncTypeEnum, SyncResult>
    {
        public SyncResultsList() : base()
        {
            this.Add(SyncTypeEnum.AcceptMessages, new SyncResult());
            this.Add(SyncTypeEnum.ReferenceData, new SyncResult());
            this.Add(SyncTypeEnum.Services, new SyncResult());
            this.Add(SyncTypeEnum.LastTraces, new SyncResult());
            this.Add(SyncTypeEnum.Date, new SyncResult());
        }

        public bool HasErrors
        {
            get { return SyncExtensions.HasError(LastResult); }
        }

        public int TotalTransferedItems
        {
            get { return this.Values.Sum(r => r.TransferedItems); }
        }

        /// <summary>
        /// ORs every category's flags into one value, starting from Unknown, so one failing
        /// category makes HasErrors true.
        /// </summary>
        public SyncResultEnum LastResult
        {
            get
            {
                var res = SyncResultEnum.Unknown;
                this.Values.ToList().ForEach(r => res = res | r.Result);
                return res;
            }
        }
    }

}
