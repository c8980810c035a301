/*
 * Checks a Spanish identifier, after uppercasing, in three forms tried in order: an NIE starting
 * X, Y or Z, then a CIF starting with a letter, then an NIF of eight digits and a letter. The
 * first form that validates returns true. NIF and NIE share one 23-letter table indexed by the
 * number modulo 23. CIF uses a digit-sum check whose last character is a letter or a digit
 * depending on the first letter. A null input throws at ToUpper.
 */
using System;
using System.Text.RegularExpressions;

namespace PelviDor.Mobile.Business.Logic.VatNrValidation
{
    internal class SpainNifValidation : NifCountryValidationBaseClass
    {
        private const string _spainNifValidEndingChars = "TRWAGMYFPDXBNJZSQVHLCKE";
        private const string _cifStartingChars = "ABCDEFGHJKLMNPQRSUVW";
        private const string _cifCheckDigitStartingChars = "KNPQRSW";
        private const string _nieStartingChars = "XYZ";
        private const int _nifLength = 9;
        private const int _cifLength = 9;

        public override bool Validate(string vatNumber)
        {
            string vatNumberUpper = vatNumber.ToUpper();

            if (ValidateSpainNIE(vatNumberUpper))
            {
                return true;
            }

            if (ValidateSpainCifNumber(vatNumberUpper))
            {
                return true;
            }

            return ValidateSpainNifNumber(vatNumberUpper);
        }

        private bool ValidateSpainCifNumber(string vatNumber)
        {
            // Letter, seven digits, then any digit or letter as the check character; e.g.
            // B12345674 passes because the computed check is 4.
            if (Regex.IsMatch(vatNumber, $"^[{_cifStartingChars}]\\d{{{_cifLength - 2}}}[0-9A-Z]$"))
            {
                return vatNumber.EndsWith(CalculateCifCheckDigit(vatNumber));
            }

            return false;
        }

        private string CalculateCifCheckDigit(string vatNumber)
        {
            string calculatedCheckDigit;

            int calculatedCheckDigitNum = 0;

            // Adds the digits at positions 2, 4 and 6; for B1234567 that is 2 + 4 + 6 = 12.
            for (int i = 2; i <= _cifLength - 3; i += 2)
            {
                calculatedCheckDigitNum = calculatedCheckDigitNum + Convert.ToInt16($"{vatNumber[i]}");
            }

            // Doubles the digits at positions 1, 3, 5 and 7 and adds each product's digits: 2, 6,
            // 1+0 and 1+4 give 14, so B1234567 totals 26.
            for (int i = 1; i <= _cifLength - 2; i += 2)
            {
                string sum = (Convert.ToInt16($"{vatNumber[i]}") * 2).ToString("#0");
                for (int k = 0; k <= sum.Length - 1; k++)
                {
                    calculatedCheckDigitNum = calculatedCheckDigitNum + Convert.ToInt16($"{sum[k]}");
                }
            }

            // Gives 1 to 10, e.g. 26 gives 4. First letters in the check-letter set turn it into A
            // to J (64 is the code just before A); others keep its last decimal digit, so 10
            // becomes 0.
            calculatedCheckDigitNum = 10 - (calculatedCheckDigitNum % 10);
            if (Regex.IsMatch(vatNumber, $"^[{_cifCheckDigitStartingChars}]"))
            {
                calculatedCheckDigit = Convert.ToString(Convert.ToChar(64 + calculatedCheckDigitNum));
            }
            else
            {
                calculatedCheckDigit = Convert.ToString(calculatedCheckDigitNum % 10);
            }

            return calculatedCheckDigit;
        }

        private bool ValidateSpainNifNumber(string vatNumber)
        {
            // Only digit-led input is padded, so seven digits plus a letter gain one leading zero.
            if (Regex.IsMatch(vatNumber, "^\\d"))
            {
                vatNumber = vatNumber.PadLeft(_nifLength, '0');
            }

            if (Regex.IsMatch(vatNumber, $"^\\d{{{_nifLength - 1}}}[{_spainNifValidEndingChars}]$"))
            {
                // The eight digits taken as a number pick the letter by their value modulo 23;
                // e.g. 12345678 % 23 = 14, which selects Z.
                int nif = Convert.ToInt32(Regex.Replace(vatNumber, $"^(\\d{{{_nifLength - 1}}})([{_spainNifValidEndingChars}])$", "$1"));
                return vatNumber.EndsWith($"{_spainNifValidEndingChars[Convert.ToInt16(nif % 23)]}");
            }

            return false;
        }

        private bool ValidateSpainNIE(string vatNumber)
        {
            if (Regex.IsMatch(vatNumber, $"^[{_nieStartingChars}]\\d{{7,8}}[{_spainNifValidEndingChars}]$"))
            {
                // The leading X, Y or Z becomes 0, 1 or 2 ahead of the digits; e.g. X1234567L
                // gives 01234567, and 1234567 % 23 = 19, which selects L.
                short nie = Convert.ToInt16(
                    Convert.ToInt32(Regex.Replace(vatNumber,
                    $"^([{_nieStartingChars}])(\\d{{7,8}})([{_spainNifValidEndingChars}])$", "$2")
                    .Insert(0, $"{vatNumber[0]}".ToLower())
                    .Replace('x', '0')
                    .Replace('y', '1')
                    .Replace('z', '2')) % 23);
                return vatNumber.EndsWith($"{_spainNifValidEndingChars[nie]}");
            }

            return false;
        }
    }
}
