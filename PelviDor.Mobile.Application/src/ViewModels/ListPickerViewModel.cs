/*
 * Shows a list of key/value options that a caller passes as JSON, together with a page title and a
 * calling context. Prepare stores the mode and starts loading: the JSON is deserialized off the
 * main thread, and the title and options are then published on the main thread. Picking an option
 * closes this view and publishes the chosen pair as a notification addressed to the calling
 * context. The mode survives state saves through the bundle.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using JalvaNex.Libraries.Core.Extensions;
using MvvmCross.Commands;
using MvvmCross.Plugin.JsonLocalization;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Presentation.Logic.Common;
using Newtonsoft.Json;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.ViewModels;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using PelviDor.Mobile.Application.Core.Extensions;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Application.ViewModels
{
    public class ListPickerViewModel : PelviDorViewModel, IMvxViewModel<ListPickerParameters>
    {
        #region Propiedades

        private string _pageTitle;
        public override string PageTitle => _pageTitle;

        private IList<KeyValuePair<string, string>> _options;
        public IList<KeyValuePair<string, string>> Options
        {
            get => _options;
            private set
            {
                if (_options != value)
                {
                    _options = value;
                    RaisePropertyChanged(() => Options);
                }                
            }
        }

        private readonly ICommand _optionSelectedCommand;
        public ICommand OptionSelectedCommand => _optionSelectedCommand;

        protected string CallingContext { get; set; }

        #endregion
        #region Constructores

        public ListPickerViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            // The command receives the tapped pair and forwards it to OnOptionSelected.
            _optionSelectedCommand = new MvxCommand<KeyValuePair<string, string>>(OnOptionSelected);
        }
        #endregion

        #region Metodos

        public void Prepare(ListPickerParameters parameter)
        {
            Mode = parameter.Mode;
            // The task returned by DoWorkAsync is not awaited, so Prepare returns before the
            // options are loaded, and Options stays null until then.
            DoWorkAsync(() => 
            {       
                return InitializeListPicker(parameter.JsonAvailOptions, parameter.Title, parameter.Context);
            }, TextSource.GetText("Message_Busy_Loading"), false);
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Mode is stored under the key "Mode" as its enum name, and ReloadFromBundle parses it
            // back with Enum.Parse.
            bundle.Data.Add("Mode", Mode.ToString());
            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            Mode = (InitializeModeEnum)Enum.Parse(typeof(InitializeModeEnum), state.GetValue("Mode"));
        }

        private async Task InitializeListPicker(string jsonOptions, string pageTitle, string callingContext)
        {
            CallingContext = callingContext;
            _pageTitle = pageTitle;
            // Deserialization runs on a thread-pool thread through Task.Run, and the result is
            // handed back to the main thread below.
            var options = await Task.Run(() => JsonConverter.DeserializeObject<IList<KeyValuePair<string, string>>>(jsonOptions));
            InvokeOnMainThread(() =>
            {
                // PageTitle has no setter, so its change is raised by hand after _pageTitle was
                // set above.
                RaisePropertyChanged(() => PageTitle);
                Options = options;
            });
        }

        private void OnOptionSelected(KeyValuePair<string, string> selectedOption)
        {
            // The view is closed before the message is published. The message is addressed to
            // CallingContext, the context the caller supplied in the parameters.
            CloseAndRemoveContext(this);
            NotificationManager.PublishAsync(new NotificationOptionSelectedMessage(this, selectedOption), CallingContext);
        }
        #endregion
    }
}
