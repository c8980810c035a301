namespace PelviDor.Mobile.Business.Logic.Operation.Services.Order
{
    using Entities.Configuration;
    using Entities.Operation;
    using Busines.Entities.Operation;

    using MvvmCross;
    using JalvaNex.Libraries.Core.Services.LanguageBinder;

    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Base of the services order implementations: each one sorts the services and groups their
    /// presentations; <see cref="ServicesOrderFactory"/> creates them by order type.
    /// </summary>
    public abstract class ServicesOrderBase
    {
        /// <summary>
        /// The text source
        /// </summary>
        private ITextLanguageBinder _textSource;

        /// <summary>
        /// Gets the text language binder.
        /// </summary>
        protected ITextLanguageBinder TextSource => this._textSource ?? (this._textSource = Mvx.IoCProvider.Resolve<ITextLanguageBinder>());

        /// <summary>
        /// Groups and orders the services asynchronous.
        /// </summary>
        /// <param name="servicesToOrder">The services to order.</param>
        /// <param name="servicesTransformFunc">The services transform function.</param>
        /// <param name="incidentGroupInfo">Incidents group details.</param>
        public abstract Task<IEnumerable<ServicesGroup>> GroupAndOrderServicesAsync(IEnumerable<ServiceEntity> servicesToOrder, Func<ServiceEntity, Task<IServicePresentation>> servicesTransformFunc, AssignIncidentGroupInfo incidentGroupInfo);

        /// <summary>
        /// Orders the services asynchronous.
        /// </summary>
        /// <param name="servicesToOrder">The services to order.</param>
        public abstract Task<IEnumerable<ServiceEntity>> OrderServicesAsync(IEnumerable<ServiceEntity> servicesToOrder);

        /// <summary>
        /// Stores a new order on the services; only the orders that keep their own numbering do
        /// something here.
        /// </summary>
        /// <param name="servicesToOrder">The services to order.</param>
        public virtual Task UpdateServicesOrderAsync(IEnumerable<ServiceEntity> servicesToOrder)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Puts the documented services that have an issue in one group, first in the list.
        /// </summary>
        /// <param name="groupedServices">The groups built so far.</param>
        /// <param name="orderedServices">The ordered services.</param>
        /// <param name="servicesTransformFunc">The services transform function.</param>
        protected async Task AddIncidenceGroup(List<ServicesGroup> groupedServices, IEnumerable<ServiceEntity> orderedServices, Func<ServiceEntity, Task<IServicePresentation>> servicesTransformFunc)
        {
            var presentationList = new List<IServicePresentation>();
            foreach (var service in orderedServices.Where(s => !s.IsNonDocumented() && s.HasIssue()))
            {
                presentationList.Add(await servicesTransformFunc(service));
            }

            if (presentationList.Count > 0)
            {
                var title = this.TextSource.GetText("Label_Item_Group_Incidents");
                groupedServices.Insert(0, new ServicesGroup(title, title, presentationList) { IsTitleVisible = true });
            }
        }

        /// <summary>
        /// Puts the non documented services in one group, last in the list.
        /// </summary>
        /// <param name="groupedServices">The groups built so far.</param>
        /// <param name="orderedServices">The ordered services.</param>
        /// <param name="servicesTransformFunc">The services transform function.</param>
        protected async Task AddNonDocumentedGroup(List<ServicesGroup> groupedServices, IEnumerable<ServiceEntity> orderedServices, Func<ServiceEntity, Task<IServicePresentation>> servicesTransformFunc)
        {
            var presentationList = new List<IServicePresentation>();
            foreach (var service in orderedServices.Where(s => s.IsNonDocumented()))
            {
                presentationList.Add(await servicesTransformFunc(service));
            }

            if (presentationList.Count > 0)
            {
                var title = this.TextSource.GetText("Label_Item_Group_NonDocumented");
                groupedServices.Add(new ServicesGroup(title, title, presentationList) { IsTitleVisible = true });
            }
        }
    }
}
