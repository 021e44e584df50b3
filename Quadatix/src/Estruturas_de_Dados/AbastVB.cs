/*
 * Holds the same thirteen fields and types as abast, declared in a different order with registro
 * and the bools first, so code copying between the two must map fields by name, not position.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("46ECCEA4-6458-4EFD-B46B-EA74D2EF8402")]
    public struct AbastVB
    {
        public int registro;
        public bool value;
        public bool integridade;
        public bool checksum;
        public double encerrante;
        public double total_dinheiro;
        public double total_litros;
        public double PU;
        public string tempo;
        public string canal;
        public string data;
        public string hora;
        public string st_full;
        
    }
}
