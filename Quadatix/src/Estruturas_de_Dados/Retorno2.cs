/*
 * Same shape as Retorno, but a distinct type with its own Guid.
 */
using System;
using System.Runtime.InteropServices;

namespace Quadatix.Estruturas_de_Dados
{
    [Guid("AB710193-F838-40B6-AC70-11A63D9D0DBA")]
    public struct Retorno2
    {
        public string Value ;
    }
}
