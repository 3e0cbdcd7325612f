/*
 * Checks the rules under the jobs: each phase ID opens the right screen, menus keep one song
 * playing, victory and defeat fire once, and the tower holds its charge until a set time.
 */
using System;
using Auxiliary;
using GodWhoIsHated;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace GodWhoIsHated.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    public class RuleTests : GameTest
    {
        [Theory]
        [InlineData(GamePhaseID.MainMenu, typeof(MenuGamePhase))]
        [InlineData(GamePhaseID.SettingsMenu, typeof(SettingsGamePhase))]
        [InlineData(GamePhaseID.CampaignMenu, typeof(CampaignMenuPhase))]
        [InlineData(GamePhaseID.LoadGameMenu, typeof(LoadSaveProfilePhase))]
        [InlineData(GamePhaseID.SaveGameMenu, typeof(LoadSaveProfilePhase))]
        [InlineData(GamePhaseID.Briefing, typeof(IntroStoryPhase))]
        [InlineData(GamePhaseID.StoreBuildPhase, typeof(GodStorePhase))]
        [InlineData(GamePhaseID.InGame, typeof(InGamePhase))]
        [InlineData(GamePhaseID.YouWon, typeof(IntroStoryPhase))]
        [InlineData(GamePhaseID.YouLost, typeof(DefeatScreenPhase))]
        [InlineData((GamePhaseID)GodGamePhaseID.VictoryCertificate, typeof(VictoryCertificatePhase))]
        public void Doors_OpenTheScreenThatWasAskedFor(GamePhaseID id, Type screen) => Run(() =>
        {
            MainMenu();
            // A level is set so that the briefing and mission screens have one to show.
            Game.CurrentLevelID = 1;
            ((GodGamePhase)Root.CurrentPhase).ActivateDoorsClose(id);
            Settle();
            Assert.IsType(screen, Root.CurrentPhase);
            // One class serves two IDs; its flag tells the load page from the save page, and the
            // briefing from the outro.
            if (Root.CurrentPhase is LoadSaveProfilePhase profiles)
                Assert.Equal(id == GamePhaseID.SAVE_GODS_SKETCHBOOK_PAGE, profiles.IsSavePhase);
            if (Root.CurrentPhase is IntroStoryPhase story)
                Assert.Equal(id == GamePhaseID.OUTRO_STORY, story.IsOutro);
        });

        [Fact]
        public void Music_MenusKeepOneSongPlaying() => Run(() =>
        {
            MainMenu();
            int changes = 0;
            // Any stop, pause or restart of the music would raise MediaStateChanged; zero changes
            // across three menu screens means the song played on.
            EventHandler<EventArgs> count = (s, e) => changes++;
            MediaPlayer.MediaStateChanged += count;
            Click(800, 455);
            Click(800, 350);
            Click(800, 570);
            MediaPlayer.MediaStateChanged -= count;
            Assert.IsType<CampaignMenuPhase>(Root.CurrentPhase);
            Assert.Equal(0, changes);
            Assert.Same(Game.songMenu, MediaPlayer.Queue.ActiveSong);
        });

        [Fact]
        public void Victory_UnlocksOnlyFromTheHighestLevelPaysForLevel4AndFiresOnce() => Run(() =>
        {
            InGamePhase replay = Mission(1);
            // Winning level 1 while level 3 is already open leaves the maximum at 3; only the
            // highest level reached unlocks another.
            Game.Player.MaximumLevelAccessible = 3;
            Win(replay);
            Assert.Equal(3, Game.Player.MaximumLevelAccessible);

            InGamePhase m = Mission(4);
            int gold = Game.Player.Gold;
            m.Level.SecondsRemaining = 0;
            // Two frames after time runs out must pay the level 4 reward of 80000 exactly once and
            // open level 5.
            Frame();
            Frame();
            Assert.Equal(5, Game.Player.MaximumLevelAccessible);
            Assert.Equal(gold + 80000, Game.Player.Gold);
        });

        [Fact]
        public void Defeat_FiresOnceAndNotOverAWonMission() => Run(() =>
        {
            InGamePhase m = Mission(1);
            m.Level.GodHP = 0;
            Frame();
            // A second frame must not push the end time back.
            DateTime end = m.EndGameWhen;
            Frame();
            Assert.Equal(end, m.EndGameWhen);

            m = Mission(1);
            m.Level.SecondsRemaining = 0;
            Frame();
            // Once the mission is won, losing all HP no longer makes it a defeat.
            m.Level.GodHP = 0;
            Frame();
            Assert.False(m.IsDefeat);
        });

        [Fact]
        public void Tower_HoldsItsChargeThenFiresItAllAtTheSunAtTheTimedMark() => Run(() =>
        {
            InGamePhase m = Mission(1);
            // With 0.4 charge the sun stays at full HP over ten ticks, because the tower has not
            // fired.
            m.Level.TowerPower = 0.4f;
            for (int i = 0; i < 10; i++)
            {
                m.NextTickWhen = DateTime.MinValue;
                Frame();
            }
            Assert.Equal(1f, m.Level.GodHP);

            // Starting from 69 % of the time limit left, within 40 ticks the tower fires once; its
            // whole 0.4 charge takes the sun from 1 to 0.6 and empties the tower.
            m.Level.SecondsRemaining = 0.69f * m.Level.TimeLimit;
            for (int i = 0; i < 40; i++)
            {
                m.NextTickWhen = DateTime.MinValue;
                Frame();
            }
            Assert.Equal(1, m.Level.FireNumber);
            Assert.Equal(0.6f, m.Level.GodHP, 3);
            Assert.Equal(0f, m.Level.TowerPower, 3);
        });
    }
}
