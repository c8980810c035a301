/*
 * Validates alphanumeric service barcodes of 12, 19 or 22 characters with named-group regular
 * expressions and pulls franchise codes, counter, volumes and a derived service number out of
 * them. A lazily created single instance builds, once, a table that maps each assignment kind
 * carrying a ServiceType attribute to either the delivery pattern or the general pattern. Field
 * extraction uses Regex.Replace with a group substitution, so input that does not match comes back
 * unchanged instead of raising an error. GetServiceBarcode runs all the extractors on one barcode.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public class ServiceBarcodeLogic
    {
        #region Regular Expresions

        //Regex replace values
        private const string _sourceFranchiseRegexReplace = @"${fo}";
        /// <summary>
        /// Each replacement swaps the whole match for one named group, so Replace reduces a
        /// matching barcode to that single field.
        /// </summary>
        private const string _destinationFranchiseRegexReplace = @"${fd}";
        private const string _franchiseCounterRegexReplace = @"${n}";
        private const string _volumesRegexReplace = @"${vol}";

        //Regex Barcode Validation
        private const string _serviceBarcode19Validation = @"^(?<t>[0-9a-zA-Z]{1})(?<fd>[0-9a-zA-Z]{5})(?<fo>[0-9a-zA-Z]{5})([0-9a-zA-Z]{1})(?<n>[0-9a-zA-Z]{7})$";
        /// <summary>
        /// The 12-character layout is a five-character origin franchise followed by a
        /// seven-character counter, with no destination or volume part.
        /// </summary>
        private const string _serviceBarcode12Validation = @"^(?<fo>[0-9a-zA-Z]{5})(?<n>[0-9a-zA-Z]{7})$";
        /// <summary>
        /// The 22-character layout is the 19-character one (type, destination 5, origin 5, one
        /// unnamed character, counter 7) followed by three volume characters.
        /// </summary>
        private const string _serviceBarcode22Validation = @"^(?<t>[0-9a-zA-Z]{1})(?<fd>[0-9a-zA-Z]{5})(?<fo>[0-9a-zA-Z]{5})([0-9a-zA-Z]{1})(?<n>[0-9a-zA-Z]{7})(?<vol>[0-9a-zA-Z]{3})$";
        /// <summary>
        /// In the 12-character branch the fd and vol groups take no part, so substituting them
        /// yields an empty string; for example "ABCDE1234567" gives an empty destination franchise.
        /// </summary>
        private const string _serviceBarcodeValidation = @"^(?<fo>[0-9a-zA-Z]{5})(?<n>[0-9a-zA-Z]{7})$|^(?<t>[0-9a-zA-Z]{1})(?<fd>[0-9a-zA-Z]{5})(?<fo>[0-9a-zA-Z]{5})([0-9a-zA-Z]{1})(?<n>[0-9a-zA-Z]{7})$|" +
                                                         @"^(?<t>[0-9a-zA-Z]{1})(?<fd>[0-9a-zA-Z]{5})(?<fo>[0-9a-zA-Z]{5})([0-9a-zA-Z]{1})(?<n>[0-9a-zA-Z]{7})(?<vol>[0-9a-zA-Z]{3})$";


        //Barcode Validation
        private const string _deliveryBarcodeValidation = @"^(?<t>[0-9a-zA-Z]{1})(?<fd>[0-9a-zA-Z]{5})(?<fo>[0-9a-zA-Z]{5})([0-9a-zA-Z]{1})(?<n>[0-9a-zA-Z]{7})$|" +
                                                          @"^(?<t>[0-9a-zA-Z]{1})(?<fd>[0-9a-zA-Z]{5})(?<fo>[0-9a-zA-Z]{5})([0-9a-zA-Z]{1})(?<n>[0-9a-zA-Z]{7})(?<vol>[0-9a-zA-Z]{3})$";

        /// <summary>
        /// A service number built by GetServiceNumber from a matching barcode has 5 + 1 + 7 = 13
        /// characters, the length this pattern accepts.
        /// </summary>
        public const string ServiceNumberRegex = @"^([0-9a-zA-Z]{5})([0-9a-zA-Z]{3})([0-9a-zA-Z]{3})([0-9a-zA-Z]{2})$";

        #endregion

        /// <summary>
        /// Pairs the pattern chosen for an assignment kind with the service type read from its
        /// attribute.
        /// </summary>
        public class AssignmentBarcodeInfo
        {
            public string BarcodeRegex;
            public ServiceTypeEnum ServiceType { get; set; }
        }

        /// <summary>
        /// Filled only by the constructor; a kind with no ServiceType attribute has no entry, so
        /// Validate and GetFranchise throw KeyNotFoundException for it.
        /// </summary>
        public Dictionary<ServiceAssignmentTypeEnum, AssignmentBarcodeInfo> AssignmentBarcodeValidation { get; set; }

        private static ServiceBarcodeLogic _instance;

        /// <summary>
        /// The first access builds the instance and its table, and later accesses reuse it.
        /// </summary>
        public static ServiceBarcodeLogic Instance => _instance ?? (_instance = new ServiceBarcodeLogic());

        private ServiceBarcodeLogic()
        {
            //Build accepted barcode dictionary
            AssignmentBarcodeValidation = new Dictionary<ServiceAssignmentTypeEnum, AssignmentBarcodeInfo>();
            
            var type = typeof(ServiceAssignmentTypeEnum);
            var typeInfo = type.GetTypeInfo();

            foreach(ServiceAssignmentTypeEnum value in Enum.GetValues(type))
            {
                var attributes = value.GetServiceTypeAttributes(typeInfo);
                // Names the other parts added to the enum without a ServiceType attribute are no
                // assignment kinds of their own and get no barcode rule.
                if (attributes == null || attributes.Length == 0)
                {
                    continue;
                }

                // Only the first attribute decides the pattern: Delivery kinds accept only 19- or
                // 22-character barcodes, and every other kind also accepts the 12-character form.
                string regex = attributes[0].ServiceType == ServiceTypeEnum.Delivery
                    ? _deliveryBarcodeValidation
                    : _serviceBarcodeValidation;

                var barcodeInfo = new AssignmentBarcodeInfo { BarcodeRegex = regex, ServiceType = attributes[0].ServiceType };
                // Aliases give the same value more than once; each value is kept once.
                AssignmentBarcodeValidation[value] = barcodeInfo;
            }
        }

        public bool Validate(string barcode, ServiceAssignmentTypeEnum assignment)
        {
            var isMatch = Regex.IsMatch(barcode, AssignmentBarcodeValidation[assignment].BarcodeRegex);
            return isMatch;
        }

        public bool Validate(string barcode)
        {
            // Accepts any of the three lengths, whatever the assignment kind.
            Match matchBarCode = Regex.Match(barcode, _serviceBarcodeValidation);
            return matchBarCode.Success;
        }

        public bool ValidateVolumesBarcode(string barcode)
        {
            Match matchBarCode = Regex.Match(barcode, _serviceBarcode22Validation);
            return matchBarCode.Success;
        }

        public bool ValidateManifestDelivery(string barcode)
        {
            // Only the 12-character form passes.
            Match matchBarCode = Regex.Match(barcode, _serviceBarcode12Validation);
            return matchBarCode.Success;
        }

        public string GetDestinationFranchise(string barcode)
        {
            // For "T" + "DDDDD" + "OOOOO" + "X" + "1234567" the result is "DDDDD"; for input that
            // does not match, the whole input is returned.
            string franchise = Regex.Replace(barcode, _serviceBarcodeValidation, _destinationFranchiseRegexReplace);
            return franchise;

        }

        public string GetSourceFranchise(string barcode)
        {
            string franchise = Regex.Replace(barcode, _serviceBarcodeValidation, _sourceFranchiseRegexReplace);
            return franchise;
        }

        public string GetFranchise(string barcode, ServiceAssignmentTypeEnum assignmentType)
        {

            // HasFlag tests the Cataloguing bit, so a combined service type that includes it also
            // takes the origin franchise.
            if (AssignmentBarcodeValidation[assignmentType].ServiceType.HasFlag(ServiceTypeEnum.Cataloguing))
            {
                return GetSourceFranchise(barcode);
            }

            return GetDestinationFranchise(barcode);
        }

        public string GetServiceNumber(string barcode)
        {
            string originFranchise = Regex.Replace(barcode, _serviceBarcodeValidation, _sourceFranchiseRegexReplace);
            string franchiseCounter = Regex.Replace(barcode, _serviceBarcodeValidation, _franchiseCounterRegexReplace);
            // For origin "OOOOO" and counter "1234567" this gives "OOOOO01234567". On input that
            // does not match, both Replace calls return the input, so the result is the input,
            // then "0", then the input again.
            string serviceNumber = originFranchise + "0" + franchiseCounter;
            return serviceNumber;
        }

        public ServiceBarcodeTypeEnum GetBarcodeType(string serviceBarcode)
        {

            // The three lengths are distinct, so at most one pattern can match and the order of
            // the checks does not change the result.
            if (Regex.IsMatch(serviceBarcode, _serviceBarcode12Validation))
                return ServiceBarcodeTypeEnum.Barcode12;


            else if (Regex.IsMatch(serviceBarcode, _serviceBarcode19Validation))
                return ServiceBarcodeTypeEnum.Barcode19;

            else if (Regex.IsMatch(serviceBarcode, _serviceBarcode22Validation))
                return ServiceBarcodeTypeEnum.Barcode22;

            return ServiceBarcodeTypeEnum.Invalid;
        }

        public string GetVolumes(string barcode)
        {
            if (IsVolumeBarcode(barcode))
                return Regex.Replace(barcode, _serviceBarcode22Validation, _volumesRegexReplace);
            // Any barcode that is not 22 characters reports an empty volume.
            return "";
        }

        public bool IsVolumeBarcode(string barcode)
        {
            return Regex.IsMatch(barcode, _serviceBarcode22Validation);
        }

        public ServiceBarcode GetServiceBarcode(string barcode)
        {
            // Volume stays empty unless the barcode has the 22-character form.
            var result = new ServiceBarcode
            {
                Barcode = barcode,
                ServiceNumber = GetServiceNumber(barcode),
                ServiceCounter = Regex.Replace(barcode, _serviceBarcodeValidation, _franchiseCounterRegexReplace),
                DestinationFranchise = this.GetDestinationFranchise(barcode),
                SourceFranchise = GetSourceFranchise(barcode),
                Volume = GetVolumes(barcode)
            };
            return result;
        }

        public string GetBarcode19Valuesfrom7To19(string barcode)
        {
            // On a 19-character barcode this drops the type character and the destination
            // franchise, leaving 13 characters. It throws ArgumentOutOfRangeException on input
            // shorter than six characters.
            return barcode.Substring(6);
        }

        public string GetBarcode22Valuesfrom7To19(string barcode)
        {
            // Returns the same 13 characters from a 22-character barcode and leaves out the
            // volumes, so the input needs at least 19 characters.
            return barcode.Substring(6, 13);
        }



    }
}
