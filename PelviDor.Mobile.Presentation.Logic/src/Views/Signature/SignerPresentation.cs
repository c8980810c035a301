/*
 * Holds the editable signer data for a signature screen (name, signer type, identity document and
 * email) and reports each field's validity and error text for binding. The constructors fix the
 * rules once: the name regex, whether the name must be typed, whether it may be edited, and the
 * DNI id check. The setters raise notifications for both a value and its error message, so the
 * view refreshes them together. SetSignerTypes loads the signer type options later, and the name
 * suggestions then depend on the selected type's definition. SignerTypePresentation is the plain
 * id and description pair shown in the type list.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.ReceiverTypes;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.VatNrValidation;
using PelviDor.Mobile.Libraries.Interfaces;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Core.Models;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using PelviDor.Mobile.Presentation.Logic.Views.Signature.SignerIdTypes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature
{
    public class SignerPresentation : Model, ISignerPresentation
    {

        #region External
        /// <summary>
        /// Receiver type definitions kept from SetSignerTypes. This stays null until then, which
        /// disables the per-type suggestion rule.
        /// </summary>
        IEnumerable<ReceiverType> _signerTypesDefinitions;

        /// <summary>
        /// Reads the shared CurrentExecution.Instance on every access instead of holding a
        /// reference.
        /// </summary>
        protected CurrentExecution OngoingExecution { get { return CurrentExecution.Instance; } }
        #endregion

        #region Name

        public bool AllowNameEdit { get { return _allowNameEdit; } }
        public int MaxNameSize { get; set; }
        private readonly bool _allowNameEdit = true;
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                // Changes are ignored while ShowName is false, which is the default, so a view
                // cannot change the name until ShowName is turned on.
                if (ShowName && _name != value)
                {
                    _name = value;
                    RaisePropertyChanged(() => Name);
                    RaisePropertyChanged(() => NameErrorMessage);
                }
            }
        }
        public string DefaultName { get; set; }
        /// <summary>
        /// Matches the trimmed name, or an empty string for null, against NameRegex. When the name
        /// need not be set manually, a matching DefaultName also suffices. For example, with
        /// pattern ".+", an empty Name and a DefaultName of "Box 4" is valid, but not when
        /// MustSetSignerNameManually is true.
        /// </summary>
        public bool IsNameValid
        {
            get
            {
                bool name = NameRegex.IsMatch(Name?.Trim() ?? "");

                if (MustSetSignerNameManually)
                    return name;

                bool defaultName = NameRegex.IsMatch(DefaultName?.Trim() ?? "");

                return name || defaultName;
            }
        }
        public string NameErrorMessage
        {
            get
            {
                if (IsNameValid)
                    return null;

                return TextSource.GetText("Message_Error_Obligatory");
            }
        }
        /// <summary>
        /// Joins the type description and the name with a space, then trims, so with no selected
        /// type only the name remains. For example, description "Neighbour" and name "Doe" give
        /// "Neighbour Doe".
        /// </summary>
        public string FormattedName { get { return string.Format("{0} {1}", SelectedSignerType?.Description ?? "", Name).Trim(); } }
        /// <summary>
        /// When a type is selected and definitions are loaded, the definition with the same Id
        /// decides. If it disallows selection from the combo, an empty list replaces the
        /// suggestions given at construction.
        /// </summary>
        public List<string> NameSuggestions
        {
            get
            {
                if (SelectedSignerType != null && _signerTypesDefinitions != null)
                {
                    var signerType = _signerTypesDefinitions.FirstOrDefault(st => st.Id == SelectedSignerType.Id);
                    if (!signerType.AllowReceiverSelectionFromCombo)
                        return new List<string>();
                }

                return _nameSuggestions;
            }
        }
        readonly List<string> _nameSuggestions = new List<string>();
        protected bool MustSetSignerNameManually { get { return _mustSetSignerNameManually; } }
        readonly bool _mustSetSignerNameManually;
        protected Regex NameRegex { get { return _nameRegex; } }
        readonly Regex _nameRegex;
        #endregion

        #region SignerType
        bool _showName;
        public bool ShowName
        {
            get { return _showName; }
            set
            {
                if (_showName != value)
                {
                    _showName = value;
                    RaisePropertyChanged(() => ShowName);
                }
            }
        }
        bool _allowSignerTypeChange;
        public bool AllowSignerTypeChange
        {
            get { return _allowSignerTypeChange; }
            set
            {
                if (_allowSignerTypeChange != value)
                {
                    _allowSignerTypeChange = value;
                    RaisePropertyChanged(() => AllowSignerTypeChange);
                }
            }
        }
        internal bool MustSelectSignerType { get; set; }
        bool _showSignerType;
        public bool ShowSignerType
        {
            get { return _showSignerType; }
            set
            {
                if (_showSignerType != value)
                {
                    _showSignerType = value;
                    RaisePropertyChanged(() => ShowSignerType);
                }
            }
        }
        ObservableCollection<SignerTypePresentation> _signerTypes = new ObservableCollection<SignerTypePresentation>();
        public ObservableCollection<SignerTypePresentation> SignerTypes
        {
            get { return _signerTypes; }
        }
        SignerTypePresentation _selectedSignerType;
        public SignerTypePresentation SelectedSignerType
        {
            get { return _selectedSignerType; }
            set
            {
                if (_selectedSignerType != value)
                {
                    _selectedSignerType = value;
                    RaisePropertyChanged(() => SelectedSignerType);
                    RaisePropertyChanged(() => SignerTypeErrorMessage);
                    RaisePropertyChanged(() => NameSuggestions);
                }
            }
        }
        /// <summary>
        /// A null argument leaves everything unchanged. Otherwise the definitions and a new
        /// presentation list replace the old ones and the first entry is selected. The sequence
        /// must therefore not be empty, since First throws InvalidOperationException on an empty
        /// one. Selecting also raises NameSuggestions, whose result depends on the new definitions.
        /// </summary>
        internal void SetSignerTypes(IEnumerable<ReceiverType> signerTypes)
        {
            if (signerTypes == null)
            {
                return;
            }

            _signerTypesDefinitions = signerTypes;

            _signerTypes = new ObservableCollection<SignerTypePresentation>(signerTypes.Select(s => new SignerTypePresentation(s.Id, s.Description)));
            SelectedSignerType = SignerTypes.First();
        }

        /// <summary>
        /// Always passes when the type cannot be changed. Otherwise it fails only when a type is
        /// required and either none is selected or its Id is blank.
        /// </summary>
        public bool IsSignerTypeValid
        {
            get
            {
                if (!AllowSignerTypeChange)
                {
                    return true;
                }

                return !MustSelectSignerType || (SelectedSignerType != null && !string.IsNullOrWhiteSpace(SelectedSignerType.Id));
            }
        }
        public string SignerTypeErrorMessage
        {
            get
            {
                if (IsSignerTypeValid)
                    return null;

                return TextSource.GetText("Message_Error_Obligatory");
            }
        }
        #endregion

        #region SignerId
        public bool ShowIdEdit { get; set; }
        string _signerId = "";
        public string SignerId
        {
            get { return _signerId; }
            set
            {
                if (_signerId != value)
                {
                    _signerId = value;
                    RaisePropertyChanged(() => SignerId);
                    RaisePropertyChanged(() => SignerIdErrorMessage);
                }
            }
        }
        public bool AllowIdEdit { get; set; }
        /// <summary>
        /// Hidden id fields are always valid. A DNI type with the personal-id requirement needs an
        /// exact match with that id. In every other case a non-blank id is required only when
        /// MustSetSignerId is set, and format checks are left to SignerIdErrorMessage.
        /// </summary>
        public bool IsSignerIdValid
        {
            get
            {
                if (!ShowIdEdit)
                    return true;

                if (SelectedSignerIdType.IdType == DniTypeEnum.Dni)
                {
                    // Relies on every id type reporting Dni being a SignerIdTypeDni, as the one
                    // the constructor adds is; otherwise the cast throws.
                    var dniIdType = (SignerIdTypeDni)SelectedSignerIdType;
                    if (dniIdType.ValidateWiServicePersonalId)
                        return dniIdType.ValidateSignerId(_signerId);
                }

                if (MustSetSignerId && string.IsNullOrWhiteSpace(SignerId))
                    return false;

                return true;
            }
        }
        public string SignerIdErrorMessage
        {
            get
            {
                // Runs the selected type's own check: a DNI is format-checked or matched here, and
                // a passport always passes. No selected type means no error.
                if (SelectedSignerIdType != null && !SelectedSignerIdType.ValidateSignerId(SignerId))
                    return TextSource.GetText("Message_Error_Incorrect");

                return null;
            }
        }
        /// <summary>
        /// Concatenated without trimming, so with no selected type the result starts with a space.
        /// </summary>
        public string FormattedId { get { return SelectedSignerIdType?.Description + " " + SignerId; } }
        internal bool MustSetSignerId { get; set; }

        private readonly ObservableCollection<SignerIdTypeBaseClass> _signerIdTypes = new ObservableCollection<SignerIdTypeBaseClass>();

        /// <summary>
        /// Copies the given items into the existing collection instead of swapping it, so views
        /// bound to that instance see the change. ToList takes a snapshot first, so a query built
        /// over the current collection survives the Clear. SelectedSignerIdType is not reset.
        /// </summary>
        public ObservableCollection<SignerIdTypeBaseClass> SignerIdTypes
        {
            get { return _signerIdTypes; }
            set
            {
                if (value != _signerIdTypes)
                {
                    var items = value.ToList();
                    _signerIdTypes.Clear();
                    foreach (var item in items)
                        _signerIdTypes.Add(item);
                }
            }
        }
        SignerIdTypeBaseClass _selectedSignerIdType;
        public SignerIdTypeBaseClass SelectedSignerIdType
        {
            get { return _selectedSignerIdType; }
            set
            {
                if (_selectedSignerIdType != value)
                {
                    _selectedSignerIdType = value;
                    RaisePropertyChanged(() => SelectedSignerIdType);
                    RaisePropertyChanged(() => SignerIdErrorMessage);
                }
            }
        }
        #endregion

        #region Email
        public string HintEmail { get { return TextSource.GetText("Label_Item_EmailProof"); } }
        private readonly bool _allowEmail = true;
        public bool AllowEmail { get { return _allowEmail; } }
        string _email = "";
        public string Email
        {
            get { return _email; }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    RaisePropertyChanged(() => Email);
                    RaisePropertyChanged(() => EmailErrorMessage);
                }
            }
        }
        private readonly List<string> _emailSuggestions = new List<string>();
        /// <summary>
        /// Returns the list given at construction, or an empty one; the selected signer type does
        /// not change the result.
        /// </summary>
        public List<string> EmailSuggestions
        {
            get
            {
                var signerType = _signerTypesDefinitions?.FirstOrDefault(st => st.Id == SelectedSignerType?.Id);

                return _emailSuggestions;
            }
        }
        protected Regex EmailRegex { get { return _emailRegex; } }
        readonly Regex _emailRegex;
        public bool IsEmailValid
        {
            get
            {
                if (string.IsNullOrEmpty(Email))
                    return true;

                return EmailRegex.IsMatch(Email?.Trim() ?? "");
            }
        }
        public string EmailErrorMessage
        {
            get
            {
                if (IsEmailValid)
                    return null;

                return TextSource.GetText("Message_Error_Incorrect");
            }
        }
        #endregion

        /// <summary>
        /// The form the signature types build the signer with: the customer's current name is
        /// either the signer's name or, when it must only be suggested, the default name offered
        /// while the signer's name starts empty.
        /// </summary>
        public SignerPresentation(string currentName, string regexToValidateName, bool nameNotEditable, bool mustSetSignerManually, bool mustSetDefaultNameAsSuggestion, bool showEmail, List<string> nameSuggestions = null, List<string> emailSuggestions = null, bool mustValidateFiscalId = false, string personalIdForValidation = "")
            : this(mustSetDefaultNameAsSuggestion ? string.Empty : currentName, mustSetSignerManually, !nameNotEditable, regexToValidateName, false, showEmail, nameSuggestions, emailSuggestions, mustValidateFiscalId, personalIdForValidation)
        {
            // DefaultName is set after the chained constructor runs; it is the fallback
            // IsNameValid accepts when the name need not be typed. The chained call reorders the
            // arguments, inverts nameNotEditable and always disables signer type change.
            if (mustSetDefaultNameAsSuggestion)
            {
                DefaultName = currentName;
            }
        }

        public SignerPresentation(string signerName, bool mustSetSignerNameManually, bool allowNameEdit, string nameRegexPattern, bool allowSignerTypeChange, bool allowEmail, List<string> nameSuggestions = null, List<string> emailSuggestions = null, bool validateWiServicePersonalId = false, string servicePersonalId = "")
        {
            // Written to the field because the Name setter would ignore it while ShowName is
            // false.
            _name = signerName;
            _allowNameEdit = allowNameEdit;
            // A null pattern makes the Regex constructor throw ArgumentNullException, so callers
            // must supply one.
            _nameRegex = new Regex(nameRegexPattern);
            _mustSetSignerNameManually = mustSetSignerNameManually;
            AllowSignerTypeChange = allowSignerTypeChange;

            // DNI is added first and so becomes the default selected id type. Its exact-match mode
            // comes from the personal-id arguments.
            _signerIdTypes.Add(new SignerIdTypeDni(validateWiServicePersonalId, servicePersonalId));
            _signerIdTypes.Add(new SignerIdTypePassport());

            SelectedSignerIdType = _signerIdTypes.First();

            _nameSuggestions = nameSuggestions ?? new List<string>();
            _emailSuggestions = emailSuggestions ?? new List<string>();
            // The email pattern is fixed here and does not depend on the arguments.
            _emailRegex = new Regex("^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,3})+)$");
            _allowEmail = allowEmail;
        }
    }
    #region SignerType
    /// <summary>
    /// Plain id and description pair for the signer type list; OngoingExecution just returns the
    /// shared current execution.
    /// </summary>
    public class SignerTypePresentation
    {
        public string Id { get; private set; }
        public string Description { get; private set; }
        public CurrentExecution OngoingExecution { get { return CurrentExecution.Instance; } }

        public SignerTypePresentation(string id, string description)
        {
            Id = id;
            Description = description;
        }
    }
    #endregion
}
