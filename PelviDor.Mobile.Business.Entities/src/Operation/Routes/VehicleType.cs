/*
 * Plain data for a vehicle type with id, description, extra flag, sync fields and a
 * franchise-route flag.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    public class VehicleType
    {
        public int Id { get; set; }
        public string Description { get; set; }

        public bool IsExtra { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        public bool AllowFranchiseRoutes { get; set; }

    }
}
