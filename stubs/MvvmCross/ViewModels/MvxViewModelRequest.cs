// Replacement for MvvmCross written for this project: the request handed to the presenter to
// show a view model, and the presentation hints.
using System;
using System.Collections.Generic;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// What the presenter needs to show a view model: its type, the navigation parameters and the
    /// presentation values (both string dictionaries, never null).
    /// </summary>
    public class MvxViewModelRequest
    {
        private IDictionary<string, string> _parameterValues = new Dictionary<string, string>();
        private IDictionary<string, string> _presentationValues = new Dictionary<string, string>();

        public MvxViewModelRequest()
        {
        }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle?.Data;
            PresentationValues = presentationBundle?.Data;
        }

        public Type ViewModelType { get; set; }

        public IDictionary<string, string> ParameterValues
        {
            get => _parameterValues;
            set => _parameterValues = value ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> PresentationValues
        {
            get => _presentationValues;
            set => _presentationValues = value ?? new Dictionary<string, string>();
        }

        public static MvxViewModelRequest GetDefaultRequest(Type viewModelType)
        {
            return new MvxViewModelRequest(viewModelType);
        }
    }

    public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest
        where TViewModel : IMvxViewModel
    {
        public MvxViewModelRequest(IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null)
            : base(typeof(TViewModel), parameterBundle, presentationBundle)
        {
        }
    }

    /// <summary>
    /// A request that carries the view model already built (and prepared) by the navigation
    /// service; the view takes this instance instead of building its own.
    /// </summary>
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(Type viewModelType)
            : base(viewModelType)
        {
        }

        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance)
            : base(viewModelInstance.GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public abstract class MvxPresentationHint
    {
        protected MvxPresentationHint()
            : this(new MvxBundle())
        {
        }

        protected MvxPresentationHint(MvxBundle body)
        {
            Body = body ?? new MvxBundle();
        }

        protected MvxPresentationHint(IDictionary<string, string> hints)
            : this(new MvxBundle(hints))
        {
        }

        public MvxBundle Body { get; private set; }
    }

    /// <summary>
    /// Asks the presenter to close the view of a view model.
    /// </summary>
    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; private set; }
    }

    public class MvxPopPresentationHint : MvxPresentationHint
    {
        public MvxPopPresentationHint(Type viewModelToPopTo)
        {
            ViewModelToPopTo = viewModelToPopTo;
        }

        public Type ViewModelToPopTo { get; private set; }
    }
}
