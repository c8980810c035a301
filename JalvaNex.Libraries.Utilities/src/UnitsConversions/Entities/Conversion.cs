namespace JalvaNex.Libraries.Utilities.UnitsConversions.Entities
{
    /// <summary>
    /// Turns a value of one unit into another as value * Multiplier / Divider.
    /// </summary>
    public class Conversion
    {
        public double Multiplier { get; set; }
        public double Divider { get; set; }

        /// <summary>
        /// The conversion of the opposite direction.
        /// </summary>
        public Conversion Invert()
        {
            return new Conversion() { Multiplier = Divider, Divider = Multiplier };
        }

        /// <summary>
        /// This conversion followed by <paramref name="next"/>.
        /// </summary>
        public Conversion Combine(Conversion next)
        {
            return new Conversion() { Multiplier = Multiplier * next.Multiplier, Divider = Divider * next.Divider };
        }
    }
}
