namespace Auxiliary
{
    /// <summary>
    /// Identifies the screens (phases) of the game. The second block names the same screens under
    /// the names that the phases pass, so each pair is one value.
    /// </summary>
    public enum GamePhaseID
    {
        MAIN_MENU,
        IG_SETTINGS,
        CAMPAIGN_MENU,
        LOAD_GODS_SKETCHBOOK_PAGE,
        SAVE_GODS_SKETCHBOOK_PAGE,
        INTRO_STORY,
        GODS_STORE,
        IN_GAME,
        OUTRO_STORY,
        DEFEAT_SCREEN,
        VICTORY_CERTIFICATE,

        MainMenu = MAIN_MENU,
        SettingsMenu = IG_SETTINGS,
        CampaignMenu = CAMPAIGN_MENU,
        LoadGameMenu = LOAD_GODS_SKETCHBOOK_PAGE,
        SaveGameMenu = SAVE_GODS_SKETCHBOOK_PAGE,
        Briefing = INTRO_STORY,
        StoreBuildPhase = GODS_STORE,
        InGame = IN_GAME,
        YouWon = OUTRO_STORY,
        YouLost = DEFEAT_SCREEN,
        DefeatScreen = DEFEAT_SCREEN
    }
}
