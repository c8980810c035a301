using System.ComponentModel;
using MvvmCross.Commands;
using MvvmCross.WeakSubscription;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Assign;

namespace PelviDor.Mobile.Application.ViewModels.SelfAssign
{
    /// <summary>
    /// Building a page of the self-assignment screen: the assignment type it shows, its barcode
    /// commands, and the messages it follows (barcode processed, default franchise changed, and
    /// the changes of the type's manager that decide whether it can be submitted).
    /// </summary>
    public partial class SelfAssignTypeViewModel
    {
        private SelfAssignTypeViewModel(SelfAssignViewModel parent, IAssignmentTypePresentation assignmentType) : base(parent)
        {
            _assignmentType = assignmentType;
            _acceptBarcodeCommand = new MvxCommand(OnAcceptBarcode);
            _cancelBarcodeCommand = new MvxCommand(OnCancelBarcode);

            if (assignmentType?.AssignmentTypeManager is INotifyPropertyChanged manager)
            {
                _propertyChangedSubscription = manager.WeakSubscribe(OnPropertyChanged);
            }

            _processBarcodeCompleteToken = NotificationManager.Subscribe<NotificationProcessBarcodeCompleteMessage>(OnProcessBarcodeCompleteAsync, PresentationContainer.Assignment.Context);
            _defaultFranchiseChangedToken = NotificationManager.Subscribe<NotificationDefaultFranchiseChangedMessage>(OnDefaultFranchiseChangedAsync);
        }
    }
}
