/*
 * Base for volume classification per service type, plus static helpers that turn barcode or id
 * lists into the volume bitmap built by the VolumesExtensions GetBytes method. Subclasses decide
 * which states count as pending or finished, and the base filters a service's VolumesList with
 * them.
 */
namespace PelviDor.Mobile.Business.Logic.Operation
{
	using Busines.Entities.Operation;
	using Libraries.Logging;
	using PelviDor.Mobile.Business.Entities.Operation;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public abstract class VolumesManagementBase
    {
        public abstract bool IsPending(Volume vol);
        public abstract bool IsFinished(Volume vol);

        /// <summary>
        /// The filter is deferred, so it runs against VolumesList each time the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<Volume> GetPendingVolumes(ServiceEntity service)
        {
            return service.VolumesList.Where(v => this.IsPending(v));
        }

        public IEnumerable<Volume> GetFinishedVolumes(ServiceEntity service)
        {
            return service.VolumesList.Where(v => this.IsFinished(v));
        }

        public static byte[] GetVolumesInfo(ServiceAssignment assignment)
        {
            return GetVolumesInfo(assignment.Barcodes);
        }

        /// <summary>
        /// Barcodes that are not volume barcodes are skipped. On any exception, the barcode being
        /// processed is attached to the exception's Data, the error is logged without waiting for
        /// the logging to finish, and the exception is rethrown.
        /// </summary>
        public static byte[] GetVolumesInfo(List<string> barcodes)
        {
            var lastUsedBarcode = "";
            try
            {
                var volumes = new List<Volume>();
                foreach (var barcode in barcodes)
                {
                    lastUsedBarcode = barcode;
                    if (ServiceBarcodeLogic.Instance.IsVolumeBarcode(barcode))
                    {
                        volumes.Add(new Volume { Number = Convert.ToInt32(ServiceBarcodeLogic.Instance.GetVolumes(barcode)) });
                    }
                }

                return volumes.GetBytes();
            }
            catch (Exception ex)
            {
                ex.Data.Add("LastUsedBarcode", lastUsedBarcode);
                LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }

        public static byte[] GetVolumesInfoFromIds(List<string> volumesIds)
        {
			try
            {
                var volumes = new List<Volume>();
                foreach (var vol in volumesIds)
                {
                    // A non-numeric id makes Convert.ToInt32 throw, and that exception is logged
                    // and rethrown; a null id converts to 0, which the bitmap drops.
                    volumes.Add(new Volume { Number = Convert.ToInt32(vol) });
                }

                return volumes.GetBytes();
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }
    }
    
}
