/*
 * Declares a plain .NET interface of sensor properties, with Canal an Int16 as in
 * IConfigQuadatixTank.
 */
using System;

namespace Quadatix.Interfaces
{
    public interface IEnvironmentSensor
    {
        int Addr { get; set; }
        string Name { get; set; }
        int SerialNumber { get; set; }
        Int16 Canal { get; set; }
    }
}
