// Replacement for MvvmCross written for this project: building view models and running their
// lifecycle up to Initialize.
using System;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.Navigation.EventArguments;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModelLocator
    {
        IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);

        IMvxViewModel<TParameter> Load<TParameter>(Type viewModelType, TParameter param, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);

        IMvxViewModel Reload(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);

        IMvxViewModel<TParameter> Reload<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);
    }

    /// <summary>
    /// Builds the view model through the IoC (constructor injection), then runs Init(bundle),
    /// ReloadState(saved state), Start, Prepare, Prepare(parameter) and starts Initialize; a
    /// cancelled navigation stops the sequence.
    /// </summary>
    public class MvxDefaultViewModelLocator : IMvxViewModelLocator
    {
        public virtual IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            var viewModel = Construct(viewModelType);
            RunViewModelLifecycle(viewModel, parameterValues, savedState, navigationArgs);
            return viewModel;
        }

        public virtual IMvxViewModel<TParameter> Load<TParameter>(Type viewModelType, TParameter param, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            var constructed = Construct(viewModelType);
            if (!(constructed is IMvxViewModel<TParameter> viewModel))
            {
                throw new MvxException("{0} does not take a parameter of type {1}", viewModelType.FullName, typeof(TParameter).Name);
            }

            RunViewModelLifecycle(viewModel, param, parameterValues, savedState, navigationArgs);
            return viewModel;
        }

        public virtual IMvxViewModel Reload(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            RunViewModelLifecycle(viewModel, parameterValues, savedState, navigationArgs);
            return viewModel;
        }

        public virtual IMvxViewModel<TParameter> Reload<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            RunViewModelLifecycle(viewModel, param, parameterValues, savedState, navigationArgs);
            return viewModel;
        }

        protected virtual IMvxViewModel Construct(Type viewModelType)
        {
            try
            {
                return (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);
            }
            catch (MvxIoCResolveException exception)
            {
                throw new MvxException(exception, "Problem creating viewModel of type {0}", viewModelType.Name);
            }
        }

        /// <summary>
        /// An exception thrown by Init, ReloadState, Start, Prepare or Prepare(parameter) reaches
        /// the caller as it was thrown; MvvmCross wraps it in an MvxException that names the view
        /// model type.
        /// </summary>
        protected virtual void RunViewModelLifecycle(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs)
        {
            if (!RunFirstSteps(viewModel, parameterValues, savedState, navigationArgs))
            {
                return;
            }

            viewModel.InitializeTask = MvxNotifyTask.Create(() => viewModel.Initialize());
        }

        protected virtual void RunViewModelLifecycle<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs)
        {
            if (!RunFirstSteps(viewModel, parameterValues, savedState, navigationArgs))
            {
                return;
            }

            viewModel.Prepare(param);
            if (navigationArgs?.Cancel == true)
            {
                return;
            }

            viewModel.InitializeTask = MvxNotifyTask.Create(() => viewModel.Initialize());
        }

        /// <summary>
        /// Init, ReloadState, Start and Prepare; false when the navigation was cancelled on the way.
        /// </summary>
        private static bool RunFirstSteps(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs)
        {
            // This calls only the Init(IMvxBundle) of IMvxViewModel, and ReloadState below
            // likewise calls only ReloadState(IMvxBundle); MvvmCross also finds the view model's
            // public Init and ReloadState methods by reflection and calls them with the bundle or
            // with arguments read from its data, which this stub never does.
            viewModel.Init(parameterValues ?? new MvxBundle());
            if (navigationArgs?.Cancel == true)
            {
                return false;
            }

            if (savedState != null)
            {
                viewModel.ReloadState(savedState);
                if (navigationArgs?.Cancel == true)
                {
                    return false;
                }
            }

            viewModel.Start();
            if (navigationArgs?.Cancel == true)
            {
                return false;
            }

            viewModel.Prepare();
            return navigationArgs?.Cancel != true;
        }
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);

        IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);

        IMvxViewModel ReloadViewModel(IMvxViewModel viewModel, MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);

        IMvxViewModel ReloadViewModel<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);
    }

    /// <summary>
    /// Finds the app's view model locator for a request and has it build the view model.
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public MvxViewModelLoader(IMvxViewModelLocatorCollection locatorCollection)
        {
            LocatorCollection = locatorCollection;
        }

        protected IMvxViewModelLocatorCollection LocatorCollection { get; private set; }

        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            if (request.ViewModelType == typeof(MvxNullViewModel))
            {
                return new MvxNullViewModel();
            }

            var locator = FindViewModelLocator(request);
            return locator.Load(request.ViewModelType, new MvxBundle(request.ParameterValues), savedState, navigationArgs);
        }

        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            if (request.ViewModelType == typeof(MvxNullViewModel))
            {
                return new MvxNullViewModel();
            }

            var locator = FindViewModelLocator(request);
            return locator.Load(request.ViewModelType, param, new MvxBundle(request.ParameterValues), savedState, navigationArgs);
        }

        public IMvxViewModel ReloadViewModel(IMvxViewModel viewModel, MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            var locator = FindViewModelLocator(request);
            return locator.Reload(viewModel, new MvxBundle(request.ParameterValues), savedState, navigationArgs);
        }

        public IMvxViewModel ReloadViewModel<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            var locator = FindViewModelLocator(request);
            return locator.Reload(viewModel, param, new MvxBundle(request.ParameterValues), savedState, navigationArgs);
        }

        private IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request)
        {
            var locator = (LocatorCollection ?? Mvx.IoCProvider.Resolve<IMvxViewModelLocatorCollection>()).FindViewModelLocator(request);
            if (locator == null)
            {
                throw new MvxException("Sorry - somehow there's no viewmodel locator registered for {0}", request.ViewModelType);
            }

            return locator;
        }
    }
}
