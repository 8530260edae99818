/*
 * Eleven environment values, from Local through Production and named variants, ending with
 * ArbitraryUrl.
 */
namespace LanvoTro.UI
{
    public enum SelnoRixEnvironment
    {
        Local,
        DevInt,
        Qa,
        Training,
        Stage,
        Production,
        MbSelnoRix,
        MSquared,
        Castaways,
        Alpha,
        ArbitraryUrl
    }
}
