namespace PelviDor.Mobile.Application.ViewModels.Base
{
    /// <summary>
    /// Marks the view models of a screen that works an execution (a service being delivered,
    /// picked, assigned...): leaving them needs the execution to be confirmed or cancelled, and a
    /// change of the execution made elsewhere is announced to the driver while they are shown.
    /// </summary>
    public interface IExecutionViewModel
    {
    }
}
