/*
 * Describes a completed stop for display: the upload details get a localized estimated-arrival
 * label followed by the entity's ETA as their information, and the operation's own timestamp as
 * their details.
 */
using System;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
	public class MobileOperationStopCompleted : MobileOperationBaseClass<MobileOperationStopCompletedModel>
	{
		#region Properties

		private ITextLanguageBinder _textSource;

		/// <summary>
		/// Resolved from the MvvmCross IoC container on first read and cached in _textSource, so
		/// later reads reuse the same binder instead of resolving again.
		/// </summary>
		protected ITextLanguageBinder TextSource => _textSource ?? (_textSource = Mvx.IoCProvider.Resolve<ITextLanguageBinder>());

		#endregion

		#region Constructors

		public MobileOperationStopCompleted(OperationTypeEnum type, MobileOperationStopCompletedModel entity, Guid operationId, DateTime timeStamp) : base(type, entity, operationId, timeStamp)
		{
		}

		#endregion

		#region Methods

		override protected Task<MobileOperationDetails<MobileOperationStopCompletedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationStopCompletedModel> moDetails)
		{
			// Minute precision on a 24-hour clock, with no seconds.
			var timeStamp = TimeStamp.ToString("yyyy-MM-dd HH:mm");
			moDetails.Information = $"{TextSource.GetText("Label_item_EstimatedArrivalTime")} {moDetails.Entity.ETA}";
			moDetails.Details = $"{ timeStamp }";

			return Task.FromResult(moDetails);
		}

		#endregion
	}
}
