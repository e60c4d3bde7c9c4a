/*
 * Stores naming data for each device: its serial number, its alias and, for each channel, the unit
 * its readings are shown in. ChannelUnit pairs a chosen unit with the units it can switch to. It
 * raises change notifications when the selection changes, and DeviceAlias groups these channel
 * entries under one device.
 */
using System.Collections.Generic;

namespace CalvaRa
{
    public class ChannelUnit : MTCommon.NotifyPropertyChangedBase
    {
        private string channelName;
        public string ChannelName
        {
            get { return channelName; }
            set { channelName = value; }
        }

        private List<VelleNix.Units.Unit> units;

        private VelleNix.Units.Unit selectedUnit;
        /// <summary>
        /// Only this property and ChannelName are left for XML serialization. Setting it turns the
        /// base into a unit and fills the list of choices from that unit's conversions only on the
        /// first set, so later sets keep the first list.
        /// </summary>
        public VelleNix.Units.UnitBase DisplayUnit
        {
            get { return SelectedUnit.Base; }
            set
            {
                selectedUnit = VelleNix.Units.Unit.GetUnitFromBase(value);

                if (units == null)
                {
                    units = new List<VelleNix.Units.Unit>(selectedUnit.AllConversions);
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string PreferredUnit
        {
            get { return selectedUnit.Label; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public List<VelleNix.Units.Unit> Units
        {
            get { return units; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public VelleNix.Units.Unit SelectedUnit
        {
            get { return selectedUnit; }
            // Unlike the DisplayUnit setter, this raises notifications for the label and the list
            // as well as for the selection.
            set
            {
                selectedUnit = value;
                OnPropertyChanged("PreferredUnit");
                OnPropertyChanged("Units");
                OnPropertyChanged("SelectedUnit");
            }
        }
    }

    public class DeviceAlias
    {
        private string serialNumber;
        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        private string alias;
        public string Alias
        {
            get { return alias; }
            set { alias = value; }
        }

        private List<ChannelUnit> channelUnits;
        public List<ChannelUnit> ChannelUnits
        {
            get { return channelUnits; }
            set { channelUnits = value; }
        }

        public DeviceAlias Clone()
        {
            DeviceAlias tempAS = new DeviceAlias();
            tempAS.SerialNumber = this.SerialNumber;
            tempAS.Alias = this.Alias;
            // The copy refers to the same channel list, so edits to its channel units also show in
            // the original.
            tempAS.ChannelUnits = this.ChannelUnits;
            return tempAS;
        }

        public override string ToString()
        {
            // For example, serial 123 and alias Lab give "123 : Lab".
            return SerialNumber + " : " + Alias;
        }
    }
}
