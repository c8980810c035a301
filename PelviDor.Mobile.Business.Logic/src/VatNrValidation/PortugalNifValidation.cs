/*
 * Checks a nine-digit Portuguese tax number. The input is left-padded with zeros, must start with
 * an allowed digit and contain only digits, and its last digit must equal a weighted modulo-11
 * check digit computed from the first eight.
 */
using System;
using System.Text.RegularExpressions;

namespace PelviDor.Mobile.Business.Logic.VatNrValidation
{
    internal class PortugalNifValidation : NifCountryValidationBaseClass
    {
        private const string _portugalNifStartingChars = "125689";
        private const int _nifLength = 9;

        public override bool Validate(string vatNumber)
        {
            vatNumber = vatNumber.PadLeft(_nifLength, '0');

            if (Regex.IsMatch(vatNumber, $"^[{_portugalNifStartingChars}]{{1}}\\d{{{_nifLength - 1}}}$"))
            {
                int checkDigit = Convert.ToInt16($"{vatNumber[_nifLength - 1]}");
                int calculatedCheckDigit = 0;

                for (int i = 0; i < _nifLength - 1; i++)
                {
                    // Weights run from 8 for the first digit down to 1 for the eighth; e.g.
                    // 123456789 sums to 120, 120 % 11 = 10, 11 - 10 = 1, which does not match the
                    // final 9.
                    calculatedCheckDigit = calculatedCheckDigit + (Convert.ToInt16($"{vatNumber[i]}") * ((_nifLength + 1) - (i + 1) - 1));
                }

                calculatedCheckDigit = 11 - (calculatedCheckDigit % 11);

                // Remainders 0 and 1 would give 11 and 10, and both map to 0.
                if (calculatedCheckDigit >= 10)
                {
                    calculatedCheckDigit = 0;
                }

                return (checkDigit == calculatedCheckDigit);
            }

            return false;
        }
    }
}
