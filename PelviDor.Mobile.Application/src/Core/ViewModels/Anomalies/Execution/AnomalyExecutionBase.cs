/*
 * Base for the two anomaly sources. Subclasses supply service numbers, photo counts and volume
 * checks. This class handles signature data on the shared CurrentExecution singleton, captured
 * when the object is built.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelviDor.Mobile.Application.Core.ViewModels.Anomalies.Execution
{
    public abstract class AnomalyExecutionBase
    {
        public AnomalyExecutionBase()
        {
            CurrentExecution = CurrentExecution.Instance;
        }
        public abstract IEnumerable<string> GetServiceNumbers();
        public abstract int GetPhotosCount();
        public abstract bool AllVolumesAreRead(int minVolumes);
        public abstract bool HasMinVolumesRead(int minVolumes);
        protected CurrentExecution CurrentExecution { get; }

        /// <summary>
        /// Each matching behaviour item overwrites the same execution fields, so the last one wins.
        /// </summary>
        public virtual void ApplySignatureChanges(IEnumerable<ALVIVODetailItem> detailItems)
        {
            // Only Behaviour items are considered, and they are cast to
            // ALVIVODetailItemBehaviour.
            foreach (ALVIVODetailItemBehaviour item in detailItems.Where(b => b.Type == ALVIVODetailItemTypeEnum.Behaviour))
            {
                // Only this function name has an effect. It marks the operation late, stamps the
                // execution with the current time, and builds the late text. The time goes into
                // the item's {0} placeholder: "Late at {0}" at 14:05 gives "Late at 14:05".
                if (item.Function == "ShowTextOnSignatureScreen")
                {
                    var ce = CurrentExecution.Instance;
                    ce.Execution.OperationLate = true;
                    ce.Execution.Date = DateTime.Now.GetCurrentDateTime();
                    ce.Execution.ServiceLateInfo = string.Format(item.Text, string.Format("{0:HH:mm}", DateTime.Now.GetCurrentDateTime()));
                    continue;
                }
            }
        }

        /// <summary>
        /// Both signature members pass straight through to the shared execution.
        /// </summary>
        public virtual void ClearSignature()
        {
            CurrentExecution.ClearSignature();
        }

        public virtual bool HasSignature()
        {
            return CurrentExecution.HasSignature;
        }
    }
}
