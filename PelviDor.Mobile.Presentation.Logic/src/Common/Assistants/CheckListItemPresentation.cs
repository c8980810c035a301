/*
 * Holds one check-list entry for binding to the UI. Each observable property keeps its value in a
 * backing field and raises a change notification only when the new value differs from the old one,
 * so assigning an equal value notifies nothing. AnomalyObservationsStateParameterId and
 * ParentInstruction are plain auto-properties and raise no notification. Instances are filled from
 * an instruction by GetCheckListItem, which also sets ParentInstruction.
 */
using System;
using JalvaNex.Libraries.Core.Models;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;

namespace PelviDor.Mobile.Presentation.Logic.Common.Assistants
{
    public class CheckListItemPresentation : Model, ICheckListItemPresentation
    {
        private int _id;
        public int Id
        {
            get => this._id;
            set
            {
                // The equality check skips the notification when the value is unchanged, so bound
                // views are not refreshed by assignments that change nothing.
                if (this._id != value)
                {
                    this._id = value;
                    this.RaisePropertyChanged(() => this.Id);
                }
            }
        }

        private int _order;
        public int Order
        {
            get => this._order;
            set
            {
                if (this._order != value)
                {
                    this._order = value;
                    this.RaisePropertyChanged(() => this.Order);
                }
            }
        }

        private string _description;
        public string Description
        {
            get => this._description;
            set
            {
                // String inequality compares text, not references, so a different string instance
                // with the same characters raises no notification.
                if (this._description != value)
                {
                    this._description = value;
                    this.RaisePropertyChanged(() => this.Description);
                }
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => this._isSelected;
            set
            {
                if (this._isSelected != value)
                {
                    this._isSelected = value;
                    this.RaisePropertyChanged(() => this.IsSelected);
                }
            }
        }

        private string g3Code;
        public string G3Code
        {
            get => this.g3Code;
            set
            {
                if (this.g3Code != value)
                {
                    this.g3Code = value;
                    this.RaisePropertyChanged(() => this.G3Code);
                }
            }
        }

        private string _anomalyObservations;
        public string AnomalyObservations
        {
            get => this._anomalyObservations;
            set
            {
                if (this._anomalyObservations != value)
                {
                    this._anomalyObservations = value;
                    this.RaisePropertyChanged(() => this.AnomalyObservations);
                }
            }
        }

        /// <summary>
        /// Bound views are not told when this value changes, because the setter raises no
        /// notification.
        /// </summary>
        public string AnomalyObservationsStateParameterId { get; set; }

        private CheckListItemTypeEnum _type;
        public CheckListItemTypeEnum Type
        {
            get => this._type;
            set
            {
                if (this._type != value)
                {
                    this._type = value;
                    this.RaisePropertyChanged(() => this.Type);
                }
            }
        }

        /// <summary>
        /// Points back to the instruction this item was built from, and replacing it raises no
        /// notification.
        /// </summary>
        public AssistantInstruction ParentInstruction { get; set; }
    }
}
