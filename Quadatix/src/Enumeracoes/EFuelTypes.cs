namespace Quadatix.Enumeracoes
{
    /// <summary>
    /// Enuméracao de tipos de combustíveis, dos quais o QUADATIX dá suporte
    /// </summary>
    public enum EFuelTypes
    {
        /// <summary>
        /// Zero is the default of an unset EFuelTypes field, so an unset fuel type reads as NoFuel.
        /// </summary>
        NoFuel = 0,
        DieselComum = 1,
        DieselS10 = 2,
        DieselAditivado = 3,
        GasolinaComum = 4,
        GasolinaAditivada = 5,
        EtanolComum = 6,
        EtanolAditivado = 7,
        Arla32 = 8,
        NaoEstocavel = 9
    }
}
