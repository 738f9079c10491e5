/*
 * Classifies a window into one of four kinds; None is the default value.
 */
namespace ExplorerSupporter
{
    enum ExplorerType
    {
        None,
        NormalWindow,
        SpecialWindow,
        System,
    }
}
