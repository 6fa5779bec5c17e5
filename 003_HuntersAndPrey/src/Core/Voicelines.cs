/*
 * Lists the line types passed to Voice.Play: five general ones first, then values named after a
 * single character that only some overrides handle.
 */
namespace HuntersAndPrey.Core
{
    public enum Voicelines
    {
        DeathScream,
        BattleScream,
        Grunting,
        HeroicLine,
        Victory,
        
        IrisGandalf,
        IrisOnwards,
        IrisPriestess,
        IrisMoon,
        
        GarvovexHuh,
        
        GarvotoWanderer,

        LansanixSwiftShadows,
        LansanixFerociousKitty,
        LansanixOwO
    }
}
