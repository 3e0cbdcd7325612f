/*
 * Plays each job through the shared game as a player would, by clicking at screen positions of the
 * 1024×768 layout and by pressing keys, then checks the resulting phase, player and files. Every
 * test runs on the game thread through Run. Because the game and its player are shared, each test
 * starts from the main menu or a restart, and tests that change settings or files put them back so
 * later tests see the defaults. Campaign rows sit at y = 265 + 60 × level, store rows at y = 240 +
 * 80 × row, and the click at 510, 722 moves on to the next screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using Auxiliary;
using GodWhoIsHated;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace GodWhoIsHated.Tests
{
    /// <summary>
    /// One test for each job that a player can do, driven by mouse and keyboard from the main menu.
    /// </summary>
    public class JobTests : GameTest
    {
        /// <summary>
        /// Saved files land under the config folder that the harness points XDG_CONFIG_HOME at.
        /// </summary>
        static string SaveFile(string name) => Path.Combine(SaveRoot, "config\\God, who is hated 2\\" + name);

        [Fact]
        public void Start_OpensTheMainMenuWithItsMusic() => Run(() =>
        {
            // Restart reruns LoadContent, which is expected to open the menu and start its song.
            Game.Restart();
            Frame();
            Assert.Equal(new Rectangle(0, 0, 1024, 768), Root.ScreenRectangle);
            Assert.IsType<MenuGamePhase>(Root.CurrentPhase);
            Assert.Same(Game.songMenu, MediaPlayer.Queue.ActiveSong);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
        });

        [Fact]
        public void Campaign_StartsANewPlayer() => Run(() =>
        {
            MainMenu();
            // Gold is set to a non-default value so the test can see the campaign start reset it
            // to 5000.
            Game.Player.Gold = 1;
            Click(800, 455);
            Assert.IsType<CampaignMenuPhase>(Root.CurrentPhase);
            Assert.Equal(5000, Game.Player.Gold);
            Assert.Equal(1, Game.Player.MaximumLevelAccessible);
            Assert.All(Game.Player.Powers.Values, p => Assert.Equal(0, p.Amount));
        });

        [Fact]
        public void ContinuePreviousGame_TakesTheAutosaveAfterARestart() => Run(() =>
        {
            Game.Player = new PlayerObject { Gold = 1234 };
            // Slot 7 is the autosave; the click at 800, 375 is expected to load it after the
            // restart.
            Game.SaveProfile(7);
            Game.Player = new PlayerObject();
            Game.Restart();
            Frame();
            Click(800, 375);
            Assert.IsType<CampaignMenuPhase>(Root.CurrentPhase);
            Assert.Equal(1234, Game.Player.Gold);
        });

        [Fact]
        public void Quit_EndsTheProgram() => Run(() =>
        {
            MainMenu();
            // _shouldExit is a private field of the framework's Game; it is reset afterwards so
            // the shared game keeps running for later tests.
            FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);
            Click(800, 695);
            Assert.True((bool)shouldExit.GetValue(Game));
            shouldExit.SetValue(Game, false);
        });

        [Fact]
        public void Settings_ResizeAndFullScreenAreSavedAndAppliedAtTheNextStart() => Run(() =>
        {
            MainMenu();
            Click(800, 615);
            Assert.IsType<SettingsGamePhase>(Root.CurrentPhase);
            // The click at 160, 270 is expected to pick this first listed size.
            Resolution res = Functions.GetAllResolutions()[0];
            Click(160, 270);
            Assert.Equal(new Point(res.Width, res.Height), Root.ScreenRectangle.Size);
            Click(480, 320);
            Assert.True(Root.IsFullscreen);
            SettingsStruct saved;
            using (FileStream fs = File.OpenRead(SaveFile("Settings.dat")))
                saved = (SettingsStruct)new BinaryFormatter().Deserialize(fs);
            // The file records the chosen size and full screen, and sets IsCreatedManually.
            Assert.Equal((res.Width, res.Height, true, true), (saved.Width, saved.Height, saved.Fullscreen, saved.IsCreatedManually));
            Click(Root.ScreenWidth - 250, 570);
            Assert.IsType<MenuGamePhase>(Root.CurrentPhase);

            // Full screen is turned off first, so a true after Restart can only come from the
            // saved file.
            Root.IsFullscreen = false;
            Game.Restart();
            Assert.Equal(new Point(res.Width, res.Height), Root.ScreenRectangle.Size);
            Assert.True(Root.IsFullscreen);

            // Alt+Enter, passed through the game's own Update, is expected to leave full screen.
            Root.Keyboard_NewState = new KeyboardState(Keys.LeftAlt, Keys.Enter);
            Game.UpdateFrame();
            Assert.False(Root.IsFullscreen);

            // Removing the file and going back to 1024×768 lets later restarts start windowed at
            // the default size.
            File.Delete(SaveFile("Settings.dat"));
            Root.SetResolution(1024, 768);
        });

        [Fact]
        public void LoadProfile_ShowsTheSlotsAndLoadsTheChosenOne() => Run(() =>
        {
            Game.Player = new PlayerObject { Gold = 4321, MaximumLevelAccessible = 2 };
            Game.SaveProfile(2);
            MainMenu();
            Click(800, 535);
            LoadSaveProfilePhase phase = Assert.IsType<LoadSaveProfilePhase>(Root.CurrentPhase);
            Assert.True(phase.IsLoadPhase);
            Assert.Equal("Level 2 (gold: 4321)", Game.Profiles[2].ToString());
            Click(250, 430);
            Assert.IsType<CampaignMenuPhase>(Root.CurrentPhase);
            Assert.Equal(4321, Game.Player.Gold);
            Assert.Equal(2, Game.ActiveProfileID);
        });

        [Fact]
        public void SaveProfile_WritesTheSlotThatIsReadAfterARestart() => Run(() =>
        {
            MainMenu();
            Click(800, 455);
            Game.Player.Gold = 777;
            Click(800, 460);
            Assert.True(Assert.IsType<LoadSaveProfilePhase>(Root.CurrentPhase).IsSavePhase);
            // After saving, the page returns to the campaign menu; the restart rereads the slots
            // from disk, so Profiles[4] shows that the file was written.
            Click(250, 510);
            Assert.IsType<CampaignMenuPhase>(Root.CurrentPhase);
            Game.Restart();
            Assert.Equal(777, Game.Profiles[4].Gold);
        });

        [Fact]
        public void CampaignMenu_ListsTheMissionsReachedAndOpensTheBriefing() => Run(() =>
        {
            MainMenu();
            Click(800, 455);
            Game.Player.MaximumLevelAccessible = 3;
            // With three levels reached, the level 4 row (265 + 60 × 4 = 505) does nothing, while
            // the level 3 row at 445 opens its briefing.
            Click(200, 505);
            Assert.IsType<CampaignMenuPhase>(Root.CurrentPhase);
            Click(200, 445);
            Assert.False(Assert.IsType<IntroStoryPhase>(Root.CurrentPhase).IsOutro);
            Assert.Equal(3, Game.CurrentLevelID);
        });

        [Fact]
        public void Briefing_ScrollsAtTheChosenSpeedAndLeadsToTheStoreOrBack() => Run(() =>
        {
            MainMenu();
            Click(800, 455);
            Click(200, 325);
            IntroStoryPhase story = (IntroStoryPhase)Root.CurrentPhase;
            // Each pair is a speed button's y and the change in TextureTopY it gives per frame; a
            // step of 0 stops the scroll.
            foreach ((int y, float step) in new[] { (728, -0.75f), (608, 0.5f), (648, 0f), (688, -0.25f) })
            {
                Click(874, y);
                float before = story.TextureTopY;
                Frame();
                Assert.Equal(before + step, story.TextureTopY);
            }
            // The click at 120, 722 goes back to the campaign menu.
            Click(120, 722);
            Assert.IsType<CampaignMenuPhase>(Root.CurrentPhase);
            Click(200, 325);
            Click(510, 722);
            Assert.IsType<GodStorePhase>(Root.CurrentPhase);
        });

        [Fact]
        public void Store_SellsOnlyWhatThePlayerCanAffordThenStartsTheMission() => Run(() =>
        {
            MainMenu();
            Click(800, 455);
            Click(200, 325);
            Click(510, 722);
            // Row 0 is the lightning bolt, which costs 800 of the 5000 starting gold.
            Click(120, 240);
            Assert.Equal(4200, Game.Player.Gold);
            Assert.Equal(1, Game.Player.Powers[PowerID.LightningBolt].Amount);
            // Row 4 (240 + 80 × 4 = 560) is the night, which the 4200 left cannot buy, so nothing
            // changes.
            Click(120, 560);
            Assert.Equal(4200, Game.Player.Gold);
            Assert.Equal(0, Game.Player.Powers[PowerID.Night].Amount);
            Click(510, 722);
            Assert.IsType<InGamePhase>(Root.CurrentPhase);
            Assert.Same(Game.songStand, MediaPlayer.Queue.ActiveSong);
        });

        [Fact]
        public void Mission_SunMovesAndItsMeteorWrecksATruckForGold() => Run(() =>
        {
            InGamePhase m = Mission(1);
            float x = m.Level.GodX;
            // Each frame with an arrow key held moves the sun; two frames of Right carry it past
            // where it started.
            Frame(new[] { Keys.Left });
            Assert.True(m.Level.GodX < x);
            Frame(new[] { Keys.Right });
            Frame(new[] { Keys.Right });
            Assert.True(m.Level.GodX > x);

            // A meteor dropped by Up from x 100 lands on a truck placed at 120 that hardly moves.
            m.Level.GodX = 100;
            Agent truck = Truck(m, 120, 0.0001f);
            int gold = Game.Player.Gold;
            Press(Keys.Up);
            for (int i = 0; i < 20 && m.Level.Agents.Contains(truck); i++)
                Frame();
            Assert.DoesNotContain(truck, m.Level.Agents);
            // The truck's gold is paid, and the truck is replaced by an explosion with the
            // broken-truck picture.
            Assert.Equal(gold + m.Level.TruckGold, Game.Player.Gold);
            Assert.Contains(m.Level.Agents, a => a.Type == AgentType.Explosion && a.ExplosionTexture == Game.imgTruckFromLeftBroke);
        });

        [Fact]
        public void Mission_TrucksComeFromBothSidesAndChargeTheTower() => Run(() =>
        {
            InGamePhase m = Mission(1);
            // Clearing the next spawn time every frame forces a spawn chance in each of the 30
            // frames.
            m.Level.TruckNumberGenerationRate = 10;
            for (int i = 0; i < 30; i++)
            {
                m.NextRandomTruckGenerationAt = DateTime.MinValue;
                Frame();
            }
            Assert.Contains(m.Level.Agents, a => a.Type == AgentType.Truck && a.Speed.X > 0);
            Assert.Contains(m.Level.Agents, a => a.Type == AgentType.Truck && a.Speed.X < 0);

            m.Level.Agents.Clear();
            // A truck one unit past TowerX is taken in the next frame, and its strength charges
            // the tower from nothing.
            Agent truck = Truck(m, m.TowerX + 1, 0.0001f);
            Frame();
            Assert.DoesNotContain(truck, m.Level.Agents);
            Assert.Equal(m.Level.TruckStrength, m.Level.TowerPower);
        });

        [Fact]
        public void Mission_F1FillsPowersAndGoldAndEscLeavesForTheMainMenu() => Run(() =>
        {
            InGamePhase m = Mission(1);
            // F1 is a cheat that sets gold to 999999 and every power to 9999.
            Press(Keys.F1);
            Assert.Equal(999999, Game.Player.Gold);
            Assert.All(Game.Player.Powers.Values, p => Assert.Equal(9999, p.Amount));
            Press(Keys.Escape);
            Settle();
            Assert.IsType<MenuGamePhase>(Root.CurrentPhase);
        });

        [Fact]
        public void Powers_EachSpendsOneCoolsDownAndHitsTheTrucksItShould() => Run(() =>
        {
            // Mission bought one of each power, so each use below spends the only one.
            InGamePhase m = Mission(2);
            m.Level.GodX = 100;
            Agent under = Truck(m, 110, 0.0001f), far = Truck(m, 800, -0.0001f);
            // Q strikes only the truck beneath the sun at 100, not the far one at 800.
            Press(Keys.Q);
            Assert.DoesNotContain(under, m.Level.Agents);
            Assert.Contains(far, m.Level.Agents);
            Assert.Equal(0, Game.Player.Powers[PowerID.LightningBolt].Amount);
            Assert.True(Game.Player.Powers[PowerID.LightningBolt].CoolsDownWhen > DateTime.Now);

            under = Truck(m, 110, 0.0001f);
            Press(Keys.W);
            Assert.DoesNotContain(under, m.Level.Agents);
            Assert.Contains(far, m.Level.Agents);
            Assert.Contains(m.Level.Agents, a => a.Type == AgentType.RayOfLight);

            // E rains 15 meteors.
            Press(Keys.E);
            Assert.Equal(15, m.Level.Agents.Count(a => a.Type == AgentType.Meteor));

            m.Level.Agents.RemoveAll(a => a.Type == AgentType.Meteor);
            // No random trucks spawn from now on, so only the placed ones are affected.
            m.NextRandomTruckGenerationAt = DateTime.MaxValue;
            Agent ground = Truck(m, 0, 0.0001f);
            Truck(m, 0, 0.0001f).Flying = true;
            // R is expected to lift the grounded truck.
            Press(Keys.R);
            Assert.True(ground.Flying);
            for (int i = 0; i < 40 && m.Level.Agents.Contains(far); i++)
                Frame();
            Assert.DoesNotContain(far, m.Level.Agents);

            far = Truck(m, 800, -0.0001f);
            // T, followed by one more frame, removes the far truck too.
            Press(Keys.T);
            Frame();
            Assert.DoesNotContain(far, m.Level.Agents);
            Assert.All(Game.Player.Powers.Values, p => Assert.Equal(0, p.Amount));
        });

        [Fact]
        public void Victory_UnlocksTheNextLevelAutosavesAndLeadsToTheNextBriefing() => Run(() =>
        {
            InGamePhase m = Mission(2);
            // Deleting the autosave first means that its existence after the win proves a new save
            // was made.
            File.Delete(SaveFile("profile7.dat"));
            Win(m);
            Assert.Equal(3, Game.Player.MaximumLevelAccessible);
            Assert.True(File.Exists(SaveFile("profile7.dat")));
            Assert.True(Assert.IsType<IntroStoryPhase>(Root.CurrentPhase).IsOutro);
            // The outro moves on to the briefing of the newly unlocked level 3.
            Click(510, 722);
            Assert.False(Assert.IsType<IntroStoryPhase>(Root.CurrentPhase).IsOutro);
            Assert.Equal(3, Game.CurrentLevelID);
        });

        [Fact]
        public void Defeat_ShowsTheDefeatScreenUntilAKeyReturnsToTheCampaign() => Run(() =>
        {
            InGamePhase m = Mission(1);
            m.Level.GodHP = 0;
            Frame();
            Assert.True(m.IsDefeat);
            // Clearing EndGameWhen skips the wait before the game leaves the mission.
            m.EndGameWhen = DateTime.MinValue;
            Frame();
            Settle();
            Assert.IsType<DefeatScreenPhase>(Root.CurrentPhase);
            Press(Keys.Space);
            Settle();
            Assert.IsType<CampaignMenuPhase>(Root.CurrentPhase);
        });

        [Fact]
        public void FinalVictory_ShowsAndWritesTheCertificateThenEscOpensTheStore() => Run(() =>
        {
            // The certificate is written to the working folder, so removing it first shows that
            // the file is new.
            File.Delete("CERTIFICATE.png");
            // Level 5 is the last one; after its outro, the next screen is the certificate.
            Win(Mission(5));
            Click(510, 722);
            Assert.IsType<VictoryCertificatePhase>(Root.CurrentPhase);
            Assert.True(File.Exists("CERTIFICATE.png"));
            Press(Keys.Escape);
            Settle();
            Assert.IsType<GodStorePhase>(Root.CurrentPhase);
        });
    }
}
