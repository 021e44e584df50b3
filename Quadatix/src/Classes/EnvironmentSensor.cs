using System;
using Quadatix.Interfaces;

namespace Quadatix.Classes
{
    /// <summary>
    /// Settings of one environment sensor, as GetEnvironmentSensorConfig reads them and
    /// SetEnvironmentSensorConfig writes them.
    /// </summary>
    public class EnvironmentSensor : IEnvironmentSensor
    {
        public int Addr { get; set; }
        public string Name { get; set; }
        public int SerialNumber { get; set; }
        public Int16 Canal { get; set; }

        public EnvironmentSensor()
        {
            Name = string.Empty;
        }
    }
}
