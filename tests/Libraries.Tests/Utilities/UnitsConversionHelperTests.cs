/*
 * Tests the static UnitsConversionHelper, which converts values between units of a category, and
 * StandardUnitsEquivalencies, which maps foreign unit spellings onto standard units. The helper's
 * custom volatile units live in static state, so every test that registers one clears it in a
 * finally block. Without that, a later test could still see the extra units.
 */
using System;
using JalvaNex.Libraries.Utilities.UnitsConversions;
using JalvaNex.Libraries.Utilities.UnitsConversions.Entities;
using Xunit;

namespace Libraries.Tests.Utilities
{
    public class UnitsConversionHelperTests
    {
        [Fact]
        public void ConvertsThroughChainedAndReversedEntries()
        {
            // 1 mi equals 5280 ft times 12 in, which is 63360. The last argument is the number of
            // decimal places both values are rounded to before they are compared.
            Assert.Equal(63360, UnitsConversionHelper.Convert(UnitCategory.Length, 1, "mi", "in"), 6);
            Assert.Equal(0.04916118, UnitsConversionHelper.Convert(UnitCategory.Volume, 3, "in3", "dm3"), 8);
            Assert.Equal(2, UnitsConversionHelper.Convert(UnitCategory.Weight, 2000, "g", "kg"), 9);
        }

        [Fact]
        public void UnknownPairThrows()
        {
            // A pair of units from different kinds (metres to kilograms) has no conversion path,
            // and the helper throws a plain Exception.
            Assert.Throws<Exception>(() => UnitsConversionHelper.Convert(UnitCategory.Length, 1, "m", "kg"));
        }

        [Fact]
        public void VolatileCustomConversionOverridesUntilCleared()
        {
            // A unit must be registered before a conversion can use it. The factors 12 and 1 mean
            // one box equals 12 kg.
            UnitsConversionHelper.RegisterCustomVolatileUnit(UnitCategory.Weight, "box", "caja");
            UnitsConversionHelper.RegisterCustomVolatileConversion(UnitCategory.Weight, "box", "kg", 12, 1);
            try
            {
                Assert.Equal(24, UnitsConversionHelper.Convert(UnitCategory.Weight, 2, "box", "kg"));
                // The reverse direction is derived from the same entry: 6 kg divided by 12 is 0.5
                // box.
                Assert.Equal(0.5, UnitsConversionHelper.Convert(UnitCategory.Weight, 6, "kg", "box"));
            }
            finally
            {
                UnitsConversionHelper.ClearCustomVolatileUnits();
            }
            // After clearing, the box unit and its conversion are gone, so the conversion fails
            // again.
            Assert.Throws<Exception>(() => UnitsConversionHelper.Convert(UnitCategory.Weight, 2, "box", "kg"));
        }

        [Fact]
        public void ConversionRegisteredAgainReplacesTheOneAlreadyUsed()
        {
            UnitsConversionHelper.RegisterCustomVolatileUnit(UnitCategory.Weight, "crate", "caja");
            UnitsConversionHelper.RegisterCustomVolatileConversion(UnitCategory.Weight, "crate", "kg", 12, 1);
            try
            {
                Assert.Equal(24, UnitsConversionHelper.Convert(UnitCategory.Weight, 2, "crate", "kg"));

                // Registering kg again with factor 10 replaces the earlier factor 12 instead of
                // adding a second entry, so 2 crates now give 20 kg. The lb entry sits beside it:
                // 2 times 30 gives 60.
                UnitsConversionHelper.RegisterCustomVolatileConversion(UnitCategory.Weight, "crate", "kg", 10, 1);
                UnitsConversionHelper.RegisterCustomVolatileConversion(UnitCategory.Weight, "crate", "lb", 30, 1);
                Assert.Equal(20, UnitsConversionHelper.Convert(UnitCategory.Weight, 2, "crate", "kg"));
                Assert.Equal(60, UnitsConversionHelper.Convert(UnitCategory.Weight, 2, "crate", "lb"));
            }
            finally
            {
                UnitsConversionHelper.ClearCustomVolatileUnits();
            }
        }

        [Fact]
        public void ForeignSpellingResolvesToItsStandardUnit()
        {
            var equivalencies = new StandardUnitsEquivalencies();
            // The standard unit is stored lower-cased ("KG" becomes "kg"). The spelling is found
            // by itself, but not under a category other than the one it was registered in.
            equivalencies.Register("Weight", "kilos", "KG");

            Assert.Equal("kg", equivalencies.GetStandardUnit("kilos").Unit);
            Assert.Null(equivalencies.GetStandardUnit("Length", "kilos"));
            // A null category with a unit that no category knows is rejected with an exception.
            Assert.Throws<Exception>(() => equivalencies.Register((UnitCategory?)null, "x", "parsec"));
        }
    }
}
