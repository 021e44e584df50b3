/*
 * Declares a plain .NET interface with two Int16 settings, Protocolo and Canal, and a Boolean
 * Erro.
 */
using System;
using Quadatix.Enumeracoes;

namespace Quadatix.Interfaces
{
    public interface IConfigQuadatixTank
    {
        Int16 Protocolo { get; set; }
        Int16 Canal { get; set; }
        Boolean Erro { get; set; }
    }
}
