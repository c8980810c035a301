/*
 * Reads the user's profile parameters and turns them into incident permissions, finalization
 * permissions, ordered assignment operations and a state remapping. Every public method asks the
 * factory to load the parameter list again, filters it by one ProfileParameterEnum key and reads
 * each match's Value string. A value is read as a semicolon-separated list, a boolean string or
 * "from.to" code pairs, depending on the method. The class is a lazily created singleton reached
 * through Instance. The factory and the states list come from Mvx.IoCProvider, so both must be
 * registered before any method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using MvvmCross;

namespace PelviDor.Mobile.Business.Logic.UserManagement
{
    public class ProfileLogic
    {

        /// <summary>
        /// Private so that callers go through Instance.
        /// </summary>
        private ProfileLogic() { }

        private static IAsyncLoadableFactory<IProfileParametersList> _profileParametersFactory;

        /// <summary>
        /// Resolved from the container on first access and cached in the static field afterwards.
        /// </summary>
        private static IAsyncLoadableFactory<IProfileParametersList> ProfileParametersFactory => _profileParametersFactory ?? (_profileParametersFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IProfileParametersList>>());

        private static ProfileLogic _instance;

        public static ProfileLogic Instance => _instance ?? (_instance = new ProfileLogic());

        public async Task<List<string>> GetAllowedIncidentsAsync()
        {
            // Matches on the enum member's name as a string, unlike the other methods, which pass
            // the enum value.
            var incidentsAllowed = (await (await ProfileParametersFactory.LoadAndGetInstanceAsync()).GetParametersAsync()).Where(p => p.IsParamEqual(ProfileParameterEnum.IncidenciasPermitidas.ToString()));

            if (incidentsAllowed == null || incidentsAllowed.Count() == 0)
            {
                return new List<string>();
            }

            var result = new List<string>();

            foreach (var profileParameter in incidentsAllowed)
            {
                if (!string.IsNullOrEmpty(profileParameter.Value))
                {
                    // Pieces from every matching parameter are appended as they are, so "A;B" and
                    // "B" give A, B, B, and "A;;B" yields an empty string between A and B.
                    result.AddRange(profileParameter.Value.Split(';').ToList());
                }
            }

            return result;
        }

        public async Task<bool> AssignIncidentsAllowedAsync(ServiceTypeEnum serviceType)
        {
            // Only Delivery picks the delivery parameter; every other service type uses the pickup
            // one.
            var parameter = serviceType == ServiceTypeEnum.Delivery
                                ? ProfileParameterEnum.AsignarIncidenciasDeEntrega
                                : ProfileParameterEnum.AsignarIncidenciasDeRecogida;

            var incidentsAllowed = (await (await ProfileParametersFactory.LoadAndGetInstanceAsync()).GetParametersAsync()).Where(p => p.IsParamEqual(parameter));

            if (incidentsAllowed.Count() > 0)
            {
                var result = false;

                // Values are OR-combined, so one true is enough: "false" and "True" give true.
                // Convert.ToBoolean accepts only true or false, ignoring case.
                result = incidentsAllowed.Aggregate(result, (accumulatedValue, p) => accumulatedValue | Convert.ToBoolean(p.Value));

                return result;
            }

            // With no matching parameter, permission is granted by default.
            return true;
        }

        public async Task<bool> FinalizeServicesAllowedAsync(ServiceTypeEnum serviceType)
        {
            var parameter = serviceType == ServiceTypeEnum.Delivery
                                ? ProfileParameterEnum.FinalizarEntregasPermitidas
                                : ProfileParameterEnum.FinalizarRecogidasPermitidas;

            var incidentsAllowed = (await (await ProfileParametersFactory.LoadAndGetInstanceAsync()).GetParametersAsync()).Where(p => p.IsParamEqual(parameter));

            if (incidentsAllowed.Count() > 0)
            {
                bool result = false;

                // Same OR combination as AssignIncidentsAllowedAsync, over the finalization
                // parameter.
                result = incidentsAllowed.Aggregate(result, (accumulatedValue, p) => accumulatedValue | Convert.ToBoolean(p.Value));

                return result;
            }

            // Absent configuration allows finalizing.
            return true;
        }

        public Task<IEnumerable<AssignmentOperation>> GetDeliveryAssignmentOperationsAsync()
        {
            return GetAssignmentOperationsAsync(ProfileParameterEnum.Entregas_pasosAnomalias);
        }

        public Task<IEnumerable<AssignmentOperation>> GetRegresionStatesOperationsAsync()
        {
            return GetAssignmentOperationsAsync(ProfileParameterEnum.Estados_de_regreso);
        }

        public Task<IEnumerable<AssignmentOperation>> GetPickingAssignmentOperationsAsync()
        {
            return GetAssignmentOperationsAsync(ProfileParameterEnum.Recogidas_pasosAnomalias);
        }

        public Task<IEnumerable<AssignmentOperation>> GetTransitOperationsAsync()
        {
            return GetAssignmentOperationsAsync(ProfileParameterEnum.Transitos_pasosAnomalias);
        }

        /// <summary>
        /// Shared by the four public wrappers above. Each semicolon-separated code is mapped to a
        /// known state and turned into an operation.
        /// </summary>
        private async Task<IEnumerable<AssignmentOperation>> GetAssignmentOperationsAsync(ProfileParameterEnum profileParam)
        {
            var profileParamsList = await (await ProfileParametersFactory.LoadAndGetInstanceAsync()).GetParametersAsync();

            var profileParams = profileParamsList.Where(p => p.IsParamEqual(profileParam));

            if (profileParams == null || profileParams.Count() == 0)
            {
                return new List<AssignmentOperation>();
            }

            // The states list is only fetched when at least one matching parameter exists.
            var states = await Mvx.IoCProvider.Resolve<IStatesList>().GetStatesAsync();

            var assignmentOperations = new List<AssignmentOperation>();

            foreach (var profileParameter in profileParams)
            {
                if (!string.IsNullOrEmpty(profileParameter.Value))
                {
                    foreach (var id in profileParameter.Value.Split(';').ToList())
                    {
                        // Codes are compared to G3Code ignoring case; codes with no matching state
                        // are skipped.
                        var state = states.FirstOrDefault(s => s.G3Code?.ToLower() == id.ToLower());

                        // Keeps the first occurrence of each state, so a code listed twice yields
                        // one operation.
                        if (state != null && !assignmentOperations.Any(a => a.Id == state.G3Code))
                        {
                            assignmentOperations.Add(new AssignmentOperation(state.G3Code, state.Name, state.Order));
                        }
                    }
                }
            }

            // Sorted by the state's Order rather than by the position in the parameter value.
            return assignmentOperations.OrderBy(o => o.Order);
        }

        public async Task<string> GetAffectedServiceG3StateAsync(string g3Code)
        {
            var profileParameter = await (await ProfileParametersFactory.LoadAndGetInstanceAsync()).GetParameterAsync(ProfileParameterEnum.EstadosServiciosActualizados);

            if (string.IsNullOrWhiteSpace(profileParameter?.Value))
            {
                return g3Code;
            }

            // Entries look like "from.to"; with "A1.B2;C3.D4" and g3Code "c3" the loop returns
            // "D4".
            var entries = profileParameter.Value.Trim().Split(';');

            foreach (var entry in entries)
            {
                var codes = entry.Split('.');

                // The first entry whose source code matches, ignoring case, wins.
                if (codes[0].Equals(g3Code, StringComparison.OrdinalIgnoreCase))
                {
                    return codes[1];
                }
            }

            // A code with no configured mapping is returned unchanged.
            return g3Code;
        }
    }
}
