/*
 * Turns a scanned barcode into a text value by trying barcode type codes in a given order. The
 * constructor maps each code to one of three parser methods. ProcessBarcode runs the parser for
 * each requested code in turn, blocking until it finishes. The first parser that returns true
 * wins, and its output is read back from the two instance fields _resultText and _resultSecond,
 * which are joined. Every parser sets those fields only just before returning true.
 */
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Business.Logic.Operation;
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross;
using System.Collections.Generic;
using JalvaNex.Libraries.Utilities.Results;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Operation;
using System;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace PelviDor.Mobile.Business.Logic.Common
{
    public class BarcodeManagerSelector
    {
        private IVehiclesBarcodesManager _vehiclesBarcodesManager;
        /// <summary>
        /// Resolved from the MvvmCross IoC container on first use, so only the route barcode types
        /// need it to be registered.
        /// </summary>
        protected IVehiclesBarcodesManager VehiclesBarcodesManager
            => _vehiclesBarcodesManager ?? (_vehiclesBarcodesManager = Mvx.IoCProvider.Resolve<IVehiclesBarcodesManager>());
        private string _resultText = "";
        private string _resultSecond = "";
        /// <summary>
        /// Keys are the type codes given to ProcessBarcode, and each value is called with (type,
        /// barcode). Several keys share a method, so the type is passed along to let that method
        /// tell them apart.
        /// </summary>
        private Dictionary<string, Func<string, string, Task<bool>>> BarcodeTypesMeyhods = new Dictionary<string, Func<string, string, Task<bool>>>();

        public BarcodeManagerSelector()
        {
            BarcodeTypesMeyhods.Add("S12", ServiceBarcodeProcessAsync);
            BarcodeTypesMeyhods.Add("S19", ServiceBarcodeProcessAsync);
            BarcodeTypesMeyhods.Add("S22", ServiceBarcodeProcessAsync);
            BarcodeTypesMeyhods.Add("CS", RoutesBarcodeProcessAsync);
            BarcodeTypesMeyhods.Add("RM", RoutesBarcodeProcessAsync);
            BarcodeTypesMeyhods.Add("R", RoutesBarcodeProcessAsync);
            BarcodeTypesMeyhods.Add("PM", RoutesBarcodeProcessAsync);
            BarcodeTypesMeyhods.Add("P", RoutesBarcodeProcessAsync);
            BarcodeTypesMeyhods.Add("FU", FranquiciaAndUserBarcodeProcessAsync);
        }

        /// <summary>
        /// Earlier types in the list take priority. An empty list, or no match at all, returns "".
        /// A code with no entry makes the dictionary indexer throw inside Task.Run, which surfaces
        /// as an AggregateException when Result is read.
        /// </summary>
        public string ProcessBarcode(List<string> types, string barcode)
        {
            foreach (var type in types)
            {
                // Both fields are cleared before each attempt, so a success returns only what the
                // winning parser wrote and nothing left from an earlier call.
                _resultText = "";
                _resultSecond = "";
                // .Result blocks until the task completes; the parser is started on the thread pool
                // so its continuations do not need the caller's synchronization context.
                if (Task.Run(() => BarcodeTypesMeyhods[type].Invoke(type, barcode)).Result)
                {
                    return _resultText + _resultSecond;
                }
            }
            return "";
        }


        /// <summary>
        /// The type argument is ignored here. The format comes from GetBarcodeType, so S12, S19 and
        /// S22 each accept any of the three service formats.
        /// </summary>
        public Task<bool> ServiceBarcodeProcessAsync(string type, string barcode)
        {
            if (ServiceBarcodeLogic.Instance.Validate(barcode))
            {
                switch (ServiceBarcodeLogic.Instance.GetBarcodeType(barcode))
                {
                    case ServiceBarcodeTypeEnum.OldEan128:
                        _resultText = ServiceBarcodeLogic.Instance.GetServiceNumber(barcode);
                        return Task.FromResult(true);


                    case ServiceBarcodeTypeEnum.Ean19:
                        _resultText = ServiceBarcodeLogic.Instance.GetBarcode19Valuesfrom7To19(barcode);
                        return Task.FromResult(true);


                    case ServiceBarcodeTypeEnum.Ean22:
                        _resultText = ServiceBarcodeLogic.Instance.GetBarcode22Valuesfrom7To19(barcode);
                        return Task.FromResult(true);

                    default:
                        return Task.FromResult(false);
                }
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// ParseBarcodeAsync must succeed before anything is extracted. CS takes the parsed
        /// SecurityRibbon, while the other codes slice the raw barcode after its first two
        /// characters. For example, RM with "AB12345678XY" gives "12345678", which needs at least
        /// ten characters.
        /// </summary>
        public async Task<bool> RoutesBarcodeProcessAsync(string type, string barcode)
        {
            FunctionResult<VehicleBarcode> result = await VehiclesBarcodesManager.ParseBarcodeAsync(barcode);
            if (result.Successful)
            {
                switch (type)
                {
                    case "CS":
                        _resultText = result.Result.SecurityRibbon;
                        return true;

                    case "RM":
                        _resultText = barcode.Substring(2, 8);
                        return true;

                    case "R":
                        _resultText = barcode.Substring(2);
                        return true;

                    case "PM":
                        _resultText = barcode.Substring(2, 8);
                        return true;

                    case "P":
                        _resultText = barcode.Substring(2);
                        return true;

                    default:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only on a match, so ProcessBarcode goes on to later types otherwise.
        /// </summary>
        public Task<bool> FranquiciaAndUserBarcodeProcessAsync(string type, string barcode)
        {
            // In Regex.Replace these are group substitutions. Because the pattern is anchored to
            // the whole input, each Replace returns just that group's text. Example:
            // "F12345U67890" gives franq "F12345", and Substring(2, 4) yields "2345". It gives
            // user "U67890", and Substring(2) yields "7890". ProcessBarcode then returns
            // "23457890".
            string franqDataValue = "${franq}";
            string userDataValue = "${user}";
            Regex regex = new Regex("^(?<franq>F[0-9]{5})(?<user>U[0-9]{5})$");
            if (regex.IsMatch(barcode))
            {
                _resultText = regex.Replace(barcode, franqDataValue).Substring(2, 4);
                _resultSecond = regex.Replace(barcode, userDataValue).Substring(2);
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }
    }
}
