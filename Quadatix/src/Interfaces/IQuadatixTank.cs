/*
 * Declares a dual COM interface with a SERVIDOR string and a PORTA. PORTA is a C# long, so COM
 * clients see a 64-bit value.
 */
using System;
using System.Runtime.InteropServices;
using Quadatix.Enumeracoes;

namespace Quadatix.Interfaces
{
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [Guid("66BE05EE-69D3-47C2-83BC-B4707DA2077B")]
    public interface IQuadatixTank
    {        
        long PORTA { get; set; }
        string SERVIDOR { get; set; }
    }
}
