/*
 * Holds an InitializeModeEnum mode, an issue id and notes, and the ClearSelectedIssue flag, with
 * no checks on any value.
 */
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class AssignIncidentParameters
    {
        #region Properties

        public InitializeModeEnum Mode { get; set; }

        public string IssueId { get; set; }

        public string IssueNotes { get; set; }

        public bool ClearSelectedIssue { get; set; }

        #endregion
    }
}
