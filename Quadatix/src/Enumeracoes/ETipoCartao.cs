using System;
using System.Runtime.InteropServices;

namespace Quadatix.Enumeracoes
{
    [Guid("48788DB3-C5EE-4B82-9AD4-0EE5F4C0D1BE")]
    public enum ETipoCartao
    {
        Funcionario = 'f',
        Cliente = 'c',
        Motorista = 'm',
        Veiculo = 'v',
        Desconto = 'd',
        TODOS = 'T'
    }
}
