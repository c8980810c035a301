/*
 * Wraps one checklist instruction for binding, copied either from another item presentation or
 * from an AssistantInstruction, with change notification on its fields. Each item keeps a
 * reference to the owning assistants view model. Setting IsSelected to a new value reports the
 * change to that view model, and the item's own AddIncidentCommand hands the item to the view
 * model's AddIncidentCommand. HasIncident is derived from G3Code and decides whether an incident
 * can be added.
 */
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using MvvmCross.Commands;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.ViewModels.Assistants
{
    public class CheckListItemModel : Model , ICheckListItemPresentation
    {
        private readonly IAssistantsViewModel _viewModel;

        private int _id;
        public int Id
        {
            get => _id;
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged(() => Id);
                }
            }
        }

        private int _order;
        public int Order
        {
            get => _order;
            set
            {
                if (_order != value)
                {
                    _order = value;
                    RaisePropertyChanged(() => Order);
                }
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(() => Description);
                }
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                    // The guard above means only a real change reaches the view model, so
                    // assigning the same value twice saves the selection once.
                    PropagateIsSelectedChanged();
                }
            }
        }

        private string _g3Code;
        public string G3Code
        {
            get => _g3Code;
            set
            {
                if (_g3Code != value)
                {
                    _g3Code = value;
                    RaisePropertyChanged(() => G3Code);
                }
            }
        }

        private string _anomalyObservations;
        public string AnomalyObservations
        {
            get => _anomalyObservations;
            set
            {
                if (_anomalyObservations != value)
                {
                    _anomalyObservations = value;
                    RaisePropertyChanged(() => AnomalyObservations);
                }
            }
        }

        /// <summary>
        /// Unlike the other copied fields, this raises no notification. It is passed to the anomaly
        /// screen together with AnomalyObservations.
        /// </summary>
        public string AnomalyObservationsStateParameterId { get; set; }

        private CheckListItemTypeEnum _type;
        public CheckListItemTypeEnum Type
        {
            get => _type;
            set
            {
                if (_type != value)
                {
                    _type = value;
                    RaisePropertyChanged(() => Type);
                }
            }
        }

        public AssistantInstruction ParentInstruction { get; set; }

        /// <summary>
        /// False for a null or empty code, in which case the view model shows an error instead of
        /// navigating.
        /// </summary>
        public bool HasIncident => !G3Code.IsNullOrEmpty();

        public ICommand AddIncidentCommand { get; }

        public CheckListItemModel(ICheckListItemPresentation item, IAssistantsViewModel viewModel)
        {
            // _viewModel is assigned first, so when the copied IsSelected is true, setting it
            // below already reports the change to the view model.
            _viewModel = viewModel;

            Id = item.Id;
            Order = item.Order;
            Description = item.Description;
            IsSelected = item.IsSelected;
            G3Code = item.G3Code;
            AnomalyObservations = item.AnomalyObservations;
            AnomalyObservationsStateParameterId = item.AnomalyObservationsStateParameterId;
            Type = item.Type;
            ParentInstruction = item.ParentInstruction;
            // The command captures this item, so the view model's handler receives it without any
            // command parameter.
            AddIncidentCommand = new MvxCommand(() => 
            {
                _viewModel.AddIncidentCommand.Execute(this); 
            });
        }

        public CheckListItemModel(AssistantInstruction instruction, IAssistantsViewModel viewModel)
        {
            _viewModel = viewModel;

            Id = instruction.Id;
            Order = instruction.Order;
            Description = instruction.Description;
            IsSelected = instruction.IsSelected;
            G3Code = instruction.G3Code;
            AnomalyObservations = instruction.AnomalyObservations;
            AnomalyObservationsStateParameterId = instruction.AnomalyObservationsStateParameterId;
            // Unlike the other constructor, the type is derived from the instruction's Step rather
            // than copied.
            Type = instruction.Step.GetCheckListItemType();
            ParentInstruction = instruction;
            AddIncidentCommand = new MvxCommand(() =>
            {
                _viewModel.AddIncidentCommand.Execute(this);
            });
        }

        private void PropagateIsSelectedChanged()
        {
            // The returned task is not awaited, so the setter returns before the selection is
            // saved. With no view model the call is skipped.
            _viewModel?.IsSelectedChangedAsync(Id, IsSelected);
        }
    }
}
