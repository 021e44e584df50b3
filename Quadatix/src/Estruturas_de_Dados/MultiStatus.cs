/*
 * Wraps a StOptions array, which is null until assigned.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("EE66AB9A-E126-4080-B6EB-AF1A884A7389")]
    public struct MultiStatus
    {
        public Quadatix.Enumeracoes.StOptions[] Status;
    }
}
