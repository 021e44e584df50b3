/*
 * Three-state enum whose members take the values 0, 1 and 2 in declaration order.
 */
namespace Quadatix.Enumeracoes
{
    public enum ELeitorStatus
    {
        SemLeitorConfigurado,
        SemComunicacao,
        ComunicacaoOk,
    }
}
