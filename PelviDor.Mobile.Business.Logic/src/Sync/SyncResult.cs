/*
 * Holds one sync category's outcome and transferred-item count, starting as Unknown with zero
 * items.
 */
using PelviDor.Mobile.Business.Entities.Sync;
using System.Runtime.CompilerServices;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    public class SyncResult
    {
        public SyncResultEnum Result { get; set; }
        public int TransferedItems { get; set; }


        public SyncResult()
        {
            this.Result = SyncResultEnum.Unknown;
            this.TransferedItems = 0;
        }
    }
}
