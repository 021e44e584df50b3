/*
 * Both fields are strings, so Encerrante is kept as unparsed text.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("C6993AAA-32B5-42ED-B0E0-D8FD515E28CA")]
    public struct stEncerrante
    {
        public string Bico;
        public string Encerrante;
    }
}
