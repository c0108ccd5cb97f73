/*
 * Island kinds, numbered 0 to 11 in order: ten sandbank variants and two container variants.
 */
namespace DefaultNamespace.Survival.Islands.Data
{
    public enum IslandTypes
    {
        Sandbank,
        Sandbank2,
        Sandbank3,
        Sandbank4,
        Sandbank5,
        Sandbank6,
        Sandbank7,
        Sandbank8,
        Sandbank9,
        Sandbank10,
        Container2,
        Container3
    }
}
