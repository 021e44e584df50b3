using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    /// <summary>
    /// Identifier names contain accented characters, which COM clients must be able to use.
    /// </summary>
    [Guid("A2B4A93E-2F15-4B79-8294-01B12B0D7A65")]
    public struct IFid 
    {
        public bool Value;
        public string Código;
        public string Endereço;
        public string Dia;
        public string Hora;
        public string Minuto;
        public string Mes;
        public int Registro;
        public bool Status;
        public string StFull;
    }
}
