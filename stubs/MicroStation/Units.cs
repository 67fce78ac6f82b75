// Stand-in for MicroStation: units, precision and the model settings (ModelInfo) of
// Bentley.DgnPlatformNET, with only the members that the add-in calls.
using System;
using System.Linq;

namespace Bentley.DgnPlatformNET
{
    public enum UnitSystem
    {
        English,
        Metric
    }

    public enum UnitBase
    {
        Meter
    }

    public enum DgnUnitFormat
    {
        MU,
        MUSU,
        MUSUPU
    }

    public enum PrecisionFormat
    {
        DecimalWhole,
        DecimalOnePlace,
        DecimalTwoPlaces,
        DecimalThreePlaces,
        DecimalFourPlaces,
        DecimalFivePlaces,
        DecimalSixPlaces,
        DecimalSevenPlaces,
        DecimalEightPlaces,
        FractionalHalf,
        FractionalQuarter,
        FractionalEighth,
        FractionalSixteenth,
        Fractional1_Over_32,
        Fractional1_Over_64,
        Fractional1_Over_128,
        Fractional1_Over_256,
        ScientificOnePlace,
        ScientificTwoPlaces,
        ScientificThreePlaces,
        ScientificFourPlaces,
        ScientificFivePlaces,
        ScientificSixPlaces,
        ScientificSevenPlaces,
        ScientificEightPlaces,
        Decimal4Places = DecimalFourPlaces
    }

    /// <summary>
    /// A unit of length: its plural and singular names, its label, its unit system and its size
    /// in meters. Every call of BuildUnitListForUI hands out new objects, so SetLabel changes only
    /// the object it is called on.
    /// </summary>
    public class UnitDefinition
    {
        private static readonly UnitDefinition[] s_table =
        {
            new UnitDefinition("Meters", "Meter", "m", UnitSystem.Metric, 1.0),
            new UnitDefinition("Millimeters", "Millimeter", "mm", UnitSystem.Metric, 0.001),
            new UnitDefinition("Centimeters", "Centimeter", "cm", UnitSystem.Metric, 0.01),
            new UnitDefinition("Kilometers", "Kilometer", "km", UnitSystem.Metric, 1000.0),
            new UnitDefinition("International Feet", "International Foot", "ft", UnitSystem.English, 0.3048),
            new UnitDefinition("International Inches", "International Inch", "in", UnitSystem.English, 0.0254),
            new UnitDefinition("US Survey Feet", "US Survey Foot", "sft", UnitSystem.English, 1200.0 / 3937.0),
            new UnitDefinition("Miles", "Mile", "mi", UnitSystem.English, 1609.344)
        };

        private readonly string m_plural;
        private readonly string m_singular;

        private UnitDefinition(string plural, string singular, string label, UnitSystem system, double meters)
        {
            m_plural = plural;
            m_singular = singular;
            Label = label;
            UnitSystem = system;
            MetersPerUnit = meters;
        }

        public string Label { get; private set; }
        public UnitSystem UnitSystem { get; }
        internal double MetersPerUnit { get; }

        /// <summary>
        /// True gives the singular name, false the plural one.
        /// </summary>
        public string GetName(bool abbrevName, bool useDescription)
        {
            return abbrevName ? m_singular : m_plural;
        }

        public void SetLabel(string label)
        {
            Label = label;
        }

        /// <summary>
        /// Every unit of the table; the stand-in's units are all based on the meter, and the
        /// other arguments select nothing.
        /// </summary>
        public static UnitListItem[] BuildUnitListForUI(UnitDefinition masterUnit, UnitDefinition subUnit, UnitBase unitBase, bool arg4, bool arg5, bool arg6)
        {
            return s_table.Select(x => new UnitListItem { m_name = x.m_plural, m_unitDef = x.Copy() }).ToArray();
        }

        internal UnitDefinition Copy()
        {
            return (UnitDefinition)MemberwiseClone();
        }

        /// <summary>
        /// The unit of the table with this plural name, carrying the given label.
        /// </summary>
        internal static UnitDefinition FromName(string plural, string label)
        {
            UnitDefinition unit = s_table.FirstOrDefault(x => x.m_plural == plural);
            if (unit == null)
                throw new FormatException("Unknown unit: " + plural);
            unit = unit.Copy();
            unit.Label = label;
            return unit;
        }
    }

    public class UnitListItem
    {
        public string m_name;
        public UnitDefinition m_unitDef;
    }

    /// <summary>
    /// A model's unit settings. The model hands out copies; SetModelInfo stores one back.
    /// </summary>
    public class ModelInfo
    {
        internal UnitDefinition StorageUnit;
        internal UnitDefinition MasterUnit;
        internal UnitDefinition SubUnit;

        public double UorPerStorage { get; private set; }
        public double SolidExtent { get; set; }
        public DgnUnitFormat LinearUnitMode { get; set; }
        public PrecisionFormat LinearPrecision { get; set; }

        public double UorPerMeter
        {
            get { return UorPerStorage / StorageUnit.MetersPerUnit; }
        }

        public UnitDefinition GetStorageUnit()
        {
            return StorageUnit;
        }

        public UnitDefinition GetMasterUnit()
        {
            return MasterUnit;
        }

        public UnitDefinition GetSubUnit()
        {
            return SubUnit;
        }

        public void SetStorageUnit(UnitDefinition unit, double uorPerStorage)
        {
            StorageUnit = unit.Copy();
            UorPerStorage = uorPerStorage;
        }

        public void SetWorkingUnits(UnitDefinition master, UnitDefinition sub)
        {
            MasterUnit = master.Copy();
            SubUnit = sub.Copy();
        }

        internal ModelInfo Copy()
        {
            ModelInfo copy = (ModelInfo)MemberwiseClone();
            copy.StorageUnit = StorageUnit.Copy();
            copy.MasterUnit = MasterUnit.Copy();
            copy.SubUnit = SubUnit.Copy();
            return copy;
        }
    }
}
