/*
 * Hora and Minuto are plain ints; nothing here limits them to 0–23 or 0–59.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("5AC42C8A-DF56-4E32-8ED7-DCA12CA3D60B")]
    public struct SHorarioEnvioTotais
    {
        public int Codigo;
        public int Hora;
        public int Minuto;
    }
}
