/*
 * Runs the game loop on top of the XNA Game class. It loads every sound, font and texture once
 * into public fields, and passes each frame's updating and drawing to the static Root helper,
 * whose current phase starts as the menu. Other code reaches these assets and the shared state
 * (player, level, profiles, settings) through the static Main reference set in the constructor.
 * Profiles are binary-serialized files in a folder under the user's application data: all slots
 * are read into memory at startup and written back one slot at a time. Each Draw clears the
 * hovered-button record, and the DrawButton calls made while the phases draw fill it again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Auxiliary;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace GodWhoIsHated
{
    public class GodWhoIsHatedGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Maximální počet uložených profilů.
        /// </summary>
        public const int MAXPROFILENUMBER = 8;

        /// <summary>
        /// Grafické zařízení hry obecně.
        /// </summary>
        private GraphicsDeviceManager graphics;

        /// <summary>
        /// Vzorový kreslitel hry obecně.
        /// </summary>
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Set to the instance in the constructor, so code elsewhere can reach the assets and state
        /// without the game being passed around.
        /// </summary>
        public static GodWhoIsHatedGame Main;

        public SettingsStruct Settings;

        /// <summary>
        /// -1 marks that no level has been chosen; nothing in this class changes it.
        /// </summary>
        public int CurrentLevelID = -1;

        /// <summary>
        /// Stays -1 until SaveProfile or LoadProfile records the slot number that was last saved or
        /// loaded.
        /// </summary>
        public int ActiveProfileID = -1;

        /// <summary>
        /// The profile in play: SaveProfile writes this object, and LoadProfile replaces it with an
        /// entry of Profiles.
        /// </summary>
        public PlayerObject Player;

        public Level CurrentLevel;

        /// <summary>
        /// LoadAllProfilesIntoMemory fills this so that each index equals its slot number;
        /// SaveProfile writes to disk without updating this list.
        /// </summary>
        public List<PlayerObject> Profiles = new List<PlayerObject>();

        /// <summary>
        /// Konstruuje hru jako takovou.
        /// </summary>
        public GodWhoIsHatedGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            IsMouseVisible = true;
            Main = this;
        }

        /// <summary>
        /// Zprostředkuje inicializaci synchronního bloku.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Zprostředkuje zničení synchronních objektů. 
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Zprostředkuje update herních mechanismů.
        /// </summary>
        /// <param name="gameTime">Parametr času.</param>
        protected override void Update(GameTime gameTime)
        {
            // Alt+Enter is handled here for every phase, before the current phase gets the frame
            // through Root.Update.
            if (Root.WasKeyPressed(Keys.Enter, ModifierKey.Alt))
                graphics.ToggleFullScreen();

            Root.Update(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// Written during Draw, not Update. After a frame it names the button under the cursor, the
        /// last one drawn if several overlap. overButtonAuxiliaryData is not cleared with it, so it
        /// only means something while overButton is not Null.
        /// </summary>
        public ButtonID overButton;
        public object overButtonAuxiliaryData;

        /// <summary>
        /// Zprostředkuje kreslení herních mechanismů.
        /// </summary>
        /// <param name="gameTime">Parametr času.</param>
        protected override void Draw(GameTime gameTime)
        {
            // setup basic values
            GraphicsDevice.Clear(Color.AliceBlue);

            // Opens the shared batch that the phase drawing and DrawButton use; everything drawn
            // through spriteBatch has to happen before End below.
            spriteBatch.Begin();

            // Cleared before any phase draws, so a button counts as hovered only if a DrawButton
            // call sees the cursor over it in this frame.
            overButton = ButtonID.Null;

            // draw basic implemented phases
            Root.DrawPhase(gameTime);

            // draw phase drawables
            Root.Draw(gameTime);

            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Serializes the current Player into profile&lt;profileNum&gt;.dat. The folder must
        /// already exist, and LoadAllProfilesIntoMemory creates it at startup. An exception while
        /// opening the file or serializing, such as a missing folder or a locked file, is caught
        /// and dropped, which leaves ActiveProfileID and CanContinueGame unchanged.
        /// </summary>
        internal void SaveProfile(int profileNum)
        {
            try
            {
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                string spath = path + "\\God, who is hated 2\\profile" + profileNum + ".dat";

                BinaryFormatter bf = new BinaryFormatter();
                using (FileStream fs = new FileStream(spath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    bf.Serialize(fs, Player);
                    // Set only after Serialize has returned, so a failed write does not change the
                    // active slot.
                    ActiveProfileID = profileNum;

                    fs.Flush();
                }

                // Saving to slot 7 enables continuing within the same session, without reading the
                // disk again.
                if (profileNum == 7)
                    CanContinueGame = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Becomes true when profile7.dat exists at startup or after a save to slot 7 succeeds;
        /// nothing here sets it back to false.
        /// </summary>
        public bool CanContinueGame = false;

        /// <summary>
        /// Takes the entry from Profiles, so LoadAllProfilesIntoMemory must have run first.
        /// Profiles starts empty, and any number outside 0 to Count-1 makes the list indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal void LoadProfile(int profileNum)
        {
            Player = Profiles[profileNum];
            ActiveProfileID = profileNum;
        }

        /// <summary>
        /// Replaces Profiles with MAXPROFILENUMBER entries in slot order. An existing file is
        /// deserialized, and a missing or unreadable file gives a new PlayerObject, so slot i lands
        /// at index i. Example: if only profile2.dat exists, index 2 holds the loaded player and
        /// indices 0, 1 and 3 to 7 hold fresh ones.
        /// </summary>
        public void LoadAllProfilesIntoMemory()
        {
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            Profiles = new List<PlayerObject>();
            for (int i = 0; i < MAXPROFILENUMBER; i++)
            {
                string spath = path + "\\God, who is hated 2\\profile" + i + ".dat";

                // Creating the folder here is what lets SaveProfile open files in it later. The
                // check repeats on every pass, but only the first pass can create the folder.
                if (!Directory.Exists(path + "\\God, who is hated 2"))
                    Directory.CreateDirectory(path + "\\God, who is hated 2");

                if (File.Exists(spath))
                {
                    // load
                    try
                    {
                        using (FileStream fs = new FileStream(spath, FileMode.OpenOrCreate, FileAccess.Read))
                        {
                            BinaryFormatter bf = new BinaryFormatter();
                            var p = (PlayerObject)bf.Deserialize(fs);
                            // The power icons come from textures loaded in LoadContent, so this
                            // method must run after those fields are assigned, or the icons would
                            // be null. Any exception here, including from these assignments, sends
                            // the slot to the catch and a fresh PlayerObject.
                            p.Powers[PowerID.LightningBolt].Icon = imgButtonLightning;
                            p.Powers[PowerID.RayOfLight].Icon = imgButtonRay;
                            p.Powers[PowerID.MeteorStorm].Icon = imgButtonMeteorStorm;
                            p.Powers[PowerID.Tornado].Icon = imgButtonTornado;
                            p.Powers[PowerID.Night].Icon = imgButtonNight;
                            Profiles.Add(p);
                        }
                    }
                    catch
                    {
                        Profiles.Add(new PlayerObject());
                    }
                }
                else
                    Profiles.Add(new PlayerObject());
            }
        }

        /// <summary>
        /// Builds a new Level on each call. Ids 1 to 4 have their own values; any other id,
        /// including 0, negatives and 5 or more, gets the default case.
        /// </summary>
        public Level GetLevelById(int id)
        {
            Level Lvl = null;
            switch (id)
            {
                #region Level 1

                case 1:
                    // 5f / 60f evaluates to about 0.0833, just under the 0.1 used by levels 3 and
                    // 4.
                    Lvl = new Level(id, 100, imgBackgroundCzech, 0.5f, 0.02f, 0.5f, 5f / 60f, 400);
                    break;

                #endregion

                #region Level 2

                case 2:
                    Lvl = new Level(id, 110, imgBackgroundUK, 0.42f, 0.08f, 0.6f, 5f / 60f, 800);
                    break;

                #endregion

                #region Level 3

                case 3:
                    Lvl = new Level(id, 120, imgBackgroundSweden, 0.42f, 0.06f, 1.1f, 0.1f, 800);
                    break;
                #endregion

                #region Level 4

                case 4:
                    Lvl = new Level(id, 130, imgBackgroundFrance, 0.37f, 0.05f, 1.2f, 0.1f, 1000);
                    break;
                #endregion

                #region Default level

                default:
                    // imgBackgroundSlovakia is loaded from the same asset as the Czech background,
                    // so every id without its own case shows level 1's picture.
                    Lvl = new Level(id, 200, imgBackgroundSlovakia, 0.5f, 0.1f, 1.1f, 5f/60f, 1600);
                    break;
                #endregion
            }
            return Lvl;
        }

        public SoundEffectInstance seiWind;

        public Song songMenu;
        public Song songStand;
        public Song songHappyDays;

        public SoundEffect sndApplause;
        public SoundEffect sndClick;
        public SoundEffect sndDramaticEntry;
        public SoundEffect sndDramaticEnd;
        public SoundEffect sndFanfares;
        public SoundEffect sndThunder;
        public SoundEffect sndLaser;
        public SoundEffect sndLaserLong;
        public SoundEffect sndImpact;
        public SoundEffect sndTransform;
        public SoundEffect sndWind;
        public SoundEffect sndVybuch;

        public SpriteFont fontBig;
        public SpriteFont fontGreater;
        public SpriteFont fontBold;

        public Texture2D imgSun;
        public Texture2D imgMeteor;
        public Texture2D imgTornado;

        public Texture2D imgButtonLightning;
        public Texture2D imgButtonNight;
        public Texture2D imgButtonRay;
        public Texture2D imgButtonTornado;
        public Texture2D imgButtonMeteorStorm;

        public Texture2D imgButtonWideNormal;
        public Texture2D imgButtonWideMouseOver;
        public Texture2D imgButtonWideUnderPress;

        public Texture2D imgLogo;
        public Texture2D imgBackgroundCzech;
        public Texture2D imgBackgroundFrance;
        public Texture2D imgBackgroundSlovakia;
        public Texture2D imgBackgroundUK;
        public Texture2D imgBackgroundSweden;
        public Texture2D imgBackgroundParadise;
        public Texture2D imgDoorsLeft;
        public Texture2D imgDoorsRight;
        public Texture2D imgIntroUpperBar;
        public Texture2D imgVictoryUpperBar;
        public Texture2D imgGodStoreUpperBar;
        public Texture2D imgIntroLowerBar;
        public Texture2D imgTotalVictory;
        public Texture2D imgTotalDefeat;
        public Texture2D imgInGameLowerBar;
        public Texture2D imgToucanSpeaking;
        public Texture2D imgToucanNonSpeaking;
        public Texture2D imgSunIcon;
        public Texture2D imgTowerIcon;
        public Texture2D imgTowerPhase1;
        public Texture2D imgTowerPhase2;
        public Texture2D imgTowerPhase3;
        public Texture2D imgTowerPhase4;
        public Texture2D imgTowerDeath1;
        public Texture2D imgTowerDeath2;
        public Texture2D imgTowerDeath3;
        public Texture2D imgTowerDeath4;
        public Texture2D imgTowerCharge1;
        public Texture2D imgTowerCharge2;
        public Texture2D imgTowerCharge3;
        public Texture2D imgTowerCharge4;
        public Texture2D imgSmallVictory;
        public Texture2D imgSmallDefeat;
        public Texture2D imgGoldIcon;
        public Texture2D imgClock1;
        public Texture2D imgClock2;
        public Texture2D imgClock3;
        public Texture2D imgClock4;
        public Texture2D imgTruckFromLeft;
        public Texture2D imgTruckFromRight;
        public Texture2D imgTruckFromLeftBroke;
        public Texture2D imgTruckFromRightBroke;
        public Texture2D imgExplosion1;
        public Texture2D imgExplosion2;
        public Texture2D imgExplosion3;
        public Texture2D imgNight;
        public Texture2D imgIntro1;
        public Texture2D imgIntro2;
        public Texture2D imgIntro3;
        public Texture2D imgIntro4;
        public Texture2D imgIntro5;
        public Texture2D imgOutro1;
        public Texture2D imgOutro2;
        public Texture2D imgOutro3;
        public Texture2D imgOutro4;
        public Texture2D imgOutro5;

        /// <summary>
        /// The left and top edges count as inside, the right and bottom do not. For a rectangle at
        /// X 10 with width 100, X 10 to 109 match and 110 does not. Reads the mouse position from
        /// Root.Mouse_NewState.
        /// </summary>
        public bool IsMouseOver(Rectangle rect)
        {
            return (Root.Mouse_NewState.X >= rect.X &&
                  Root.Mouse_NewState.Y >= rect.Y &&
                  Root.Mouse_NewState.X < rect.Right &&
                  Root.Mouse_NewState.Y < rect.Bottom);
        }

        /// <summary>
        /// Draws through spriteBatch, so it must be called between Begin and End in Draw. Holding
        /// the left button over it, or passing pusheddown, shows the pressed image; hovering
        /// without holding shows the mouse-over image. Otherwise it shows the normal image, even
        /// while the button is held elsewhere. It returns no click result; hover is reported only
        /// through overButton and overButtonAuxiliaryData.
        /// </summary>
        public void DrawButton(ButtonID id, string caption, Rectangle where, bool pusheddown = false, object auxiliaryData = null)
        {
            bool mouseover = IsMouseOver(where);
            bool mousedown = Root.Mouse_NewState.LeftButton == ButtonState.Pressed;
            Texture2D use = pusheddown || (mousedown && mouseover) ? imgButtonWideUnderPress : mouseover ? imgButtonWideMouseOver : imgButtonWideNormal;
            spriteBatch.Draw(use, @where, Color.White);
            Primitives.DrawMultiLineText(caption, @where, Color.Black, null, Primitives.TextAlignment.Center);
            if (mouseover)
            {
                overButton = id;
                overButtonAuxiliaryData = auxiliaryData;
            }
        }

        /// <summary>
        /// Zprostředkuje načtení obsahů pro herní mechanismy.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(base.GraphicsDevice);
            songMenu = Content.Load<Song>("Music\\AngelsRock");
            songStand = Content.Load<Song>("Music\\Stand");
            songHappyDays = Content.Load<Song>("Music\\HappyDays");

            sndApplause = Content.Load<SoundEffect>("Sounds\\Aplaus");
            sndClick = Content.Load<SoundEffect>("Sounds\\CLICK11");
            sndDramaticEntry = Content.Load<SoundEffect>("Sounds\\DramatickaZnelka");
            sndDramaticEnd = Content.Load<SoundEffect>("Sounds\\ProhraZnelka");
            sndFanfares = Content.Load<SoundEffect>("Sounds\\Fanfary");
            sndThunder = Content.Load<SoundEffect>("Sounds\\Hrom 4");
            sndLaser = Content.Load<SoundEffect>("Sounds\\Laser 10");
            sndLaserLong = Content.Load<SoundEffect>("Sounds\\LaseroveDelo");
            sndImpact = Content.Load<SoundEffect>("Sounds\\Naraz");
            sndTransform = Content.Load<SoundEffect>("Sounds\\Promena");
            sndWind = Content.Load<SoundEffect>("Sounds\\Vitr");
            sndVybuch = Content.Load<SoundEffect>("Sounds\\Vybuch");

            fontBig = Content.Load<SpriteFont>("fontBig");
            fontGreater = Content.Load<SpriteFont>("fontGreater");
            fontBold = Content.Load<SpriteFont>("fontBold");

            imgTruckFromLeft = Content.Load<Texture2D>("truckLeft");
            imgTruckFromRight = Content.Load<Texture2D>("truckRight");
            imgTruckFromLeftBroke = Content.Load<Texture2D>("truckLeftBroke");
            imgTruckFromRightBroke = Content.Load<Texture2D>("truckRightBroke");

            imgSun = Content.Load<Texture2D>("sun");
            imgMeteor = Content.Load<Texture2D>("meteor");
            imgTornado = Content.Load<Texture2D>("tornado");

            imgButtonLightning = Content.Load<Texture2D>("buttonLightning");
            imgButtonNight = Content.Load<Texture2D>("buttonNight");
            imgButtonRay = Content.Load<Texture2D>("buttonRay");
            imgButtonTornado = Content.Load<Texture2D>("buttonTornado");

            imgButtonMeteorStorm = Content.Load<Texture2D>("powerMeteorStorm");

            imgButtonWideNormal = Content.Load<Texture2D>("buttonNormal");
            imgButtonWideMouseOver = Content.Load<Texture2D>("buttonMouseOver");
            imgButtonWideUnderPress = Content.Load<Texture2D>("buttonUnderPress");

            imgLogo = Content.Load<Texture2D>("logo");
            imgBackgroundCzech = Content.Load<Texture2D>("czechLandscape");
            // Slovakia uses the same czechLandscape asset as Czech.
            imgBackgroundSlovakia = Content.Load<Texture2D>("czechLandscape");
            imgBackgroundUK = Content.Load<Texture2D>("stonehenge");
            imgBackgroundSweden = Content.Load<Texture2D>("sweden");
            imgBackgroundFrance = Content.Load<Texture2D>("paris");
            imgBackgroundParadise = Content.Load<Texture2D>("paradiseIsland");
            imgDoorsLeft = Content.Load<Texture2D>("leftDoor");
            imgDoorsRight = Content.Load<Texture2D>("rightDoor");

            imgExplosion1 = Content.Load<Texture2D>("explosion1");
            imgExplosion2 = Content.Load<Texture2D>("explosion2");
            imgExplosion3 = Content.Load<Texture2D>("explosion3");

            imgInGameLowerBar = Content.Load<Texture2D>("inGameInterface");
            imgToucanSpeaking = Content.Load<Texture2D>("toucanSpeaking");
            imgToucanNonSpeaking = Content.Load<Texture2D>("toucanNonSpeaking");
            imgSunIcon = Content.Load<Texture2D>("sunIcon");
            imgTowerIcon = Content.Load<Texture2D>("towerIcon");
            imgTowerPhase1 = Content.Load<Texture2D>("towerYellow1");
            imgTowerPhase2 = Content.Load<Texture2D>("towerYellow2");
            imgTowerPhase3 = Content.Load<Texture2D>("towerYellow3");
            imgTowerPhase4 = Content.Load<Texture2D>("towerYellow4");
            imgTowerDeath1 = Content.Load<Texture2D>("towerAllRed");
            imgTowerDeath2 = Content.Load<Texture2D>("towerAllRed1");
            imgTowerDeath3 = Content.Load<Texture2D>("towerAllRed2");
            imgTowerDeath4 = Content.Load<Texture2D>("towerAllRed3");
            imgTowerCharge1 = Content.Load<Texture2D>("towerCharge1");
            imgTowerCharge2 = Content.Load<Texture2D>("towerCharge2");
            imgTowerCharge3 = Content.Load<Texture2D>("towerCharge3");
            imgTowerCharge4 = Content.Load<Texture2D>("towerCharge4");
            imgSmallVictory = Content.Load<Texture2D>("smallVictory");
            imgSmallDefeat = Content.Load<Texture2D>("smallDefeat");
            imgNight = Content.Load<Texture2D>("night");

            imgGoldIcon = Content.Load<Texture2D>("treasure");
            imgClock1 = Content.Load<Texture2D>("clock1");
            imgClock2 = Content.Load<Texture2D>("clock2");
            imgClock3 = Content.Load<Texture2D>("clock3");
            imgClock4 = Content.Load<Texture2D>("clock4");

            imgIntro1 = Content.Load<Texture2D>("intro1");
            imgIntro2 = Content.Load<Texture2D>("intro2");
            imgIntro3 = Content.Load<Texture2D>("intro3");
            imgIntro4 = Content.Load<Texture2D>("intro4");
            imgIntro5 = Content.Load<Texture2D>("intro5");

            imgOutro1 = Content.Load<Texture2D>("outro1");
            imgOutro2 = Content.Load<Texture2D>("outro2");
            imgOutro3 = Content.Load<Texture2D>("outro3");
            imgOutro4 = Content.Load<Texture2D>("outro4");
            imgOutro5 = Content.Load<Texture2D>("outro5");

            imgIntroUpperBar = Content.Load<Texture2D>("godHeavenTalk");
            imgVictoryUpperBar = Content.Load<Texture2D>("victoryBar");
            imgGodStoreUpperBar = Content.Load<Texture2D>("godStore");
            imgIntroLowerBar = Content.Load<Texture2D>("lowerIntroBar");
            imgTotalVictory = Content.Load<Texture2D>("totalSuccess");
            imgTotalDefeat = Content.Load<Texture2D>("totalFailure");

            // Root.Init receives the batch and graphics manager before any phase is set. 1024x768
            // is applied first as the default that saved settings may replace below.
            Root.Init(this, spriteBatch, graphics);
            Root.SetResolution(1024, 768);
            MenuGamePhase gphase = new MenuGamePhase();
            Root.CurrentPhase = gphase;

            // A fresh Player is used until slot 7 is found. LoadAllProfilesIntoMemory runs only
            // after all textures above are loaded, because it assigns power icons from them.
            Player = new PlayerObject();

            LoadAllProfilesIntoMemory();

            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            string spath = path + "\\God, who is hated 2\\profile" + 7 + ".dat";

            // If profile7.dat exists, Player becomes the in-memory slot 7 entry; that entry is a
            // fresh PlayerObject when the file failed to deserialize.
            if (File.Exists(spath))
            {
                CanContinueGame = true;
                LoadProfile(7);
            }

            try
            {
                // A missing or unreadable Settings.dat makes Deserialize throw, and the catch
                // keeps the 1024x768 default. Resolution and fullscreen are taken only when
                // IsCreatedManually is set, and the Settings field is not assigned from the file
                // here.
                using (FileStream fs = new FileStream(path + "\\God, who is hated 2\\Settings.dat", FileMode.OpenOrCreate, FileAccess.Read))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    var p = (SettingsStruct)bf.Deserialize(fs);
                    if (p.IsCreatedManually)
                    {
                        Root.SetResolution(p.Width, p.Height);
                        Root.IsFullscreen = p.Fullscreen;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Each call makes a separate instance, so the same effect can overlap itself. A looped
        /// instance keeps playing until it is passed to StopSound, so callers must keep the
        /// returned value.
        /// </summary>
        public SoundEffectInstance PlaySound(SoundEffect se, bool loop = false)
        {
            var inst = se.CreateInstance();
            inst.IsLooped = loop;
            inst.Play();
            return inst;
        }

        public void StopSound(SoundEffectInstance sei)
        {
            sei.Stop();
        }

        Song currentPlayingThisMusic;

        /// <summary>
        /// Compares by reference with the song last started here, so asking again for the current
        /// song does not restart it. A different song stops the current one and plays the new one
        /// on repeat.
        /// </summary>
        public void PlayAndRepeatMusic(Song song)
        {
            if (currentPlayingThisMusic == song)
                return;
            MediaPlayer.Stop();
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(song);
            currentPlayingThisMusic = song;
        }
    }
}
