/*
 * Drives a grouped, expandable list of configuration settings with MvvmCross bindings.
 * GetItemViewType turns each ConfigurationModel's kind into a view-type code. OnCreateViewHolder
 * routes code 0 to a parent holder for a group header and every positive code to a child holder.
 * Child codes of 2 and above pick a dedicated card layout in InflateViewForHolder, while codes 0
 * and 1 fall back to the base adapter's item template. At bind time each holder receives its item
 * as DataContext, and parent headers are also collapsed to zero height when their group title is
 * hidden, or restored to wrap-content height when it is shown.
 */
using Android.Support.V7.Widget;
using Android.Views;
using PelviDor.Mobile.Application.Core.Models.Configuration;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Droid.Support.V7.Components.Adapters.ExpandableRecyclerView;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.SelectableRecyclerViewComponents;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters
{
    /// <summary>
    /// Parent rows use ConfigurationParentViewHolder and child rows use SelectableViewHolder, as
    /// fixed by the generic arguments of the base adapter.
    /// </summary>
    public class ConfigurationsExpandableRecyclerViewAdapter : 
        BaseExpandableRecyclerViewAdapter<ConfigurationParentViewHolder, SelectableViewHolder>
    {
        #region Constructor

        /// <summary>
        /// Takes the MvvmCross binding context that is current at construction time.
        /// </summary>
        public ConfigurationsExpandableRecyclerViewAdapter() : this(MvxAndroidBindingContextHelpers.Current())
        {

        }

        public ConfigurationsExpandableRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
            // Selection is switched off once, at construction, before any row is bound.
            SelectionEnabled = false;
        }

        #endregion

        #region Constants

        /// <summary>
        /// View-type codes shared by GetItemViewType and InflateViewForHolder. None of them uses 0
        /// or 1, because OnCreateViewHolder reads 0 as a parent row and InflateViewForHolder sends
        /// 0 and 1 to the base template. A new code must therefore be 2 or above and needs a branch
        /// in both methods.
        /// </summary>
        const int ConfigurationTypeNumeric = 0x9;

        const int ConfigurationTypeAlphaNumeric = 0xA;

        const int ConfigurationTypeDateTime = 0x02;

        const int ConfigurationTypeBoolean = 0x03;

        const int ConfigurationTypeList = 0x04;

        const int ConfigurationTypeNumericBarcodeDelay = 0x05;

        const int ConfigurationTypeListFrequentMenus = 0x06;

        const int ConfigurationTypeDisabeld = 0x7;

        const int ConfigurationTypeBluetoothDevices = 0x8;

        const int ConfigurationTypeNumericDuoNotification = 0xB;
        const int ConfigurationTypeBarcodeTimeout = 0xC;
        const int ConfigurationVehiclesStopTime = 0xD;
        const int ConfigurationVehiclesTimeBetweenStops = 0xE;
        const int ConfigurationNumericPlannedRouteTimeByParcel = 0xF;
        const int ConfigurationNumericPlannedRouteTimeByRouteStop = 0x10;
        const int ConfigurationNumericPlannedRouteStartTime = 0x11;
        const int ConfigurationNumericRoutePlanningSpeedFactorSmallTruck = 0x12;
        const int ConfigurationNumericRoutePlanningSpeedFactorCar = 0x13;
        const int ConfigurationNumericRoutePlanningSpeedFactorFoot = 0x14;
        const int ConfigurationNumericRoutePlanningSpeedFactorScooter = 0x15;
        const int ConfigurationNumericRoutePlanningSpeedFactorBike = 0x16;


        #endregion


        #region Protected methods

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            // Stays 0 if the code has no branch below, for example 0x17, and that 0 is then passed
            // to BindingInflate.
            int templateId = 0;

            // Together the two tests admit every code of 2 or more, since 0xB is itself above 2;
            // only 0 and 1 reach the else branch.
            if (viewType >= ConfigurationTypeNumericDuoNotification || viewType >= ConfigurationTypeDateTime)
            { 
                if (viewType == ConfigurationTypeDateTime)
                {
                    templateId = Resource.Layout.card_configuration_value_datetime;
                }
                else if (viewType == ConfigurationTypeBoolean)
                {
                    templateId = Resource.Layout.card_configuration_value_boolean;
                }
                else if (viewType == ConfigurationTypeList)
                {
                    templateId = Resource.Layout.card_configuration_value_list;
                }
                else if (viewType == ConfigurationTypeNumericBarcodeDelay)
                {
                    // Barcode delay items land here, and so do duo notification items, because
                    // GetItemViewType also gives them 0x05; both get the numeric card.
                    templateId = Resource.Layout.card_configuration_value_numeric;
                }
                else if (viewType == ConfigurationTypeListFrequentMenus)
                {
                    templateId = Resource.Layout.card_configuration_value_frequentmenyus;
                }
                else if (viewType == ConfigurationTypeDisabeld)
                {
                    templateId = Resource.Layout.card_configuration_disabled;
                }
                else if (viewType == ConfigurationTypeBluetoothDevices)
                {
                    templateId = Resource.Layout.card_configuration_bluetooth_devices;
                }
                else if (viewType == ConfigurationTypeNumeric)
                {
                    templateId = Resource.Layout.card_configuration_value_text_numeric;
                }
                else if (viewType == ConfigurationTypeAlphaNumeric)
                {
                    templateId = Resource.Layout.card_configuration_value_text_alphanumeric;
                }
                else if (viewType == ConfigurationTypeNumericDuoNotification)
                {
                    templateId = Resource.Layout.card_configuration_value_numeric;
                }
                else if (viewType == ConfigurationTypeBarcodeTimeout)
                {
                    templateId = Resource.Layout.card_configuration_value_barcode_timeout;
                }
                else if (viewType == ConfigurationVehiclesStopTime)
                {
                    templateId = Resource.Layout.card_configuration_vehicles_time;
                }
                else if (viewType == ConfigurationVehiclesTimeBetweenStops)
                {
                    templateId = Resource.Layout.card_configuration_vehicles_time_between_stops;
                }
                else if (viewType == ConfigurationNumericPlannedRouteTimeByParcel)
                {
                    templateId = Resource.Layout.card_configuration_numeric_duration;
                }
                else if (viewType == ConfigurationNumericPlannedRouteTimeByRouteStop)
                {
                    templateId = Resource.Layout.card_configuration_numeric_short;
                }
                else if (viewType == ConfigurationNumericPlannedRouteStartTime)
                {
                    templateId = Resource.Layout.card_configuration_numeric_start_time;
                }
                else if (viewType == ConfigurationNumericRoutePlanningSpeedFactorSmallTruck)
                {
                    // All five route-planning speed factors share the double-valued text card,
                    // even though GetItemViewType gives each of them its own code.
                    templateId = Resource.Layout.card_configuration_value_text_double;
                }
                else if (viewType == ConfigurationNumericRoutePlanningSpeedFactorCar)
                {
                    templateId = Resource.Layout.card_configuration_value_text_double;
                }
                else if (viewType == ConfigurationNumericRoutePlanningSpeedFactorScooter)
                {
                    templateId = Resource.Layout.card_configuration_value_text_double;
                }
                else if (viewType == ConfigurationNumericRoutePlanningSpeedFactorFoot)
                {
                    templateId = Resource.Layout.card_configuration_value_text_double;
                }
                else if (viewType == ConfigurationNumericRoutePlanningSpeedFactorBike)
                {
                    templateId = Resource.Layout.card_configuration_value_text_double;
                }



                // attachToRoot is false because RecyclerView adds the row to the parent itself;
                // BindingInflate ties the layout's bindings to the holder's DataContext.
                return bindingContext.BindingInflate(templateId, parent, false);

            } else
            {
                // Codes 0 and 1 ignore viewType and inflate ItemTemplateSelector's template id.
                // This is how parent rows from OnCreateParentViewHolder and generic children from
                // OnCreateChildViewHolder get their layout.
                return base.InflateViewForHolder(parent, this.ItemTemplateSelector.ItemTemplateId, bindingContext);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // GetItemViewType produces code 0 for anything that is not a ConfigurationModel, such
            // as group items, and for kinds its switch does not list.
            if (viewType == 0)
            {
                var holder = this.OnCreateParentViewHolder(parent);
                // The adapter registers itself so that the parent holder reports expand and
                // collapse events back to it.
                holder.SetExpandCollapseListener(this);

                return holder;
            }

            // Because 1 and every code of 2 or more are accepted, any positive code becomes a
            // child. CreateChildViewHolder passes the code on so that the dedicated layout is
            // chosen.
            if (viewType == 1 || viewType >= ConfigurationTypeBarcodeTimeout || viewType >= ConfigurationTypeDateTime)
                return CreateChildViewHolder(parent, viewType);

            // Only negative codes reach this throw.
            throw new Java.Lang.IllegalStateException("Incorrect ViewType found");
        }

        

        /// <summary>
        /// Maps each row to a code. For example, a Boolean setting gives 0x03 and so the boolean
        /// card, while a List setting under an inactive AudioGuiada parent gives 0x7 and the
        /// disabled card.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var item = GetItem(position);

            if (item is ConfigurationModel configuration)
            {
                switch (configuration.ConfigurationKind)
                {
                    case ConfigurationKindEnum.Numeric:
                        // The literals 9 and 10 equal ConfigurationTypeNumeric and
                        // ConfigurationTypeAlphaNumeric, so these kinds pick the numeric and
                        // alphanumeric text cards.
                        return 9;
                    case ConfigurationKindEnum.AlphaNumeric:
                        return 10;
                    case ConfigurationKindEnum.DateTime:
                        return ConfigurationTypeDateTime;
                    case ConfigurationKindEnum.Boolean:
                        return ConfigurationTypeBoolean;
                    case ConfigurationKindEnum.List:
                        // A List setting is shown as disabled only when its parent configuration
                        // is of type AudioGuiada and the setting itself is not Active; every other
                        // List setting gets the list card.
                        if ((configuration.ParentConfiguration.ConfigurationType == ConfigurationTypeEnum.AudioGuiada) && !configuration.Active)
                            return ConfigurationTypeDisabeld;
                        
                        return ConfigurationTypeList;
                    case ConfigurationKindEnum.NumericBarcodeDelay:
                        return ConfigurationTypeNumericBarcodeDelay;
                    case ConfigurationKindEnum.FrequentMenus:
                        return ConfigurationTypeListFrequentMenus;
                    case ConfigurationKindEnum.BluetoothDevices:
                        return ConfigurationTypeBluetoothDevices;

                    case ConfigurationKindEnum.NumericDuoNotification:
                        // Duo notification items reuse code 0x05, so they get the same numeric
                        // card as the barcode delay.
                        return ConfigurationTypeNumericBarcodeDelay;
                    case ConfigurationKindEnum.BarcodeTimeout:
                        return ConfigurationTypeBarcodeTimeout;
                    case ConfigurationKindEnum.StopTime:
                        return ConfigurationVehiclesStopTime;
                    case ConfigurationKindEnum.TimeBetweenStops:
                        return ConfigurationVehiclesTimeBetweenStops;
                    case ConfigurationKindEnum.PlannedRouteTimeByParcel:
                        return ConfigurationNumericPlannedRouteTimeByParcel;
                    case ConfigurationKindEnum.PlannedRouteTimeByRouteStop:
                        return ConfigurationNumericPlannedRouteTimeByRouteStop;
                    case ConfigurationKindEnum.PlannedRouteStartTime:
                        return ConfigurationNumericPlannedRouteStartTime;
                    case ConfigurationKindEnum.RoutePlanningSpeedFactorSmallTruck:
                        return ConfigurationNumericRoutePlanningSpeedFactorSmallTruck;
                    case ConfigurationKindEnum.RoutePlanningSpeedFactorCar:
                        return ConfigurationNumericRoutePlanningSpeedFactorCar;
                    case ConfigurationKindEnum.RoutePlanningSpeedFactorScooter:
                        return ConfigurationNumericRoutePlanningSpeedFactorScooter;
                    case ConfigurationKindEnum.RoutePlanningSpeedFactorFoot:
                        return ConfigurationNumericRoutePlanningSpeedFactorFoot;
                    case ConfigurationKindEnum.RoutePlanningSpeedFactorBike:
                        return ConfigurationNumericRoutePlanningSpeedFactorBike;

                }

            }
            
            // Group items and unlisted kinds end here, and code 0 makes OnCreateViewHolder build a
            // parent holder for them.
            return 0;
        }

        /// <summary>
        /// Setting DataContext is the whole bind, because the child card's MvvmCross bindings read
        /// from it.
        /// </summary>
        public override void OnBindChildViewHolder(SelectableViewHolder childViewHolder, int position, object childListItem)
        {
            ((IMvxRecyclerViewHolder)childViewHolder).DataContext = childListItem;
        }

        /// <summary>
        /// Holders are reused across groups, so both branches below set Visibility and Height;
        /// without that, a header hidden for one group would stay hidden when bound to another
        /// group.
        /// </summary>
        public override void OnBindParentViewHolder(ConfigurationParentViewHolder parentViewHolder, int position, IGroupItem parentListItem)
        {
            ((IMvxRecyclerViewHolder)parentViewHolder).DataContext = parentListItem;

            // The DataContext is cast to GroupItem<ConfigurationModel>, so every parent item must
            // be of that type or the cast throws.
            if (!((GroupItem<ConfigurationModel>)((IMvxRecyclerViewHolder)parentViewHolder).DataContext).IsTitleVisible)
            {
                // Gone together with zero height keeps a hidden header from leaving a gap in the
                // list.
                parentViewHolder.ItemView.Visibility = ViewStates.Gone;

                // Reduce the size
                if (parentViewHolder.ItemView.LayoutParameters != null) {
                    parentViewHolder.ItemView.LayoutParameters.Height = 0;
                }
            }
            else
            {
                parentViewHolder.ItemView.Visibility = ViewStates.Visible;

                // To make it work properly, I must set this to -2, which is the original view parameter
                if (parentViewHolder.ItemView.LayoutParameters != null) { 
                    parentViewHolder.ItemView.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                }

                // We hide view divider to 
                if (((GroupItem<ConfigurationModel>)((IMvxRecyclerViewHolder)parentViewHolder).DataContext).Order == 0)
                {
                    var viewItemViewDivider = parentViewHolder.ItemView.FindViewById<Android.Views.View>(Resource.Id.itemViewDivader);
                    // Se establece este comportamiento para evitar el problema de carpetas visibles cuando no son.
                    if (viewItemViewDivider != null)
                    {
                        viewItemViewDivider.Visibility = ViewStates.Gone;
                    }
                }
            }
        }

        /******************** FUNCIONS RECUPERADES DE BaseExpandableRecyclerViewAdapter ********************/

        /// <summary>
        /// Procedimiento que crea el ViewHolder para hijos
        /// </summary>
        /// <param name="childViewGroup">Contenedor de tipo ViewGroup donde inflaremos el Item para el ViewHolder</param>
        /// <returns>Devuelve el ViewHolder creado y actualizado</returns>
        public SelectableViewHolder CreateChildViewHolder(ViewGroup childViewGroup, int viewType)
        {
            // Each child holder gets its own binding context, built from the row's Context and the
            // adapter's shared LayoutInflaterHolder. The incoming code is passed on unchanged so
            // that InflateViewForHolder can pick the dedicated card.
            var mvxBindingContext = new MvxAndroidBindingContext(childViewGroup.Context, this.BindingContext.LayoutInflaterHolder);

            return new SelectableViewHolder(this.InflateViewForHolder(childViewGroup, viewType, mvxBindingContext), mvxBindingContext);
        }

        /// <summary>
        /// Procedimiento heredado y sobreescrito que crea el ViewHolder para hijos
        /// </summary>
        /// <param name="childViewGroup">Contenedor de tipo ViewGroup donde inflaremos el Item para el ViewHolder</param>
        /// <returns>Devuelve el ViewHolder creado y actualizado</returns>
        public override SelectableViewHolder OnCreateChildViewHolder(ViewGroup childViewGroup)
        {
            var mvxBindingContext = new MvxAndroidBindingContext(childViewGroup.Context, this.BindingContext.LayoutInflaterHolder);

            // Code 1 sends InflateViewForHolder to its base-template branch, so children built
            // here use the generic template rather than a configuration card.
            return new SelectableViewHolder(this.InflateViewForHolder(childViewGroup, 1, mvxBindingContext), mvxBindingContext);
        }


        /// <summary>
        /// Procedimiento heredado y sobreescrito que crea el ViewHolder para hijos
        /// </summary>
        /// <param name="parentViewGroup">Contenedor de tipo ViewGroup donde inflaremos el Item para el ViewHolder</param>
        /// <returns>Devuelve el ViewHolder creado y actualizado</returns>
        public override ConfigurationParentViewHolder OnCreateParentViewHolder(ViewGroup parentViewGroup)
        {
            var mvxBindingContext = new MvxAndroidBindingContext(parentViewGroup.Context, this.BindingContext.LayoutInflaterHolder);

            // Code 0 also takes the base-template branch, so the header layout comes from
            // ItemTemplateSelector.
            return new ConfigurationParentViewHolder(this.InflateViewForHolder(parentViewGroup, 0, mvxBindingContext), mvxBindingContext);
        }

        #endregion
    }
}
