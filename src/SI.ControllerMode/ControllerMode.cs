using System.Collections.Generic;
using SI.ControllerMode.Equipment;

namespace SI.ControllerMode
{
    /// <summary>
    /// How the selected controller is reached: one bin package over the network, or package by
    /// package over a serial link.
    /// </summary>
    public enum EquipmentConnectionMode
    {
        Network,
        Serial
    }

    /// <summary>
    /// The controllers the user has selected.
    /// </summary>
    public class SelectedEquipmentManager
    {
        public EquipmentConnectionMode SelectedEquipmentConnectionMode { get; set; }
        public List<AbstractEquipment> SelectedEquipmentList { get; set; } = new List<AbstractEquipment>();
    }
}

namespace SI.ControllerMode.Equipment
{
    public abstract class AbstractEquipment
    {
        public ulong Id { get; set; }
        public string IpAddress { get; set; }
    }
}
