/*
 * Declares a dual interface with two int properties. Having no ComVisible attribute, its COM
 * visibility follows the assembly-level setting.
 */
using System;
using System.Runtime.InteropServices;
using Quadatix.Enumeracoes;

namespace Quadatix.Interfaces
{
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("50BF5266-B1AA-4257-9D94-D477F9D39CEE")]
    public interface ILeitorDeCartao
    {
        int IDCPU { get; set; }

        int PortaCPU { get; set; }

    }
}
