using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Last known position of each user of the franchise.
    /// </summary>
    public class FranchiseGpsInfoResponse
    {
        public List<GpsInfo> UsersGps { get; set; }
    }
}
