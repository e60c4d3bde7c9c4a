// Stand-in for the device SDK: measurement units and their conversions.
using System.Collections.Generic;
using System.Linq;

namespace VelleNix.Units
{
    /// <summary>
    /// The units a channel can measure or show in; kept by name in the program's alias file.
    /// </summary>
    public enum UnitBase
    {
        Celsius,
        Fahrenheit,
        Kelvin,
        RelativeHumidity
    }

    /// <summary>
    /// A unit of one quantity. A value converts to the quantity's reference unit as
    /// value * scale + offset (kelvin for temperature, %RH for humidity).
    /// </summary>
    public sealed class Unit
    {
        private static readonly Unit[] all =
        {
            new Unit(UnitBase.Celsius, "°C", "Temperature", 1.0, 273.15),
            new Unit(UnitBase.Fahrenheit, "°F", "Temperature", 5.0 / 9.0, 459.67 * 5.0 / 9.0),
            new Unit(UnitBase.Kelvin, "K", "Temperature", 1.0, 0.0),
            new Unit(UnitBase.RelativeHumidity, "%RH", "Humidity", 1.0, 0.0)
        };

        private readonly UnitBase unitBase;
        private readonly string label;
        private readonly string quantity;
        private readonly double scale;
        private readonly double offset;

        private Unit(UnitBase unitBase, string label, string quantity, double scale, double offset)
        {
            this.unitBase = unitBase;
            this.label = label;
            this.quantity = quantity;
            this.scale = scale;
            this.offset = offset;
        }

        public static Unit GetUnitFromBase(UnitBase unitBase)
        {
            return all.First(unit => unit.unitBase == unitBase);
        }

        public UnitBase Base
        {
            get { return unitBase; }
        }

        public string Label
        {
            get { return label; }
        }

        /// <summary>
        /// Every unit of the same quantity, this one included.
        /// </summary>
        public IEnumerable<Unit> AllConversions
        {
            get { return all.Where(unit => unit.quantity == quantity).ToList(); }
        }

        /// <summary>
        /// The value in the target unit, or null when the target measures another quantity.
        /// </summary>
        public double? Convert(double value, Unit target)
        {
            if (target == null || target.quantity != quantity)
                return null;
            return (value * scale + offset - target.offset) / target.scale;
        }

        public override string ToString()
        {
            return label;
        }
    }
}
