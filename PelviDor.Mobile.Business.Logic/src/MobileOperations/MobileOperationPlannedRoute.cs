/*
 * Builds the display text for a planned-route operation, which holds no service and derives from
 * MobileOperationBaseClass directly. Information joins the route's service count, stops, minutes
 * and kilometres, each followed by a label looked up through the language binder. Details holds
 * the operation timestamp. No asynchronous work is done, so the result is wrapped in a completed
 * task.
 */
using System;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationPlannedRoute : MobileOperationBaseClass<MobileOperationPlannedRouteModel>
    {

        #region Properties

        private ITextLanguageBinder _textSource;
        /// <summary>
        /// Resolved from the MvvmCross IoC container on first use and cached in _textSource for
        /// every later call on this instance.
        /// </summary>
        protected ITextLanguageBinder TextSource => _textSource ?? (_textSource = MvvmCross.Mvx.IoCProvider.Resolve<ITextLanguageBinder>());

        #endregion


        #region Constructors

        public MobileOperationPlannedRoute(OperationTypeEnum type, MobileOperationPlannedRouteModel entity, Guid operationId, DateTime timeStamp) :
            base(type, entity, operationId, timeStamp)
        {
        }
        #endregion


        #region Metodo Resolutivo
        /// <summary>
        /// Get Operation information and details
        /// </summary>
        /// <param name="moDetails"></param>
        /// <returns></returns>
        protected override Task<MobileOperationDetails<MobileOperationPlannedRouteModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationPlannedRouteModel> moDetails)
        {
            // Minutes are kept but seconds are dropped, and the format is applied to the
            // operation's TimeStamp rather than the current time.
            string date = TimeStamp.ToString("yyyy-MM-dd HH:mm");
            string stops = moDetails.Entity.RouteStops;
            moDetails.Information = $"{moDetails.Entity.NumberOfServices} {TextSource.GetText("Label_Item_ServicesLabel")}, {stops} {TextSource.GetText("Label_Item_Stops")}, {moDetails.Entity.RouteMinutes} {TextSource.GetText("Label_Item_Min")}, {moDetails.Entity.RouteKms} {TextSource.GetText("Label_Item_Km")}";

            moDetails.Details = $"{date}";

            return Task.FromResult(moDetails);
        }
        #endregion

    }
}
