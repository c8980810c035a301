/*
 * Serves as the base for main list pages, taking the title from a service list definition and
 * holding the general configuration. Both constructor arguments are required, and a null one
 * throws ArgumentNullException.
 */
using System;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;

namespace PelviDor.Mobile.Application.ViewModels.Main
{
    public abstract class MainItemViewModel<T> : PelviDorChildViewModel<T> where T : PelviDorViewModel
    {
        /// <summary>
        /// Read on each access from the list definition.
        /// </summary>
        public override string PageTitle => ListDefinition.ListTitle;

        protected IGeneralConfiguration GeneralConfiguration { get; }

        public ServiceListDefinition ListDefinition { get; }

        protected MainItemViewModel(T parent, IGeneralConfiguration generalConfiguration, ServiceListDefinition listDefinition)
            : base(parent)
        {
            GeneralConfiguration = generalConfiguration ?? throw new ArgumentNullException(nameof(generalConfiguration));
            ListDefinition = listDefinition ?? throw new ArgumentNullException(nameof(listDefinition));
        }
    }
}
