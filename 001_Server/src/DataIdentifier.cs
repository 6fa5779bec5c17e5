/*
 * Lists the segment types. Each value travels as a four-byte integer, and zero (Null) ends the
 * reading of a frame's segments.
 */
namespace Server
{   
    //Data ids of the datagram segments
    public enum DataIdentifier
    {
        Null,
        Identifier,
        Counter,
        Login,
        AcceptLogin,
        ForeignLogin,
        Logout,
        ForeignLogout,
        Position,
        Projectile,
        ArrowKill,
        Headshot,
        PlayerFlip,
        GamemodeInfo,
        Gamestart,
        Spawnposition,
        SweetVictory,
        Voicepack
    }
}
