/*
 * Enum whose NoType is 0, the value any unset ETankTypes field holds.
 */
namespace Quadatix.Enumeracoes
{
    public enum ETankTypes
    {
        NoType = 0,
        HorizontalLeveled = 1,
        HorizontalLeaned = 2,
        VerticalLeveled = 3

    }
}
