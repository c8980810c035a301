/*
 * Turns an anomaly's semicolon-separated parameter ids into detail item objects, using the state
 * parameter and state parameter value lists injected at construction. For each id it finds the
 * parameter row for the culture and parses the row's Settings into a key/value dictionary. The
 * type key picks the ALVIVODetailItem subclass, whose base constructor then applies the dictionary
 * by reflection. Behaviour items are kept apart from the rest, and both lists are returned as a
 * tuple. Problems with a row are logged and the row yields no item instead of throwing.
 */
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems.ALVIVODetailItemsTypes;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies.Execution;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
	public class ALVIVODetailItemsFactory
        : IMRWDetailItemsFactory
	{
        protected IStateParameterValuesList StateParameterValuesList { get; }
        protected IStateParametersList StateParametersList { get; }

        public ALVIVODetailItemsFactory(
            IStateParameterValuesList stateParameterValuesList,
            IStateParametersList stateParametersList)
        {
            StateParameterValuesList = stateParameterValuesList ?? throw new ArgumentNullException(nameof(stateParameterValuesList));
            StateParametersList = stateParametersList ?? throw new ArgumentNullException(nameof(stateParametersList));
        }

        /// <summary>
        /// Both lists are loaded in full on every call and searched in memory. OnSetValue is handed
        /// to every item built, and anomalyExecutionBase only to package lists. A null
        /// parameterInfo throws at the Split below.
        /// </summary>
        public async Task<(List<ALVIVODetailItem>, List<ALVIVODetailItem>)> CreateDetailItemsAsync(string parameterInfo, string culture, string initialObservations, string initialObservationsParameterId, Action OnSetValue, AnomalyExecutionBase anomalyExecutionBase)
        {
            List<ALVIVODetailItem> detailItems = new List<ALVIVODetailItem>();
            List<ALVIVODetailItem> behaviours = new List<ALVIVODetailItem>();
            var allStateParameters = await StateParametersList.GetStateParametersAsync();
            var allStateParameterValues = await StateParameterValuesList.GetStateParameterValuesAsync();

            // Split always returns at least one element, so an empty parameterInfo yields one
            // empty id, which goes through the lookup and logging below.
            var parameterInfos = parameterInfo.Split(';').ToList();
            if (!parameterInfos.Any())
                return (detailItems, behaviours);

            foreach (var paramId in parameterInfos)
            {
                // Ids are compared as text, so "07" does not match id 7. The culture only has to
                // appear somewhere in Language, ignoring case, so culture "EN" matches a Language
                // of "en-US". The first row that fits wins.
                var stateParameter = allStateParameters.FirstOrDefault(a => a.Id.ToString() == paramId && a.Language.ToLower().Contains(culture.ToLower()));
                if (stateParameter is null)
                    await LoggingManager.Instance.InfoAsync("StateParameters table  does not have information for the paramater: {0}", paramId);
                else
                {
                    var settingsString = stateParameter.Settings;
                    // Settings look like "type=int;Parameter=Qty"; a null Settings throws here.
                    var settingsList = settingsString.Split(';').ToList();
                    var settingsDict = new Dictionary<string, string>();

                    foreach (var setting in settingsList)
                    {
                        if (!string.IsNullOrEmpty(setting.Trim()))
                        {
                            // Each entry splits at its first '=', so "Hint=a=b" gives key Hint and
                            // value "a=b"; both sides are then trimmed, and a repeated key keeps
                            // its last value. An entry with no '=' is logged and skipped.
                            var idx = setting.IndexOf('=');
                            if (idx < 0)
                            {
                                await LoggingManager.Instance.InfoAsync("StateParameters table has invalid information to the paramater: {0} ({1})", paramId, settingsString);
                                continue;
                            }
                            var key = setting.Substring(0, idx);
                            var value = setting.Substring(idx + 1);

                            settingsDict[key.Trim()] = value.Trim();

                            // An empty key or value has already been stored above; here it is only
                            // logged.
                            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
                            {
                                await LoggingManager.Instance.InfoAsync("StateParameters table has invalid information to the paramater: {0} ({1})", paramId, settingsString);
                            }
                        }
                        else
                        {
                            // Blank entries, such as the one after a trailing ';', only log, so
                            // one row can log several times.
                            await LoggingManager.Instance.InfoAsync("StateParameters table has invalid information to the paramater: {0} ({1})", paramId, settingsString);
                        }
                    }

                    // A row whose settings yield no pairs produces no item and no further log.
                    if (settingsDict != null && settingsDict.Count() > 0)
                    {
                        // The type key is found ignoring case and its value is lowercased, so
                        // "Type=PhotoList" selects the photolist case. A value that matches no
                        // case adds nothing and logs nothing.
                        if (settingsDict.Any(k => k.Key.ToLower() == "type"))
                        {
                            var settingType = settingsDict.First(k => k.Key.ToLower() == "type").Value.ToLower();
                            switch (settingType)
                            {
                                case "text":
                                    // Text items also get every state parameter value, and the
                                    // item whose id equals initialObservationsParameterId is
                                    // prefilled with initialObservations.
                                    ALVIVODetailItemText detailItemText = new ALVIVODetailItemText("text", settingsDict, OnSetValue, allStateParameterValues);

                                    if (paramId == initialObservationsParameterId && !initialObservations.IsNullOrEmpty())
                                    {
                                        detailItemText.Value = initialObservations;
                                    }

                                    detailItems.Add(detailItemText);
                                    break;

                                case "bool":
                                    detailItems.Add(new ALVIVODetailItemBool("bool", settingsDict, OnSetValue));
                                    break;

                                case "photolist":
                                    detailItems.Add(new ALVIVODetailItemPhotoList("photolist", settingsDict, OnSetValue));
                                    break;

                                case "int":
                                    detailItems.Add(new ALVIVODetailItemInt("int", settingsDict, OnSetValue));
                                    break;

                                case "date":
                                    detailItems.Add(new ALVIVODetailItemDate("date", settingsDict, OnSetValue));
                                    break;

                                // List and multi-select items also receive their parameter id, and
                                // list items get all state parameter values.
                                case "list":
                                    detailItems.Add(new ALVIVODetailItemList("list", settingsDict, OnSetValue, paramId, allStateParameterValues));
                                    break;

                                case "proof":
                                    detailItems.Add(new ALVIVODetailItemProof("proof", settingsDict, OnSetValue));
                                    break;

                                case "behaviour":
                                    // Behaviour items go into the second list of the result, not
                                    // among the detail items.
                                    behaviours.Add(new ALVIVODetailItemBehaviour("behaviour", settingsDict, OnSetValue));
                                    break;

                                case "pointlist":
                                    // Without a pointtype key, continue moves straight on to the
                                    // next parameter id, so no point list is added and nothing is
                                    // logged.
                                    if (!settingsDict.Any(a => a.Key.ToLower() == "pointtype"))
                                        continue;

                                    IEnumerable<PointCorner> points = null;
                                    // A pointtype such as "A|B" asks for the points of types A and
                                    // B; an empty value gives null points.
                                    points = await GetPointsAsync(settingsDict.First(a => a.Key.ToLower() == "pointtype").Value);

                                    detailItems.Add(new AlvivoDetailItemPointList("pointlist", settingsDict, OnSetValue, points));
                                    break;

                                case "packagelist":
                                    detailItems.Add(new ALVIVODetailItemVolumesReceived("packagelist", settingsDict, OnSetValue, anomalyExecutionBase));
                                    break;

                                case "barcodelist":
                                    detailItems.Add(new ALVIVODetailItemBarcodeList("barcodelist", settingsDict, OnSetValue));
                                    break;

                                case "multiselectlist":
                                    detailItems.Add(new ALVIVODetailItemMultiSelectList("multiselectlist", settingsDict, OnSetValue, paramId));
                                    break;
                            }
                        }
                        else
                        {
                            await LoggingManager.Instance.InfoAsync("StateParameters table does not have the Type information for the parameter {0} ({1})", paramId, settingsString);
                        }
                    }
                }
            }

            return (detailItems, behaviours);
        }

        /// <summary>
        /// Resolves IPointCornersList from the MvvmCross container on each call rather than through
        /// the constructor, so it must be registered before a point list is built.
        /// </summary>
        private async Task<IEnumerable<PointCorner>> GetPointsAsync(string pointtypes)
        {
            if (!string.IsNullOrEmpty(pointtypes))
            {
                List<string> pointTypesLst = new List<string>();

                pointTypesLst = pointtypes.Split('|').ToList();

                var pointListManager = Mvx.IoCProvider.Resolve<IPointCornersList>();
                return await pointListManager.GetPointCornersAsync(pointTypesLst);
            }

            return null;
        }
    }
}
