using System;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Newtonsoft.Json;

using MvvmCross;
using MvvmCross.Commands;

using JalvaNex.Plugins.Notification;

using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.Core.Messages;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;

using INotificationService = JalvaNex.Plugins.Notification.INotificationService;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    /// <summary>
    /// MODEL - LISTA DE PARÁMETROS DE CONFIGURACIÓN CON SELECCIÓN MÚLTIPLE EN LISTA
    /// </summary>
    public class ConfigurationListFrequentMenusModel : ConfigurationModel
    {
        #region MEMBERS

        /// <summary>
        /// The configuration as loaded. UndoChanges rebuilds the whole state from it.
        /// </summary>
        private ConfigurationBase _configurationBase;

        //Configuration
        private IGeneralConfiguration _generalConfiguration = null;

        #endregion

        #region PROPERTIES

        private IGeneralConfiguration GeneralConfiguration
        {
            // Resolved on first use, the same way as the other services.
            get { return _generalConfiguration ?? (_generalConfiguration = Mvx.IoCProvider.Resolve<IGeneralConfiguration>()); }
        }

        /// <summary>
        /// Referencia al ViewModel que detenta el modelo.
        /// Este nos permite acceder a ciertos servicios internos para la gestión de la selección.
        /// </summary>
        private ConfigurationViewModel _parentViewModel;
        public ConfigurationViewModel ParentViewModel
        {
            get { return _parentViewModel; }
            set
            {
                if (_parentViewModel != value)
                {
                    _parentViewModel = value;
                    RaisePropertyChanged(() => ParentViewModel);
                }
            }
        }

        /// <summary>
        /// Lista de opciones disponibles para escoger de la lista.
        /// </summary>
        private ObservableCollection<ConfigurationFrequentMenusSelected> _options;
        public ObservableCollection<ConfigurationFrequentMenusSelected> Options
        {
            get { return _options; }
            set
            {
                if (_options != value)
                {
                    _options = value;
                    RaisePropertyChanged(() => Options);
                }
            }
        }

        /// <summary>
        /// Lista de opciones que han sido seleccionadas para la lista.
        /// </summary>
        private ObservableCollection<ConfigurationFrequentMenusSelected> _selectedOptions = new ObservableCollection<ConfigurationFrequentMenusSelected>();
        public ObservableCollection<ConfigurationFrequentMenusSelected> SelectedOptions
        {
            get { return _selectedOptions; }
            set
            {
                if (_selectedOptions != value)
                {
                    _selectedOptions = value;
                    RaisePropertyChanged(() => SelectedOptions);
                }
            }
        }

        /// <summary>
        /// Variable para indicar si la lista es de selección simple o múltiple.
        /// </summary>
        public bool SingleSelection => false;

        /// <summary>
        /// Variable donde se almacena la selección actual en formato string. Para su posterior guardado.
        /// </summary>
        private string _selectionValue;
        public string SelectionValue
        {
            get { return _selectionValue; }
            set
            {
                if (_selectionValue != value)
                {
                    _selectionValue = value;
                    RaisePropertyChanged(() => SelectionValue);
                }
            }
        }

        /// <summary>
        /// Variable donde se almacena la descripción de la selección actual. Para visualizar en pantalla.
        /// </summary>
        private string _displayValue;
        public string DisplayValue
        {
            get { return _displayValue; }
            set
            {
                if (_displayValue != value)
                {
                    _displayValue = value;
                    RaisePropertyChanged(() => DisplayValue);
                }
            }
        }

        /// <summary>
        /// COMANDO PARA MOSTRAR OPCIONES FAVORITAS EN MENÚ.
        /// </summary>
        private readonly ICommand _showFrequentMenuCommand;
        public ICommand ShowFrequentMenuCommand { get { return _showFrequentMenuCommand; } }

        /// <summary>
        /// COMANDO PARA VALIDAR EL MÁXIMO DE OPCIONES FAVORITAS
        /// </summary>
        private readonly ICommand _optionClickCommand;
        public ICommand OptionClickCommand { get { return _optionClickCommand; } }

        #endregion


        #region GLOBAL

        public ConfigurationListFrequentMenusModel()
        {
            //Comandos
            _showFrequentMenuCommand = new MvxAsyncCommand(OnShowFrequentMenu);
            // Runs after each tap on an option. It enforces the maximum number of favourites after
            // the tap has already added one.
            _optionClickCommand = new MvxCommand(OnOptionClick);
        }

        #endregion

        #region METODOS

        public override async Task LoadProperties(ConfigurationBase configurationBase)
        {
            //Cargamos las propiedades comunes del modelo padre.
            await base.LoadProperties(configurationBase);

            //Guardamos la representación del parámetro de configuración actual.
            _configurationBase = configurationBase;

            //Inicializamos la listas de elementos seleccionables.
            this.Initialize(configurationBase);
        }

        /// <summary>
        /// Inicializamos las listas de elementos seleccionables.
        /// </summary>
        public void Initialize(ConfigurationBase configuration)
        {
            //Leemos las opciones disponibles.
            var options = (configuration as ConfigurationList).Options;

            //Parseamos las opciones obtenidas a la colección de elementos seleccionables y la asignamos a la propiedad bindable.
            var newOptions = new List<ConfigurationFrequentMenusSelected>();
            // Each key is parsed to ProfileParameterEnum and shown with its menu description
            // instead of the raw configuration text.
            foreach (var option in options)
                newOptions.Add(new ConfigurationFrequentMenusSelected { Key = option.Key, Description = Mvx.IoCProvider.Resolve<IMenuOptionsProvider>().GetMenuOptionDescription(option.Key.Parse2Enum<ProfileParameterEnum>()) });
            Options = new ObservableCollection<ConfigurationFrequentMenusSelected>(newOptions);

            //Habilitamos la lista.
            Active = true;

            //Obtenemos el valor guardado como valor seleccionable por defecto.
            SelectionValue = configuration.Value;

            //Recuperamos las selecciones de opciones actuales.
            var currentSelection = SelectionValue.Split(',').ToList();

            //Guardamos el valor seleccionado para que se visualice en la lista.
            SetDisplayValue(currentSelection);

            //Buscamos en la colección de elementos seleccionables aquellos que coinciden con el valor actual seleccionado
            var selectedOptions = new List<ConfigurationFrequentMenusSelected>();
            foreach (var item in currentSelection)
            {
                // Items are trimmed before matching to remove the space after each comma. Keys
                // that are not among the options are skipped, so SelectedOptions can be shorter
                // than the stored list.
                var selectedOption = Options.FirstOrDefault(a => a.Key == item.Trim());
                if (selectedOption != null)
                    selectedOptions.Add(selectedOption);
            }

            //Los asignamos a la colección de seleccionables.
            SelectedOptions = new ObservableCollection<ConfigurationFrequentMenusSelected>(selectedOptions);
        }
        #endregion

        #region COMANDOS

        private async Task OnShowFrequentMenu()
        {
            await Mvx.IoCProvider.Resolve<INotificationService>().PublishAsync(new NotificationShowConfigurationFrequentMenusMessage(this));
        }

        #endregion

        #region ACCIONES

        private void OnOptionClick()
        {
            // This allows at most the maximum selections. For example, with a maximum of 4, the
            // fifth tap makes the count 5, and that last entry is removed again.
            if (SelectedOptions.SafeCount() > GeneralConfiguration.GetMaxNumberFrequentMenus())
            {
                //Quitamos el último valor que indicó el usuario
                SelectedOptions.SafeRemoveLast();

                //Informamos al usuario del máximo de opciones que puede seleccionar
                _parentViewModel.ShowSelectedFrequentMenusError();
            }
        }
        #endregion

        #region METODOS

        /// <summary>
        /// GUARDAR CAMBIOS
        /// </summary>
        public void SaveChanges()
        {
            //Creamos la nueva cadena CSV de opciones
            var selectionBuilder = new StringBuilder();
            // Keys are joined with ", ". For example, keys A, B and C give "A, B, C". No selection
            // gives an empty string.
            int count = 0;
            foreach (var selectedOption in SelectedOptions)
            {
                if (count != 0)
                    selectionBuilder.Append(", ");
                selectionBuilder.Append(selectedOption.Key);
                count++;
            }
            SelectionValue = selectionBuilder.ToString();

            //Guardamos el valor seleccionado para que se visualice en la lista.
            SetDisplayValue(SelectionValue.Split(',').ToList());
        }

        /// <summary>
        /// ESTABLECER EL VALOR DE VISUALIZACIÓN DE LAS SELECCIÓN ACTUAL EN PANTALLA
        /// </summary>
        private void SetDisplayValue(List<string> values)
        {
            var displayBuilder = new StringBuilder();
            int count = 0;
            foreach (var value in values)
            {
                if (count != 0)
                    displayBuilder.Append(", ");
                // Empty items add no description but still count for separators. A lone empty item
                // leaves the text empty, so the "empty" label is shown.
                if (!string.IsNullOrEmpty(value))
                    displayBuilder.Append(Mvx.IoCProvider.Resolve<IMenuOptionsProvider>().GetMenuOptionDescription(value.Parse2Enum<ProfileParameterEnum>()));
                count++;
            }
            DisplayValue = displayBuilder.ToString();
            if (string.IsNullOrEmpty(DisplayValue))
                DisplayValue = TextSource.GetText("Label_Item_ConfigurationOption_Empty");
        }

        /// <summary>
        /// DESHACER CAMBIOS
        /// </summary>
        public void UndoChanges()
        {
            // Undo reloads from the configuration as loaded. This discards unsaved picks and any
            // SelectionValue that SaveChanges has built.
            this.Initialize(_configurationBase);
        }
        #endregion
    }
}
