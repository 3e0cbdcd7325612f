/*
 * Lists the identifiers for menu buttons as a plain enum, covering campaign, mission, profile,
 * settings, store and navigation actions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Auxiliary;

namespace GodWhoIsHated
{
    public enum ButtonID
    {
        /// <summary>
        /// Null is declared first, so it equals zero and is the default of any unassigned ButtonID
        /// value.
        /// </summary>
        Null, 
        Campaign,
        LoadProfile,
        Settings,
        Quit,
        Return,
        SetResolution,
        Mission1,
        Mission2,
        Mission3,
        Mission4,
        Mission5,
        ToggleFullScreen,
        SaveProfile,
        StartMission,
        ReturnToCampaignMenu,
        ReturnToMainMenu,
        ChooseProfile,
        ProceedToStore,
        SetScrollSpeed,
        ProceedToGame,
        VictoryCertificate,
        ContinueGame,
    }
}
