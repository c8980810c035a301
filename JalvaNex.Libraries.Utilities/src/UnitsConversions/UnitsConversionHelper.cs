/*
 * Converts numeric values between measurement units by searching a graph of unit-to-unit factors
 * kept separately for three unit types: standard ones loaded in the static constructor, custom
 * ones and custom volatile ones. Convert tries the types in the order of _allTypes and checks
 * _cachedConversions first. On a cache miss it asks GetConverter, which walks direct, inverted and
 * chained links within one type and category. The register methods add or replace entries per type
 * and drop that type's cached results, while the Clear methods null a type's lists so Convert
 * skips it. Lookup of units by symbol uses only ForeignEquivalencies and the standard list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaNex.Libraries.Utilities.UnitsConversions.Entities;

namespace JalvaNex.Libraries.Utilities.UnitsConversions
{
    public static class UnitsConversionHelper
    {
        /// <summary>
        /// Search order for Convert when no types are passed: volatile custom entries are tried
        /// first, then custom, then standard, so a pair resolvable in an earlier type shadows the
        /// same pair in a later one.
        /// </summary>
        private readonly static UnitType[] _allTypes = new UnitType[] { UnitType.CustomVolatile, UnitType.Custom, UnitType.Standard };
        /// <summary>
        /// Per-type unit lists, where only Standard is filled at startup. A null list marks a type
        /// as having nothing registered, and Convert skips a type whose unit list or conversion
        /// list is null.
        /// </summary>
        private readonly static Dictionary<UnitType, List<BaseUnit>> _allUnits = new Dictionary<UnitType, List<BaseUnit>>() { { UnitType.Standard, null }, { UnitType.Custom, null }, { UnitType.CustomVolatile, null } };
        /// <summary>
        /// Per-type conversion edges, each taking UnitA to UnitB as value * Multiplier / Divider.
        /// The opposite direction is derived by inversion, so a pair needs to be stored only once.
        /// </summary>
        private readonly static Dictionary<UnitType, List<UnitsConversion>> _allConversions = new Dictionary<UnitType, List<UnitsConversion>>() { { UnitType.Standard, null }, { UnitType.Custom, null }, { UnitType.CustomVolatile, null } };
        /// <summary>
        /// This holds results, including misses, for every type. It is trimmed per type by the
        /// Clear methods and when a conversion is registered.
        /// </summary>
        private static List<CachedConversion> _cachedConversions = new List<CachedConversion>();

        /// <summary>
        /// Maps alternative spellings to standard units. It is read only by IsUnitKnown and
        /// GetUnitDetails, never by Convert.
        /// </summary>
        public static StandardUnitsEquivalencies ForeignEquivalencies { get; set; } = new StandardUnitsEquivalencies();

        /// <summary>
        /// Returns the stored list itself, so changes made through it affect later lookups.
        /// </summary>
        public static List<BaseUnit> StandardUnits
        {
            get
            {
                return _allUnits[UnitType.Standard];
            }
        }

        /// <summary>
        /// Null until RegisterCustomUnit is first called, and null again after ClearCustomUnits.
        /// </summary>
        public static List<BaseUnit> CustomUnits
        {
            get
            {
                return _allUnits[UnitType.Custom];
            }
        }

        /// <summary>
        /// Null until RegisterCustomVolatileUnit is first called, and null again after
        /// ClearCustomVolatileUnits.
        /// </summary>
        public static List<BaseUnit> CustomVolatileUnits
        {
            get
            {
                return _allUnits[UnitType.CustomVolatile];
            }
        }

        /// <summary>
        /// Fills only the Standard entries, so both custom types stay null until something is
        /// registered. Units are keyed by category as well as symbol, which is why "L" can sit
        /// under both Capacity and Volume without clashing.
        /// </summary>
        static UnitsConversionHelper()
        {
            _allUnits[UnitType.Standard] = new List<BaseUnit>()
            {
                #region Length
                new BaseUnit() { Category = UnitCategory.Length, Unit = "m", Name = "metro" },
                new BaseUnit() { Category = UnitCategory.Length, Unit = "km", Name = "kilómetro" },
                new BaseUnit() { Category = UnitCategory.Length, Unit = "mm", Name = "milímetro" },
                new BaseUnit() { Category = UnitCategory.Length, Unit = "cm", Name = "centímetro" },
                new BaseUnit() { Category = UnitCategory.Length, Unit = "dm", Name = "decímetro" },
                new BaseUnit() { Category = UnitCategory.Length, Unit = "mi", Name = "milha" },
                new BaseUnit() { Category = UnitCategory.Length, Unit = "ft", Name = "pé" },
                new BaseUnit() { Category = UnitCategory.Length, Unit = "in", Name = "polegada" },
                new BaseUnit() { Category = UnitCategory.Length, Unit = "yd", Name = "jarda" },
                #endregion
                #region Area
                new BaseUnit() { Category = UnitCategory.Area, Unit = "m2", Name = "metro quadrado" },
                new BaseUnit() { Category = UnitCategory.Area, Unit = "cm2", Name = "centímetro quadrado" },
                new BaseUnit() { Category = UnitCategory.Area, Unit = "dm2", Name = "decímetro quadrado" },
                new BaseUnit() { Category = UnitCategory.Area, Unit = "mm2", Name = "milímetro quadrado" },
                new BaseUnit() { Category = UnitCategory.Area, Unit = "sq ft", Name = "pé quadrado" },
                new BaseUnit() { Category = UnitCategory.Area, Unit = "sq in", Name = "polegada quadrada" },
                #endregion
                #region Weight
                new BaseUnit() { Category = UnitCategory.Weight, Unit = "t", Name = "tonelada" },
                new BaseUnit() { Category = UnitCategory.Weight, Unit = "kg", Name = "kilogramo" },
                new BaseUnit() { Category = UnitCategory.Weight, Unit = "g", Name = "grama" },
                new BaseUnit() { Category = UnitCategory.Weight, Unit = "lb", Name = "libra" },
                new BaseUnit() { Category = UnitCategory.Weight, Unit = "oz", Name = "onça" },
                #endregion
                #region Capacity
                new BaseUnit() { Category = UnitCategory.Capacity, Unit = "L", Name = "litro" },
                new BaseUnit() { Category = UnitCategory.Capacity, Unit = "dl", Name = "decilitro" },
                new BaseUnit() { Category = UnitCategory.Capacity, Unit = "ml", Name = "mililitro" },
                new BaseUnit() { Category = UnitCategory.Capacity, Unit = "gal (imp)", Name = "galão imperial" },
                new BaseUnit() { Category = UnitCategory.Capacity, Unit = "gal (US)", Name = "galão US" },
                new BaseUnit() { Category = UnitCategory.Capacity, Unit = "fl oz (imp)", Name = "onça imperial" },
                new BaseUnit() { Category = UnitCategory.Capacity, Unit = "fl oz (US)", Name = "onça US" },
                #endregion
                #region Volume
                new BaseUnit() { Category = UnitCategory.Volume, Unit = "L", Name = "litro" },
                new BaseUnit() { Category = UnitCategory.Volume, Unit = "m3", Name = "metro cúbico" },
                new BaseUnit() { Category = UnitCategory.Volume, Unit = "cm3", Name = "centímetro cúbico" },
                new BaseUnit() { Category = UnitCategory.Volume, Unit = "dm3", Name = "decímetro cúbico" },
                new BaseUnit() { Category = UnitCategory.Volume, Unit = "mm3", Name = "milímetro cúbico" },
                new BaseUnit() { Category = UnitCategory.Volume, Unit = "ft3", Name = "pé cúbico" },
                new BaseUnit() { Category = UnitCategory.Volume, Unit = "in3", Name = "polegada cúbica" },
                #endregion
            };

            // The edges form a connected graph per category rather than a full table. For example
            // in3 to dm3 is 1.638706 / 100, so 10 in3 gives 10 * 1.638706 / 100 = 0.1638706 dm3.
            _allConversions[UnitType.Standard] = new List<UnitsConversion>()
            {
                #region Length
                new UnitsConversion() { Category = UnitCategory.Length, UnitA = "km", UnitB = "m", Conversion = new Conversion() { Multiplier = 1000, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Length, UnitA = "m", UnitB = "dm", Conversion = new Conversion() { Multiplier = 10, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Length, UnitA = "m", UnitB = "cm", Conversion = new Conversion() { Multiplier = 100, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Length, UnitA = "m", UnitB = "mm", Conversion = new Conversion() { Multiplier = 1000, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Length, UnitA = "mi", UnitB = "m", Conversion = new Conversion() { Multiplier = 1609.344, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Length, UnitA = "mi", UnitB = "ft", Conversion = new Conversion() { Multiplier = 5280, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Length, UnitA = "ft", UnitB = "in", Conversion = new Conversion() { Multiplier = 12, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Length, UnitA = "yd", UnitB = "ft", Conversion = new Conversion() { Multiplier = 3, Divider = 1 }},
                #endregion
                #region Area
                new UnitsConversion() { Category = UnitCategory.Area, UnitA = "m2", UnitB = "dm2", Conversion = new Conversion() { Multiplier = 100, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Area, UnitA = "dm2", UnitB = "cm2", Conversion = new Conversion() { Multiplier = 100, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Area, UnitA = "cm2", UnitB = "mm2", Conversion = new Conversion() { Multiplier = 100, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Area, UnitA = "sq ft", UnitB = "cm2", Conversion = new Conversion() { Multiplier = 929.0304, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Area, UnitA = "sq in", UnitB = "cm2", Conversion = new Conversion() { Multiplier = 6.4516, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Area, UnitA = "sq ft", UnitB = "sq in", Conversion = new Conversion() { Multiplier = 144, Divider = 1 }},
                #endregion
                #region Weight
                new UnitsConversion() { Category = UnitCategory.Weight, UnitA = "t", UnitB = "kg", Conversion = new Conversion() { Multiplier = 1000, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Weight, UnitA = "kg", UnitB = "g", Conversion = new Conversion() { Multiplier = 1000, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Weight, UnitA = "lb", UnitB = "kg", Conversion = new Conversion() { Multiplier = 0.45359237, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Weight, UnitA = "lb", UnitB = "oz", Conversion = new Conversion() { Multiplier = 16, Divider = 1 }},
                #endregion
                #region Capacity
                new UnitsConversion() { Category = UnitCategory.Capacity, UnitA = "L", UnitB = "dl", Conversion = new Conversion() { Multiplier = 10, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Capacity, UnitA = "L", UnitB = "ml", Conversion = new Conversion() { Multiplier = 1000, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Capacity, UnitA = "gal (US)", UnitB = "L", Conversion = new Conversion() { Multiplier = 3.785412, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Capacity, UnitA = "gal (imp)", UnitB = "L", Conversion = new Conversion() { Multiplier = 4.54609, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Capacity, UnitA = "fl oz (US)", UnitB = "ml", Conversion = new Conversion() { Multiplier = 29.57353, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Capacity, UnitA = "fl oz (imp)", UnitB = "ml", Conversion = new Conversion() { Multiplier = 28.41306, Divider = 1 }},
                #endregion
                #region Volume
                new UnitsConversion() { Category = UnitCategory.Volume, UnitA = "L", UnitB = "dm3", Conversion = new Conversion() { Multiplier = 1, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Volume, UnitA = "m3", UnitB = "dm3", Conversion = new Conversion() { Multiplier = 1000, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Volume, UnitA = "dm3", UnitB = "cm3", Conversion = new Conversion() { Multiplier = 1000, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Volume, UnitA = "cm3", UnitB = "mm3", Conversion = new Conversion() { Multiplier = 1000, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Volume, UnitA = "ft3", UnitB = "dm3", Conversion = new Conversion() { Multiplier = 28.31685, Divider = 1 }},
                new UnitsConversion() { Category = UnitCategory.Volume, UnitA = "in3", UnitB = "dm3", Conversion = new Conversion() { Multiplier = 1.638706, Divider = 100 }},
                new UnitsConversion() { Category = UnitCategory.Volume, UnitA = "ft3", UnitB = "in3", Conversion = new Conversion() { Multiplier = 1728, Divider = 1 }},
                #endregion
            };
        }

        /// <summary>
        /// Besides listing the unit, the first registration makes the Custom unit list non-null,
        /// and Convert needs that before it will consult custom conversions at all.
        /// </summary>
        public static void RegisterCustomUnit(UnitCategory category, string unit, string name)
        {
            RegisterUnit(UnitType.Custom, category, unit, name);
        }

        public static void RegisterCustomVolatileUnit(UnitCategory category, string unit, string name)
        {
            RegisterUnit(UnitType.CustomVolatile, category, unit, name);
        }

        /// <summary>
        /// Custom conversions take part in Convert only once at least one custom unit exists,
        /// because a type whose unit list is null is skipped.
        /// </summary>
        public static void RegisterCustomConversion(UnitCategory category, string fromUnit, string toUnit, double multiplier, double divider)
        {
            RegisterConversion(UnitType.Custom, category, fromUnit, toUnit, multiplier, divider);
        }

        public static void RegisterCustomVolatileConversion(UnitCategory category, string fromUnit, string toUnit, double multiplier, double divider)
        {
            RegisterConversion(UnitType.CustomVolatile, category, fromUnit, toUnit, multiplier, divider);
        }

        /// <summary>
        /// Nulls both lists rather than emptying them, so Convert skips the Custom type and
        /// CustomUnits returns null. Its cached hits and misses are dropped so none of them outlive
        /// the data they came from.
        /// </summary>
        public static void ClearCustomUnits()
        {
            _allUnits[UnitType.Custom] = null;
            _allConversions[UnitType.Custom] = null;
            _cachedConversions.RemoveAll(w => w.Type == UnitType.Custom);
        }

        /// <summary>
        /// Same as ClearCustomUnits but for the volatile type, which Convert searches before all
        /// others.
        /// </summary>
        public static void ClearCustomVolatileUnits()
        {
            _allUnits[UnitType.CustomVolatile] = null;
            _allConversions[UnitType.CustomVolatile] = null;
            _cachedConversions.RemoveAll(w => w.Type== UnitType.CustomVolatile);
        }

        /// <summary>
        /// Unit strings are compared exactly, so case matters here, unlike in IsUnitKnown. Passing
        /// types limits and orders the search, and an empty array finds nothing and throws.
        /// </summary>
        public static double Convert(UnitCategory category, double value, string fromUnit, string toUnit, UnitType[] types = null)
        {
            if (types == null) types = _allTypes;
            Conversion converter = null;
            foreach (UnitType type in types)
            {
                if (_allUnits[type] == null || _allConversions[type] == null) continue;

                // There is at most one cache entry per type, category and ordered pair, because an
                // entry is added only after this lookup misses.
                var cachedConversion = _cachedConversions.SingleOrDefault(w => w.Type == type && w.Category == category && w.UnitA == fromUnit && w.UnitB == toUnit);
                if (cachedConversion != null)
                {
                    converter = cachedConversion.Conversion;
                }
                else
                {
                    // Example, ft to cm in Standard Length: there is no direct or reverse edge.
                    // The forward edge ft→in leads to a search from in that fails, since its only
                    // edge goes back to ft and that pair is already visited. The backward edge
                    // mi→ft then reaches mi→m and the direct m→cm, so the result chains ft→mi
                    // inverted, mi→m and m→cm.
                    converter = GetConverter(type, category, fromUnit, toUnit);
                    if (converter == null)
                    {
                        // The search from the target side starts with a fresh visited list and can
                        // find a path the forward search did not. Its result is inverted to point
                        // from fromUnit to toUnit.
                        var inverted = GetConverter(type, category, toUnit, fromUnit);
                        if (inverted != null) converter = inverted.Invert();
                    }
                    // Misses are cached too, with a null Conversion. A repeat lookup then reuses
                    // the null and moves on to the next type without searching again. These
                    // entries stay until the matching Clear method or a new registration removes them.
                    _cachedConversions.Add(new CachedConversion() { Type = type, Category = category, UnitA = fromUnit, UnitB = toUnit, Conversion = converter });
                }

                // Stops at the first type that yields a converter, so later types are neither
                // searched nor cached for this call.
                if (converter != null) break;
            }
            // Every searched type now holds a cached miss for this pair, so a repeat call throws
            // again without searching until a registration or Clear resets that type.
            if (converter == null) throw new Exception($"No converter found to convert from '{fromUnit}' to '{toUnit}' ({category})");
            // For example, 2 km to m with Multiplier 1000 and Divider 1 gives 2 * 1000 / 1 = 2000.
            return value * converter.Multiplier / converter.Divider;
        }

        /// <summary>
        /// Case is ignored, and only foreign equivalencies and standard units are checked, so a
        /// registered custom unit is reported as unknown.
        /// </summary>
        public static bool IsUnitKnown(string unit)
        {
            if (ForeignEquivalencies.Any(w => w.ForeignUnit.Equals(unit, StringComparison.OrdinalIgnoreCase))) return true;
            else if (StandardUnits.Any(w => w.Unit.Equals(unit, StringComparison.OrdinalIgnoreCase))) return true;
            else return false;
        }

        public static BaseUnit GetUnitDetails(string unit)
        {
            // The first foreign entry registered for the spelling, ignoring case, is taken. A
            // foreign spelling takes precedence over a standard symbol.
            var equivalency = ForeignEquivalencies.FirstOrDefault(w => w.ForeignUnit.Equals(unit, StringComparison.OrdinalIgnoreCase));
            if (equivalency != null) return equivalency.StandardUnit;
            else return StandardUnits.FirstOrDefault(w => w.Unit.Equals(unit, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Covers standard units only, leaving out custom registrations. The query runs lazily over
        /// the stored list each time it is enumerated.
        /// </summary>
        public static IEnumerable<BaseUnit> GetCategoryUnits(UnitCategory category)
        {
            return StandardUnits.Where(w => w.Category == category);
        }

        /// <summary>
        /// A unit is identified by category plus exact unit string. An earlier entry with the same
        /// pair is removed before the new one is appended, keeping one entry per pair. The cache is
        /// not touched here.
        /// </summary>
        private static void RegisterUnit(UnitType type, UnitCategory category, string unit, string name)
        {
            if (_allUnits[type] == null) _allUnits[type] = new List<BaseUnit>();
            var existing = _allUnits[type].SingleOrDefault(w => w.Category == category && w.Unit == unit);
            if (existing != null) _allUnits[type].Remove(existing);
            _allUnits[type].Add(new BaseUnit() { Category = category, Unit = unit, Name = name });
        }

        private static void RegisterConversion(UnitType type, UnitCategory category, string fromUnit, string toUnit, double multiplier, double divider)
        {
            if (_allConversions[type] == null) _allConversions[type] = new List<UnitsConversion>();
            // Category, UnitA and UnitB are matched. Registering the same unit pair again
            // replaces the earlier one; other target units are kept.
            var existing = _allConversions[type].SingleOrDefault(w => w.Category == category && w.UnitA == fromUnit && w.UnitB == toUnit);
            if (existing != null) _allConversions[type].Remove(existing);
            _allConversions[type].Add(new UnitsConversion() { Category = category, UnitA = fromUnit, UnitB = toUnit, Conversion = new Conversion() { Divider = divider, Multiplier = multiplier } });
            // Every cached result for this type is dropped, misses included, because the new edge
            // may open a path for pairs that failed before or change a chained factor. Cache
            // entries of other types stay.
            _cachedConversions.RemoveAll(w => w.Type == type);
        }

        /// <summary>
        /// Depth-first search within one type and category: first the direct edge, then the stored
        /// reverse edge inverted, then chains through neighbouring units. checkedConversions is
        /// shared by the whole recursion and records pairs in both orientations, so each pair is
        /// tried at most once per search, cycles end, and the first path found wins even if it is
        /// not the shortest. It requires _allConversions[type] to be non-null, which Convert
        /// checks.
        /// </summary>
        private static Conversion GetConverter(UnitType type, UnitCategory category, string fromUnit, string toUnit, List<CachedConversion> checkedConversions = null)
        {
            Conversion converter = null;
            // Only the outermost call creates the list. A recursive call for a pair already
            // visited in either direction returns null, which cuts cycles such as ft to in and
            // back.
            if (checkedConversions == null) checkedConversions = new List<CachedConversion>();
            else if (checkedConversions.Any(w => w.Category == category && (w.UnitA == fromUnit && w.UnitB == toUnit || w.UnitA == toUnit && w.UnitB == fromUnit))) return null;
            checkedConversions.Add(new CachedConversion() { Category = category, UnitA = fromUnit, UnitB = toUnit });
            var conversion = _allConversions[type].SingleOrDefault(w => w.Category == category && w.UnitA == fromUnit && w.UnitB == toUnit);
            if (conversion != null) converter = conversion.Conversion;
            else
            {
                checkedConversions.Add(new CachedConversion() { Category = category, UnitA = toUnit, UnitB = fromUnit });
                var reverseConversion = _allConversions[type].SingleOrDefault(w => w.Category == category && w.UnitA == toUnit && w.UnitB == fromUnit);
                if (reverseConversion != null)
                {
                    converter = reverseConversion.Conversion.Invert();
                }
                else
                {
                    // Follows edges leaving fromUnit forward: a path found from the neighbour
                    // UnitB to toUnit is combined after this edge's factor, and the first success
                    // returns at once.
                    foreach (var otherConversion in _allConversions[type].Where(w => w.Category == category && w.UnitA == fromUnit))
                    {
                        var otherConverter = GetConverter(type, category, otherConversion.UnitB, toUnit, checkedConversions);
                        if (otherConverter != null)
                        {
                            converter = otherConversion.Conversion.Combine(otherConverter);
                            return converter;
                        }
                    }
                    // Then walks edges arriving at fromUnit backwards, inverting each so it runs
                    // from fromUnit to its UnitA before combining. In the ft to cm case this is
                    // where mi→ft is taken backwards.
                    foreach (var otherConversion in _allConversions[type].Where(w => w.Category == category && w.UnitB == fromUnit))
                    {
                        var otherConverter = GetConverter(type, category, otherConversion.UnitA, toUnit, checkedConversions);
                        if (otherConverter != null)
                        {
                            converter = otherConversion.Conversion.Invert().Combine(otherConverter);
                            return converter;
                        }
                    }
                }
            }
            // Null when no path exists in this type and category.
            return converter;
        }
    }
}
