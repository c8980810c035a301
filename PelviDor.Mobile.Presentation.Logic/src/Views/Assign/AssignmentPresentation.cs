/*
 * Holds the display state of one service assignment in a list: service number, volume counts,
 * selection, completion and franchise fields. Setters that change a value raise property-change
 * notifications through the Model base. The two volume setters also announce the derived
 * VolumesInfo and VolumesState, so bound views refresh them. The assignment type is fixed at
 * construction and decides how VolumesState reads the counts.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using System;
using System.Linq.Expressions;
using System.Resources;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign
{
    public class AssignmentPresentation : Model, IAssignmentPresentation
    {
        /// <summary>
        /// Starts with zero counts, volume info shown and franchise hidden. CreationDate is
        /// captured once from the local clock and never changes afterwards.
        /// </summary>
        public AssignmentPresentation(ServiceAssignmentTypeEnum assignmentType)
        {
            IsComplete = false;
            ShowVolumeInfo = true;
            VolumesRead = 0;
            VolumesTotal = 0;
            Order = 0;
            ShowFranchise = false;            

            _assignmentType = assignmentType;
            CreationDate = DateTime.Now;
        }

        #region Properties

        private string _serviceNumber;
        public string ServiceNumber
        {
            get => _serviceNumber;
            set
            {
                if (_serviceNumber != value)
                {
                    _serviceNumber = value;
                    RaisePropertyChanged(() => ServiceNumber);
                }
            }
        }

        /// <summary>
        /// Computed on every read from the text source and the current counts, so it has no backing
        /// field. Its change is announced from the VolumesRead and VolumesTotal setters instead.
        /// </summary>
        public string VolumesInfo
        {
            get
            {
                var binder = TextSource as ITextLanguageBinder;
                return this.GetVolumesInfo(binder);
            }
        }

        private int _volumesRead;
        public int VolumesRead
        {
            get => _volumesRead;

            set
            {
                if (_volumesRead != value)
                {
                    _volumesRead = value;
                    RaisePropertyChanged(() => VolumesRead);
                    // VolumesInfo and VolumesState are derived from this count, so their
                    // notifications are raised here too; without them bound views would keep
                    // showing the old values.
                    RaisePropertyChanged(() => VolumesInfo);
                    RaisePropertyChanged(() => VolumesState);
                }

            }
        }

        private int _volumesTotal;
        public int VolumesTotal
        {
            get => _volumesTotal;

            set
            {
                if (_volumesTotal != value)
                {
                    _volumesTotal = value;
                    RaisePropertyChanged(() => VolumesTotal);
                    // Same reasoning as in VolumesRead: the total feeds both derived properties,
                    // so each change re-announces them.
                    RaisePropertyChanged(() => VolumesInfo);
                    RaisePropertyChanged(() => VolumesState);
                }
            }
        }

        /// <summary>
        /// For Loading and Unloading, equal counts give Complete, a negative total gives Valid
        /// whatever was read, and anything else is Invalid. For example, total 5 with 3 read is
        /// Invalid, and total -1 with 3 read is Valid. The pass-through processor below creates
        /// entries with total -1. Other types never report Complete: equal counts are Valid and
        /// unequal counts are Invalid.
        /// </summary>
        public VolumesStateEnum VolumesState
        {
            get
            {
                if ((AssignmentType == ServiceAssignmentTypeEnum.Loading) || (AssignmentType == ServiceAssignmentTypeEnum.Unloading))
                {
                    if (VolumesTotal == VolumesRead)
                        return VolumesStateEnum.Complete;
                    else
                    if (VolumesTotal < 0)
                        return VolumesStateEnum.Valid;
                    else
                        return VolumesStateEnum.Invalid;
                }
                else
                {
                    if (VolumesTotal == VolumesRead)
                        return VolumesStateEnum.Valid;
                    else
                        return VolumesStateEnum.Invalid;
                }
            }
        }

        /// <summary>
        /// This property and the three auto-properties below raise no change notification, so later
        /// changes are not pushed to bound views. The pass-through processor sets AddedService to
        /// true for entries it creates from a scan.
        /// </summary>
        public bool AddedService { get; set; }

        public int Order { get; set; }

        public string Barcode { get; set; }

        public bool ShowVolumeInfo { get; set; }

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
                }
            }
        }

        private bool _isComplete;
        public bool IsComplete
        {
            get => _isComplete;
            set
            {
                if (_isComplete != value)
                {
                    _isComplete = value;
                    RaisePropertyChanged(() => IsComplete);
                }
            }
        }

        private string _franchise;
        public string Franchise
        {
            get => _franchise;
            set
            {
                if (_franchise != value)
                {
                    _franchise = value;
                    RaisePropertyChanged(() => Franchise);
                }
            }
        }

        private string _franchiseFormatted;
        public string FranchiseFormatted
        {
            get => _franchiseFormatted;
            set
            {
                if (_franchiseFormatted != value)
                {
                    _franchiseFormatted = value;
                    RaisePropertyChanged(() => FranchiseFormatted);
                }
            }
        }

        private bool _showFranchise;
        public bool ShowFranchise
        {
            get => _showFranchise;
            set
            {
                if (_showFranchise != value)
                {
                    _showFranchise = value;
                    RaisePropertyChanged(() => ShowFranchise);
                }
            }
        }

        private string _imageId;
        public string ImageId
        {
            get => _imageId;
            set
            {
                if (_imageId != value)
                {
                    _imageId = value;
                    RaisePropertyChanged(() => ImageId);
                }
            }
        }

        /// <summary>
        /// Readonly and assigned only in the constructor, so the VolumesState rules chosen for an
        /// instance cannot change later.
        /// </summary>
        private readonly ServiceAssignmentTypeEnum _assignmentType;
        public ServiceAssignmentTypeEnum AssignmentType { get => _assignmentType; }

        public DateTime CreationDate
        {
            get;
        }

        private bool _loadedFromPreviousAssignment;
        /// <summary>
        /// Unlike most properties here, the setter stores the value without comparing it and
        /// without raising a change notification.
        /// </summary>
        public bool LoadedFromPreviousAssignment
        {
            get => _loadedFromPreviousAssignment;
            set => _loadedFromPreviousAssignment = value;

        }

        #endregion Properties
    }
}
