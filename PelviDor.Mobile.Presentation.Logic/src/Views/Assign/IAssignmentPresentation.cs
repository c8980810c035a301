/*
 * One service row in an assignment list: its barcode, order, service number, volumes read against
 * the total, completion state and assignment type. The file also holds an enum of volume states.
 */
using System;
using PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign {
    public interface IAssignmentPresentation {
        bool AddedService { get; set; }
        bool LoadedFromPreviousAssignment { get; set; }
        string Barcode { get; set; }
        int Order { get; set; }
        string ServiceNumber { get; set; }
        bool ShowVolumeInfo { get; set; }
        string VolumesInfo { get; }
        int VolumesRead { get; set; }
        int VolumesTotal { get; set; }
        VolumesStateEnum VolumesState { get;}
        bool IsComplete { get; set; }
        bool ShowFranchise { get; set; }
        ServiceAssignmentTypeEnum AssignmentType { get; }
        DateTime CreationDate { get; }
    }


    /// <summary>
    /// Valid is 0, Invalid is 1, Complete is 2 and UNKNOWKN is 3. ERROR and VALID are aliases of
    /// Invalid and Valid, so a default value reads as Valid.
    /// </summary>
    public enum VolumesStateEnum {
        Valid,
        Invalid,
        Complete,
        UNKNOWKN,
        ERROR = Invalid,
        VALID = Valid
    }
}
