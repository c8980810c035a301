using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Notifications;

namespace PelviDor.Mobile.Presentation.Logic.Views.Details
{
	/// <summary>
	/// Class that represents each group of details presentation items (#Service, Reference...)
	/// </summary>
	public class DetailGroupItem : GroupItem<IServicePresentation>
	{
		/// <summary>
		/// Defaults to true, but the constructor always overwrites it with showCounter.
		/// </summary>
		private readonly bool _showCounter = true;

		/// <summary>
		/// Returns if counter is visible, depending on the type of properties group (#Service, Reference...)
		/// </summary>
		public override bool IsCounterVisible => base.IsCounterVisible && this._showCounter;

		/// <summary>
		/// Number of selected elements formatted to show in cell (Ej.: 1/3)
		/// </summary>
		public string CounterFormatted => $"{ChildrenAsObservable.SafeWhere(s => s.IsSelected).SafeCount()}/{ChildrenAsObservable.SafeCount()}";

		/// <summary>
		/// The token is kept so Dispose can unsubscribe. Without that, the message service would
		/// keep this group alive and keep calling it.
		/// </summary>
		SubscriptionToken _servicePresentationSelectionChangedToken;

		private INotificationService _notificationManager;
		protected INotificationService NotificationManager => this._notificationManager ?? (this._notificationManager = MvvmCross.Mvx.IoCProvider.Resolve<INotificationService>());

		public DetailGroupItem(string id, string title, IEnumerable<IServicePresentation> collection, bool showCounter, int order = 0) : base(id, title, collection, order)
		{
			this._showCounter = showCounter;

			// Subscribe to service presentation selection changes
			this._servicePresentationSelectionChangedToken = this.NotificationManager.Subscribe<NotificationServicePresentationSelectionChangedMessage>(this.OnServicePresentationSelectionChanged);
		}

		/// <summary>
		/// The counters are recomputed on every selection change from any job, not only from this
		/// group's children.
		/// </summary>
		private Task OnServicePresentationSelectionChanged(NotificationServicePresentationSelectionChangedMessage msg)
		{
			RaisePropertyChanged(() => Counter);
			RaisePropertyChanged(() => CounterFormatted);

			return Task.FromResult(true);
		}


		// Protected implementation of Dispose pattern. 
		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();

			// Setting the token to null makes a second dispose skip the unsubscribe.
			if (_servicePresentationSelectionChangedToken != null)
			{
				this.NotificationManager.Unsubscribe(_servicePresentationSelectionChangedToken);
				this._servicePresentationSelectionChangedToken = null;
			}
		}
	}
}
