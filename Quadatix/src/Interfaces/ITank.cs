/*
 * Declares a plain .NET interface for one tank's settings. Apart from the Booleans Enabled and
 * AferNozzle, the String Name and the ETankTypes TankType, every member is an Int32, except
 * Degrees, which is a single-precision float. Addr and SerialNumber have the same int types as in
 * IEnvironmentSensor.
 */
using System;
using Quadatix.Enumeracoes;

namespace Quadatix.Interfaces
{
    public interface ITank
    {
        int Addr { get; set; }
        int SerialNumber { get; set; }
        Boolean Enabled { get; set; }
        Int32 FuelType { get; set; }
        Int32 Capacity { get; set; }
        ETankTypes TankType { get; set; }
        Int32 Diameter { get; set; }
        Int32 Length { get; set; }
        Boolean AferNozzle { get; set; }
        Int32 AferProduct { get; set; }
        Int32 AferWater { get; set; }
        Int32 OffsetZero { get; set; }
        Int32 SensorDistance { get; set; }
        Single Degrees { get; set; }
        Int32 AlarmeBaixo { get; set; }
        Int32 AlarmeMinimo { get; set; }
        Int32 AlarmeAlto { get; set; }
        Int32 WaterLevelAlarm { get; set; }
        String Name { get; set; }

    }
}
