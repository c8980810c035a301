/*
 * Gives a SpinnerDefaultEmpty its items with a placeholder first. Each incoming collection is
 * copied into a new list whose element 0 is an item carrying the spinner's HintValue, followed by
 * the source items in their original order. SetValueImpl checks the runtime collection type
 * against a fixed sequence of element types. For the matching type it builds the placeholder with
 * the hint in the member that type uses (Description, Name, Key or RouteCode), assigns the list to
 * ItemsSource and returns. Because the spinner gets a copy, items added to or removed from the
 * source collection are not seen until a new value is pushed through this binding.
 */
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.Target;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PelviDor.Mobile.Business.Logic.Assignment;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class SpinnerDefaultEmptyDatasourceBinding : MvxAndroidTargetBinding
    {
        public ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        public SpinnerDefaultEmptyDatasourceBinding(SpinnerDefaultEmpty spinnerDefaultEmpty) : base(spinnerDefaultEmpty) { }

        /// <summary>
        /// The declared element type is object, but the checks below match the exact
        /// ObservableCollection&lt;T&gt; of each supported type. ObservableCollection is invariant,
        /// so, for example, an ObservableCollection&lt;string&gt; is not an
        /// ObservableCollection&lt;object&gt;, and every element type needs its own branch.
        /// </summary>
        public override Type TargetType => typeof(ObservableCollection<object>);

        protected override void SetValueImpl(object target, object value)
        {
            // A null source leaves the spinner's current items in place.
            if (value == null) return;

            var spinnerDefaultEmpty = target as SpinnerDefaultEmpty;
            string hitValue;

            // For example, a source of ["A", "B"] with HintValue "Select" produces ["Select", "A",
            // "B"]. The hint takes position 0 and the real items move to positions 1 and 2, so a
            // selected position on the spinner is one higher than the item's index in the source
            // collection.
            if (value is ObservableCollection<string>)
            {
                hitValue = spinnerDefaultEmpty.HintValue;
                var listWithHintValue = new List<string> { hitValue };

                listWithHintValue.AddRange((ObservableCollection<string>)value);

                spinnerDefaultEmpty.ItemsSource = listWithHintValue;
                return;
            }

            if (value is ObservableCollection<AssignmentOperation>)
            {
                // Unlike the other branches, this placeholder is built through the constructor:
                // the literal "hitValue", then the hint text, then 0.
                var assignmentOperationWithHintValue = new AssignmentOperation("hitValue", spinnerDefaultEmpty.HintValue, 0);

                var listWithHintValue = new List<AssignmentOperation> { assignmentOperationWithHintValue };
                listWithHintValue.AddRange((ObservableCollection<AssignmentOperation>)value);

                spinnerDefaultEmpty.ItemsSource = listWithHintValue;
                return;
            }

            // Route platforms, and the vehicle and service types in the next two branches, put the
            // hint into Description. The rest of the new object's members keep the values its
            // constructor gives them.
            if (value is ObservableCollection<Business.Entities.Operation.Routes.Platform>)
            {
                var platformWithHintValue = new Business.Entities.Operation.Routes.Platform
                {
                    Description = spinnerDefaultEmpty.HintValue
                };

                // The placeholder is inserted first and the source items are appended with
                // AddRange, which keeps their order and leaves the source collection itself
                // unchanged.
                var listWithHintValue = new List<Business.Entities.Operation.Routes.Platform> { platformWithHintValue };
                listWithHintValue.AddRange((ObservableCollection<Business.Entities.Operation.Routes.Platform>)value);

                spinnerDefaultEmpty.ItemsSource = listWithHintValue;
                return;
            }

            if (value is ObservableCollection<Business.Entities.Operation.Routes.VehicleType>)
            {
                var vehicleTypeWithHintValue = new Business.Entities.Operation.Routes.VehicleType
                {
                    Description = spinnerDefaultEmpty.HintValue
                };

                var listWithHintValue = new List<Business.Entities.Operation.Routes.VehicleType> { vehicleTypeWithHintValue };
                listWithHintValue.AddRange((ObservableCollection<Business.Entities.Operation.Routes.VehicleType>)value);

                spinnerDefaultEmpty.ItemsSource = listWithHintValue;
                return;
            }

            if (value is ObservableCollection<Business.Entities.Operation.Routes.ServiceType>)
            {
                var serviceTypeWithHintValue = new Business.Entities.Operation.Routes.ServiceType
                {
                    Description = spinnerDefaultEmpty.HintValue
                };

                var listWithHintValue = new List<Business.Entities.Operation.Routes.ServiceType> { serviceTypeWithHintValue };
                listWithHintValue.AddRange((ObservableCollection<Business.Entities.Operation.Routes.ServiceType>)value);

                spinnerDefaultEmpty.ItemsSource = listWithHintValue;
                return;
            }

            // Detail item list options carry the hint in Key rather than in a description member.
            if (value is ObservableCollection<PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems.ALVIVODetailItemListOption>)
            {
                var listOptionWithHintValue = new Application.Core.Services.ALVIVODetailItems.ALVIVODetailItemListOption
                {
                    Key = spinnerDefaultEmpty.HintValue
                };

                var listWithHintValue = new List<Application.Core.Services.ALVIVODetailItems.ALVIVODetailItemListOption> { listOptionWithHintValue };
                listWithHintValue.AddRange((ObservableCollection<Core.Services.ALVIVODetailItems.ALVIVODetailItemListOption>)value);

                spinnerDefaultEmpty.ItemsSource = listWithHintValue;
                return;
            }

            // Execution point corners, and plain point corners in the next branch, carry the hint
            // in Name.
            if (value is ObservableCollection<Business.Entities.Operation.PointCorners.ExecutionPointCorner>)
            {
                var pointCornerWithHintValue = new Business.Entities.Operation.PointCorners.ExecutionPointCorner
                {
                    Name = spinnerDefaultEmpty.HintValue
                };

                var listWithHintValue = new List<Business.Entities.Operation.PointCorners.ExecutionPointCorner> { pointCornerWithHintValue };
                listWithHintValue.AddRange((ObservableCollection<Business.Entities.Operation.PointCorners.ExecutionPointCorner>)value);

                spinnerDefaultEmpty.ItemsSource = listWithHintValue;
                return;
            }

            if (value is ObservableCollection<Business.Entities.Operation.PointCorners.PointCorner>)
            {
                var pointCornerWithHintValue = new Business.Entities.Operation.PointCorners.PointCorner
                {
                    Name = spinnerDefaultEmpty.HintValue
                };

                var listWithHintValue = new List<Business.Entities.Operation.PointCorners.PointCorner> { pointCornerWithHintValue };
                listWithHintValue.AddRange((ObservableCollection<Business.Entities.Operation.PointCorners.PointCorner>)value);

                spinnerDefaultEmpty.ItemsSource = listWithHintValue;
                return;
            }

            // Manifest users, and the plan route provider and merchandise types that follow, use
            // Description again.
            if (value is ObservableCollection<Application.ViewModels.ManifestUser>)
            {
                var manifestUserWithHintValue = new Application.ViewModels.ManifestUser
                {
                    Description = spinnerDefaultEmpty.HintValue
                };

                var listWithHintValue = new List<Application.ViewModels.ManifestUser> { manifestUserWithHintValue };
                listWithHintValue.AddRange((ObservableCollection<Application.ViewModels.ManifestUser>)value);

                spinnerDefaultEmpty.ItemsSource = listWithHintValue;
                return;
            }

            if (value is ObservableCollection<PelviDor.Mobile.Application.Core.Models.PlanRoute.ProviderType>)
            {
                var providerTypeWithHintValue = new Core.Models.PlanRoute.ProviderType
                {
                    Description = spinnerDefaultEmpty.HintValue
                };

                var listWithHintValue = new List<Application.Core.Models.PlanRoute.ProviderType> { providerTypeWithHintValue };
                listWithHintValue.AddRange((ObservableCollection<Core.Models.PlanRoute.ProviderType>)value);

                spinnerDefaultEmpty.ItemsSource = listWithHintValue;
                return;
            }

            if (value is ObservableCollection<PelviDor.Mobile.Application.Core.Models.PlanRoute.MerchandiseType>)
            {
                var merchandiseTypeWithHintValue = new Core.Models.PlanRoute.MerchandiseType
                {
                    Description = spinnerDefaultEmpty.HintValue
                };

                var listWithHintValue = new List<Application.Core.Models.PlanRoute.MerchandiseType> { merchandiseTypeWithHintValue };
                listWithHintValue.AddRange((ObservableCollection<Core.Models.PlanRoute.MerchandiseType>)value);

                spinnerDefaultEmpty.ItemsSource = listWithHintValue;
                return;
            }

            // Schedules carry the hint in RouteCode.
            if (value is ObservableCollection<Business.Entities.Operation.Routes.Schedule>)
            {
                var scheduleWithHintValue = new Business.Entities.Operation.Routes.Schedule()
                {
                    RouteCode = spinnerDefaultEmpty.HintValue
                };

                var listWithHintValue = new List<Business.Entities.Operation.Routes.Schedule> { scheduleWithHintValue };
                listWithHintValue.AddRange((ObservableCollection<Business.Entities.Operation.Routes.Schedule>)value);

                spinnerDefaultEmpty.ItemsSource = listWithHintValue;
                return;
            }

            // Any non-null value not matched by the branches above ends up here. It is handled as
            // an ObservableCollection of AssistantCaptureType, with the hint in Description.
            var assistantCaptureWithHintValue = new Business.Entities.Operation.Assistants.AssistantCaptureType
            {
                Description = spinnerDefaultEmpty.HintValue
            };

            // The same layout as every other branch: the hint item at position 0, followed by the
            // source items.
            var assistantCaptureListWithHintValue = new List<Business.Entities.Operation.Assistants.AssistantCaptureType> { assistantCaptureWithHintValue };
            assistantCaptureListWithHintValue.AddRange((ObservableCollection<Business.Entities.Operation.Assistants.AssistantCaptureType>)value);

            spinnerDefaultEmpty.ItemsSource = assistantCaptureListWithHintValue;
        }
    }
}
