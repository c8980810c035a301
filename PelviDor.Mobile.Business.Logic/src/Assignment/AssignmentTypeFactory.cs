/*
 * Turns an assignment kind from ServiceAssignmentTypeEnum into a working IAssignmentType object,
 * such as the transit marking type, using one static table that pairs each kind with its
 * implementing class. The table is built once, when the class is first used, and is only read
 * after that. GetAssignmetType checks that the kind has an entry, then creates the mapped class by
 * reflection and casts the result to the interface. Kinds with no entry throw
 * InvalidOperationException rather than returning null. The caller then works with the returned
 * object directly, and the factory keeps no reference to it.
 */
using System;
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Assignment.Deliveries;
using PelviDor.Mobile.Business.Logic.Assignment.Pickings;
using PelviDor.Mobile.Business.Logic.Assignment.Services;
using PelviDor.Mobile.Business.Logic.Assignment.Transit;

namespace PelviDor.Mobile.Business.Logic.Assignment
{
    /// <summary>
    /// Maps each assignment kind to the class that implements it; a kind must be added here before
    /// it can be created.
    /// </summary>
    public static class AssignmentTypeFactory
    {
        /// <summary>
        /// Each type must have a public parameterless constructor, since instances are built by
        /// reflection. Keys must be unique or the static initializer throws when the class is first
        /// used.
        /// </summary>
        static readonly Dictionary<ServiceAssignmentTypeEnum, Type> _assignmentTypes =
              new Dictionary<ServiceAssignmentTypeEnum, Type>()
              {
                  { ServiceAssignmentTypeEnum.AssignInPointCorner     , typeof (AssignmentTypeAssignDeliveryInPointCorner) },
                  { ServiceAssignmentTypeEnum.AutoAssignDelivery              , typeof (AssignmentTypeAutoAssignDelivery) },
                  { ServiceAssignmentTypeEnum.AutoAssignPicking                   , typeof (AssignmentTypePicking) },
                  { ServiceAssignmentTypeEnum.AssignPassThroughPlatform       , typeof (AssignmentTypePassThroughPlatform) },
                  { ServiceAssignmentTypeEnum.AssignPlatform                  , typeof (AssignmentTypePlatform) },
                  { ServiceAssignmentTypeEnum.RemoveFromPointCorner         , typeof (AssignmentTypeRemovePointCorner) },
                  { ServiceAssignmentTypeEnum.ReopenDeliveries            , typeof (AssignmentTypeReopenDelivery) },
                  { ServiceAssignmentTypeEnum.AssignReviewInPlatform          , typeof (AssignmentTypeReviewInPlatform) },
                  { ServiceAssignmentTypeEnum.AssignWithholdInPlatform        , typeof (AssignmentTypeWithholdInPlatform) },
                  { ServiceAssignmentTypeEnum.AssignArrivalToPlatform         , typeof (AssignmentTypeArrivalToPlatform) },
                  { ServiceAssignmentTypeEnum.AssignDepartureToPlatform       , typeof (AssignmentTypeDepartureToPlatform) },
                  { ServiceAssignmentTypeEnum.AssignArrivalFromPlatform       , typeof (AssignmentTypeArrivalFromPlatform) },
                  { ServiceAssignmentTypeEnum.AssignConfirmationPickings      , typeof (AssignmentTypeConfirmationPickings) },
                  { ServiceAssignmentTypeEnum.AssignConfirmationDeliveries    , typeof (AssignmentTypeConfirmationDeliveries) },
                  { ServiceAssignmentTypeEnum.AssignMarkDeliveries            , typeof (AssignmentTypeMarkDeliveries) },
                  { ServiceAssignmentTypeEnum.AssignMarkPickings              , typeof (AssignmentTypeMarkPickings) },
                  { ServiceAssignmentTypeEnum.AssignPreClassifyPlatform       , typeof (AssignmentTypePreClassifyPlatform) },
                  { ServiceAssignmentTypeEnum.AssignMarkServices              , typeof (AssignmentTypeMarkServices) },
                  { ServiceAssignmentTypeEnum.AssignLoadVehicle               , typeof (AssignmentTypeLoadVehicle) },
                  { ServiceAssignmentTypeEnum.AssignUnloadVehicle             , typeof (AssignmentTypeUnloadVehicle) },
                  { ServiceAssignmentTypeEnum.PickAndAssignDeliveryForDistribution     , typeof (AssignmentTypePickAndAssignDeliveries) },
                  { ServiceAssignmentTypeEnum.ReceiveAndAssignDeliveryForDistribution  , typeof (AssignmentTypeReceiveAndAssignDeliveries) },
                  { ServiceAssignmentTypeEnum.AssignRegressionStates          , typeof (AssignmentTypeRegressionStates) },
                  { ServiceAssignmentTypeEnum.AssignDepartureToPointCornerDestination    , typeof (AssignmentTypeDepartureToPointCornerDestination) },
                  { ServiceAssignmentTypeEnum.AssignDepositDeliveriesInPointCorner   , typeof (AssignmentTypeDepositDeliveriesInPointCorner) },
                  { ServiceAssignmentTypeEnum.AssignArrivalFromPointCornerDestination , typeof (AssignmentTypeArrivalFromPointCornerDestination) },
                  { ServiceAssignmentTypeEnum.AssignPickingsInPointCorner , typeof (AssignmentTypeAssignPickingsInPointCorner) },
                  { ServiceAssignmentTypeEnum.AssignRemovePickingsFromPointCorner  , typeof (AssignmentTypeRemovePickingsFromPointCorner) },
                  { ServiceAssignmentTypeEnum.AssignArrivalFromPointCornerOrigin , typeof (AssignmentTypeArrivalFromPointCornerOrigin) },
                  { ServiceAssignmentTypeEnum.AssignMarkTransit , typeof (AssignmentTypeMarkTransit) },
              };

        /// <summary>
        /// A new instance is returned on every call, so per-run state held by an assignment type is
        /// never shared between callers.
        /// </summary>
        public static IAssignmentType GetAssignmetType(ServiceAssignmentTypeEnum assignmentType)
        {
            // Unmapped kinds fail loudly instead of returning null.
            if (!_assignmentTypes.ContainsKey(assignmentType))
            {
                // Format "G" gives the member name for a defined value, so the message names the
                // kind that is missing from the table.
                throw new InvalidOperationException($"The assignmentType type '{assignmentType.ToString("G")}' does not exist.");
            }

            // The indexer cannot throw because the key was checked just above. CreateInstance runs
            // the class's parameterless constructor, so any error there is raised from this line
            // wrapped in TargetInvocationException. One example is AssignmentTypeMarkTransit when
            // IStatesList is not registered in the container. The cast throws InvalidCastException
            // if a mapped class does not implement IAssignmentType.
            return (IAssignmentType) Activator.CreateInstance(_assignmentTypes[assignmentType]);
        }
    }
}
