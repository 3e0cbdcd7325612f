using Auxiliary;

namespace GodWhoIsHated
{
    /// <summary>
    /// The game's own names of phases, cast to the GamePhaseID of the same screen.
    /// </summary>
    public enum GodGamePhaseID
    {
        VictoryCertificate = (int)GamePhaseID.VICTORY_CERTIFICATE,
        GodStore = (int)GamePhaseID.GODS_STORE
    }
}
