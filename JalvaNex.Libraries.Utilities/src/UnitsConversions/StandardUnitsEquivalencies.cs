/*
 * Maps foreign unit names onto standard units taken from UnitsConversionHelper.StandardUnits,
 * optionally scoped by a UnitCategory. Register resolves the standard unit once and stores the
 * pair as a list entry, and GetStandardUnit later scans those entries in insertion order. The
 * string overloads turn a null or empty category name into no category, parse any other name
 * case-insensitively, and then delegate to the UnitCategory? overloads.
 */
using JalvaNex.Libraries.Utilities.UnitsConversions.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaNex.Libraries.Utilities.UnitsConversions
{
    public class StandardUnitsEquivalencies : List<StandardUnitsEquivalency>
    {

        public bool Register(string category, string foreignUnit, string standardUnit)
        {
            UnitCategory? parsedCategory = null;
            if (!string.IsNullOrEmpty(category))
                parsedCategory = (UnitCategory)Enum.Parse(typeof(UnitCategory), category, true);

            return Register(parsedCategory, foreignUnit, standardUnit);
        }


        public bool Register(UnitCategory? category, string foreignUnit, string standardUnit)
        {
            // Without a category, the first standard unit whose name matches case-insensitively is
            // taken from any category, so the order of StandardUnits decides names that appear in
            // more than one category.
            BaseUnit standardUnitToAssociate = UnitsConversionHelper.StandardUnits.FirstOrDefault(w =>
               (!category.HasValue || w.Category == category) // search even by category
                && w.Unit.Equals(standardUnit, StringComparison.OrdinalIgnoreCase));

            if (standardUnitToAssociate == null)
                throw new Exception("The '" + standardUnit + "' was not found.");

            // Duplicates are not rejected here; a later lookup over them takes the first one
            // registered.
            Add(new StandardUnitsEquivalency()
            {
                Category = category,
                ForeignUnit = foreignUnit,
                StandardUnit = standardUnitToAssociate
            });

            return (standardUnitToAssociate != null || category.HasValue);

        }

        public BaseUnit GetStandardUnit(string foreignUnit)
        {
            // The empty category parses to null, so the search spans every category.
            return GetStandardUnit(string.Empty, foreignUnit);
        }

        public BaseUnit GetStandardUnit(string category, string foreignUnit)
        {
            UnitCategory? parsedCategory = null;
            if (!string.IsNullOrEmpty(category))
                parsedCategory = (UnitCategory)Enum.Parse(typeof(UnitCategory), category, true);

            return GetStandardUnit(parsedCategory, foreignUnit);
        }
        public BaseUnit GetStandardUnit(UnitCategory? category, string foreignUnit)
        {
            // A null category matches entries of every category, so the same foreign unit
            // registered under two categories yields the first one registered.
            var standardUnit = this.FirstOrDefault(w =>
               ((w.Category == category || !category.HasValue) // search even by category
                && w.ForeignUnit.Equals(foreignUnit, StringComparison.OrdinalIgnoreCase)));

            if (standardUnit == null)
                return null;

            return standardUnit.StandardUnit;
        }

    }
}
