/*
 * Runs a turn-based space strategy game on the XNA Game loop. Update reads the mouse once per
 * frame into shared static click flags and hands control to the handler for the current scene, and
 * Draw renders that same scene from the same static state. Seven solar systems form a
 * left-to-right chain, with the enemy's systems on the left, the player's on the right and one
 * contested active system whose hex board holds both fleet lists. EndTurn moves the active system
 * left when the enemy fleets are gone and right when the player's are gone, ending in Victory or
 * Defeat at either end of the chain. Player orders come from clicks, enemy moves are taken one
 * fleet per click by rule-based code in UpdatePlanetScene, and battles are stepped through
 * currentBattle until updateBattle reports they are over. Reinforcements arrive when the
 * turnsBeforeShipsBuilt countdown expires, and each EndTurn that leaves the game running writes
 * the save file that loadGame reads back.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using Microsoft.Xna.Framework.Media;
using System.Collections.ObjectModel;
#endregion

namespace Valbedor
{
    /// <summary>
    /// Holds all game state in static fields, so the scene handlers, EndTurn, saveGame and loadGame
    /// all read and write the same values; only the graphics device, textures, fonts and sounds are
    /// instance fields, and LoadContent fills them once.
    /// </summary>
    public class ValbedorGame : Game
    {
        #region Fields

        //number of updates the left button has been held down
        public static int leftClickHeld = 0;

        //conduits for spriteBatch images
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        //game state variables
        public static bool soundMuted = false;
        /// <summary>
        /// Holds the previous frame's mouse state between calls to UpdateMouse, which compares it
        /// with the new reading to find button releases; after UpdateMouse it equals this frame's
        /// state, which Draw reads to choose pressed-button colors.
        /// </summary>
        public static MouseState mouse;
        /// <summary>
        /// Scratch slot for the fresh Mouse.GetState reading; it is only used between the read and
        /// the copy into mouse.
        /// </summary>
        MouseState newState;
        public static Vector2 cursorPos;
        /// <summary>
        /// Each is true for exactly one Update call, the one in which the button goes from pressed
        /// to released; handlers that act on a click set leftClicked to false so later handlers in
        /// the same frame do not act on it again.
        /// </summary>
        public static bool leftClicked, rightClicked;
        /// <summary>
        /// Selects which branch of Update and Draw runs; the game starts on the title screen and
        /// moves through MainMenu, DifficultySelection, the two play scenes and Victory or Defeat.
        /// </summary>
        public static ValbedorScene scene = ValbedorScene.Title;
        public static PlanetSceneTurn turn = PlanetSceneTurn.PlayerTurn;
        /// <summary>
        /// Kept in chain order with the enemy systems first: initializeNewGame and loadGame each
        /// add exactly seven, and the system-scene input and drawing index systems[0] through
        /// systems[6] directly.
        /// </summary>
        public static Collection<SolarSystem> systems = new Collection<SolarSystem>();
        /// <summary>
        /// Fleets on the active system's hex board; EndTurn replaces both lists whenever the active
        /// system changes, and calcSystemShipCount sums them into the active system's ship counts.
        /// </summary>
        public static Collection<Fleet> pFleets = new Collection<Fleet>();
        public static Collection<Fleet> eFleets = new Collection<Fleet>();
        /// <summary>
        /// Non-null while a fight is being stepped through; UpdatePlanetScene then sends its clicks
        /// to the battle until updateBattle returns true, and Draw shows the battle dialogue.
        /// </summary>
        public static Battle currentBattle = null;
        /// <summary>
        /// Dialogue flags; each scene handler checks them in an if-else chain ahead of its normal
        /// input, so an open dialogue takes the frame's clicks.
        /// </summary>
        public static bool quittingDialogue = false;
        public static bool splittingDialogue = false;
        /// <summary>
        /// Ship count the split dialogue will move into the new fleet; CheckPlanetButtons resets it
        /// to 20 each time the dialogue opens.
        /// </summary>
        public static int splitFleetSize = 20;
        public static bool overproducingDialogue = false;
        /// <summary>
        /// Countdown of EndTurn calls until the next reinforcement wave; EndTurn decrements it,
        /// refills it to 10 when it reaches 0, and sets it back to 10 whenever the active system
        /// changes.
        /// </summary>
        public static int turnsBeforeShipsBuilt = 10;
        /// <summary>
        /// Hit frequency passed to addShips for each batch of newly built, overproduced or
        /// reinforcing ships.
        /// </summary>
        public static double newShipsHitFreq = .2;
        /// <summary>
        /// Chooses the two-button dialogue box over the one-button box in Draw; UpdatePlanetScene
        /// recomputes it each frame during battles, and the quit and split openers set it to true.
        /// </summary>
        public static bool doubleButtonDialogue = true;
        /// <summary>
        /// Set only by the enemy's last-resort attack; while true, the one-button battle flow
        /// always passes true to updateBattle. It is cleared at the start of each enemy click.
        /// </summary>
        public static bool fightToTheLastMan = false;
        /// <summary>
        /// Running totals for the end screens; initializeNewGame seeds them with the starting fleet
        /// sizes, and EndTurn, overproduction and conquests add to them.
        /// </summary>
        public static int totalPShipsBuilt = 0;
        public static int totalEShipsBuilt = 0;
        /// <summary>
        /// Player starting fleet divided by enemy starting fleet, used as the score multiplier on
        /// the victory screen: 2.0 on Trivial (250/125), 1.0 on Fair and 0.5 on Ruthless (125/250).
        /// </summary>
        public static double difficultyMultiplier = 0;
        /// <summary>
        /// Counts EndTurn calls, so one player turn followed by one enemy turn adds 2.
        /// </summary>
        public static int totalTurnsTaken = 0;

        //textures
        Texture2D advancedRulesTex;
        Texture2D creditsTex;
        Texture2D defeatTex;
        Texture2D howToPlayTex;
        Texture2D mainMenuTex;
        Texture2D victoryTex;
        Texture2D titleTex;
        Texture2D difficultySelectionTex;
        /// <summary>
        /// System textures come in pairs: the SS texture is drawn behind the hex board and the
        /// Overlay texture in front of it, both picked by the active system's name in Draw.
        /// </summary>
        Texture2D aegisSSTex;
        Texture2D aegisOverlayTex;
        Texture2D azraelSSTex;
        Texture2D azraelOverlayTex;
        Texture2D edenSSTex;
        Texture2D edenOverlayTex;
        Texture2D valbedorSSTex;
        Texture2D valbedorOverlayTex;
        Texture2D sheolSSTex;
        Texture2D sheolOverlayTex;
        Texture2D RaguelSSTex;
        Texture2D RaguelOverlayTex;
        Texture2D verutumSSTex;
        Texture2D verutumOverlayTex;
        /// <summary>
        /// Common command frame drawn in both play scenes; the three highlight textures below are
        /// placed over its split or overproduce, end-turn and view-switch buttons.
        /// </summary>
        Texture2D backgroundCommon;
        Texture2D systembgTex;
        Texture2D BL1buttonHLTex;
        Texture2D BL2buttonHLTex;
        Texture2D TRbuttonHLTex;
        /// <summary>
        /// Hex fills carry state: green for a legal or pending action, yellow for a moved fleet
        /// whose boost is ready, red for a blocked action, and empty for plain grid cells.
        /// </summary>
        Texture2D emptyHexTex;
        Texture2D greenHexTex;
        Texture2D yellowHexTex;
        Texture2D redHexTex;
        Texture2D circleTex;
        Texture2D starHLTex;
        Texture2D starSelectTex;
        Texture2D rallyPointTex;
        Texture2D gateTex;
        Texture2D medBlueSquadTex;
        Texture2D medRedSquadTex;
        Texture2D smallBlueSquadTex;
        Texture2D smallRedSquadTex;
        Texture2D largeBlueSquadTex;
        Texture2D largeRedSquadTex;
        Texture2D redownedTex;
        Texture2D blueownedTex;
        /// <summary>
        /// Dialogue art: the two-button box with its per-button highlight and the one-button box
        /// with its single highlight, all drawn at fixed screen positions.
        /// </summary>
        Texture2D dialogueTwoTex;
        Texture2D dialogueOneTex;
        Texture2D dialogue2ButtonHLTex;
        Texture2D dialogue1ButtonHLTex;
        Texture2D semiTransparent;
        Texture2D mutedTex;
        Texture2D unmutedTex;

        //fonts
        SpriteFont font;
        SpriteFont largefont;

        //Sounds & Music
        Song menuBGMusic;
        Song victoryMusic;
        Song defeatMusic;
        Song gameBGMusic;
        SoundEffect clickEffect;
        SoundEffect attackEffect;
        SoundEffect battleEffect;
        SoundEffect buttonEffect;
        SoundEffect changeTurnEffect;
        SoundEffect retreatEffect;
        SoundEffect selectEffect;
        SoundEffect transportEffect;

        //state vars for system scene
        public static SolarSystem activeSystem;
        public static SolarSystem selectedSystem;
        public static SolarSystem focusedSystem;

        //Rally Point system
        public static SolarSystem playerRallyPoint;
        public static SolarSystem enemyRallyPoint;

        //state vars for planet scene
        public static Fleet selectedFleet;
        public static Fleet focusedFleet;

        #endregion

        #region Initialization

        /// <summary>
        /// Sets up a 1280 by 800 back buffer and switches to full screen only when the default
        /// adapter lists a display mode of exactly that size; otherwise the game stays windowed.
        /// </summary>
        public ValbedorGame()
        {
            graphics = new GraphicsDeviceManager(this);

            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 800;
            graphics.IsFullScreen = false;

            DisplayModeCollection collection = GraphicsAdapter.DefaultAdapter.SupportedDisplayModes;

            foreach (DisplayMode node in collection)
            {
                // One matching mode is enough; later iterations can only set the flag to true
                // again.
                if (node.Height == 800 && node.Width == 1280)
                {
                    this.graphics.IsFullScreen = true;
                }
            }

            // Applies the size and full-screen choice to the device now, before any content is
            // loaded.
            graphics.ApplyChanges();

            this.IsMouseVisible = true;

            // Every Content.Load name in LoadContent is looked up under this folder.
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // base.Initialize calls LoadContent, so the menu song is already playing when
            // IsRepeating is set on the next line.
            base.Initialize();
            // Makes each song handed to MediaPlayer.Play loop until another Play or Stop call.
            MediaPlayer.IsRepeating = true;
        }

        /// <summary>
        /// Loads every asset up front; Update and Draw use these fields without null checks, and
        /// Content.Load throws here at startup if an asset cannot be found.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            //load fonts, sound and music
            font = Content.Load<SpriteFont>("Arial");
            largefont = Content.Load<SpriteFont>("LargeArial");
            // Four songs: menu, in-game, victory and defeat; the menu song starts at the end of
            // this method.
            menuBGMusic = Content.Load<Song>("Space_bounce");
            gameBGMusic = Content.Load<Song>("Shunned_80BPM_lowqaul");
            victoryMusic = Content.Load<Song>("Mellow_space");
            defeatMusic = Content.Load<Song>("space_flight");
            clickEffect = Content.Load<SoundEffect>("click");
            attackEffect = Content.Load<SoundEffect>("attack");
            battleEffect = Content.Load<SoundEffect>("battle");
            buttonEffect = Content.Load<SoundEffect>("button");
            changeTurnEffect = Content.Load<SoundEffect>("changeturn");
            retreatEffect = Content.Load<SoundEffect>("retreat");
            selectEffect = Content.Load<SoundEffect>("select");
            transportEffect = Content.Load<SoundEffect>("transport");

            //load full screen pictures
            advancedRulesTex = Content.Load<Texture2D>("advancedrules");
            creditsTex = Content.Load<Texture2D>("credits");
            defeatTex = Content.Load<Texture2D>("defeat");
            howToPlayTex = Content.Load<Texture2D>("howtoplay");
            mainMenuTex = Content.Load<Texture2D>("menu");
            victoryTex = Content.Load<Texture2D>("victory");
            titleTex = Content.Load<Texture2D>("title");
            // Uses the same asset as mainMenuTex, and the DifficultySelection scene draws both,
            // the second over the first.
            difficultySelectionTex = Content.Load<Texture2D>("menu");

            //load system scenes
            aegisSSTex = Content.Load<Texture2D>("aegisss");
            aegisOverlayTex = Content.Load<Texture2D>("aegisssobjects");
            // Several systems share art: Azrael and Raguel use the same backdrop, Sheol shares
            // Eden's backdrop, and Verutum reuses both Aegis textures, so Verutum looks the same
            // as Aegis.
            azraelSSTex = Content.Load<Texture2D>("vitalisss");
            azraelOverlayTex = Content.Load<Texture2D>("azraelssobjects");
            edenSSTex = Content.Load<Texture2D>("edenss");
            edenOverlayTex = Content.Load<Texture2D>("edenssobjects");
            valbedorSSTex = Content.Load<Texture2D>("valbedorss");
            valbedorOverlayTex = Content.Load<Texture2D>("valbedorssobjects");
            sheolSSTex = Content.Load<Texture2D>("edenss");
            sheolOverlayTex = Content.Load<Texture2D>("sheolssobjects");
            RaguelSSTex = Content.Load<Texture2D>("vitalisss");
            RaguelOverlayTex = Content.Load<Texture2D>("vitalisssobjects");
            verutumSSTex = Content.Load<Texture2D>("aegisss");
            verutumOverlayTex = Content.Load<Texture2D>("aegisssobjects");

            //load interface pieces
            backgroundCommon = Content.Load<Texture2D>("bgcommon");
            systembgTex = Content.Load<Texture2D>("systemsbg");
            BL1buttonHLTex = Content.Load<Texture2D>("BL1buttonHL");
            BL2buttonHLTex = Content.Load<Texture2D>("BL2buttonHL");
            TRbuttonHLTex = Content.Load<Texture2D>("TRbuttonHL");

            //load hex textures
            emptyHexTex = Content.Load<Texture2D>("EmptyHex");
            greenHexTex = Content.Load<Texture2D>("GreenHex");
            yellowHexTex = Content.Load<Texture2D>("YellowHex");
            redHexTex = Content.Load<Texture2D>("RedHex");

            //load other labels
            circleTex = Content.Load<Texture2D>("circle");
            starHLTex = Content.Load<Texture2D>("starHL");
            starSelectTex = Content.Load<Texture2D>("starSelect");
            rallyPointTex = Content.Load<Texture2D>("rally");

            //gates
            gateTex = Content.Load<Texture2D>("gate");
            
            //fleet textures
            medBlueSquadTex = Content.Load<Texture2D>("squad1");
            medRedSquadTex = Content.Load<Texture2D>("squad2");
            smallBlueSquadTex = Content.Load<Texture2D>("squad1sm");
            smallRedSquadTex = Content.Load<Texture2D>("squad2sm");
            largeBlueSquadTex = Content.Load<Texture2D>("squad1lg");
            largeRedSquadTex = Content.Load<Texture2D>("squad2lg");

            blueownedTex = Content.Load<Texture2D>("blueown");
            redownedTex = Content.Load<Texture2D>("redown");

            //dialogues
            dialogueTwoTex = Content.Load<Texture2D>("dialogue2");
            dialogueOneTex = Content.Load<Texture2D>("dialogue1");
            dialogue2ButtonHLTex = Content.Load<Texture2D>("dialogue2ButtonHL");
            dialogue1ButtonHLTex = Content.Load<Texture2D>("dialogue1ButtonHL");
            semiTransparent = Content.Load<Texture2D>("semitrans");

            //sound buttons
            mutedTex = Content.Load<Texture2D>("mute");
            unmutedTex = Content.Load<Texture2D>("nomute");

            // Menu music starts at load time; soundMuted is still false here because it starts
            // false.
            MediaPlayer.Play(menuBGMusic);
        }

        /// <summary>
        /// Nothing is released by hand; assets loaded through Content belong to the ContentManager.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        #endregion

        #region Update

        //initializes a new Valbedor game with the given resource counts
        //pbuild and ebuild are the build rates of the player's and enemy's home systems,
        //psize and esize are the sizes of the player's and enemy's starting fleets
        private void initializeNewGame(int pbuild, int ebuild, int psize, int esize)
        {
            //initialize game state
            systems = new Collection<SolarSystem>();
            // Fresh lists replace the old ones, so fleets and systems from a previous game are
            // dropped rather than mixed in.
            pFleets = new Collection<Fleet>();
            eFleets = new Collection<Fleet>();

            //initialize solar systems
            systems.Add(new SolarSystem(0, 0, .2, .2, ebuild, "Sheol", ValbedorFaction.Enemy));
            // Enemy systems are added first so they hold indexes 0 to 2, left of Valbedor at index
            // 3, with the player systems at 4 to 6; Sheol carries the enemy's chosen build rate
            // and Eden the player's.
            systems.Add(new SolarSystem(0, 0, .2, .2, 10, "Azrael", ValbedorFaction.Enemy));
            systems.Add(new SolarSystem(0, 0, .2, .2, 5, "Verutum", ValbedorFaction.Enemy));
            // Only Valbedor gets a non-zero position and starts as the neutral, active system.
            SolarSystem valbedor = new SolarSystem(250, 250, .2, .2, 1, "Valbedor", ValbedorFaction.None);
            valbedor.Active = true;
            // All three selection fields point at Valbedor so the system scene opens with the
            // contested system both selected and focused.
            selectedSystem = valbedor;
            focusedSystem = valbedor;
            activeSystem = valbedor;
            systems.Add(valbedor);
            systems.Add(new SolarSystem(0, 0, .2, .2, 5, "Aegis", ValbedorFaction.Player));
            systems.Add(new SolarSystem(0, 0, .2, .2, 10, "Raguel", ValbedorFaction.Player));
            systems.Add(new SolarSystem(0, 0, .2, .2, pbuild, "Eden", ValbedorFaction.Player));
            focusedSystem = valbedor;

            // Both rally points start on the active system, so reinforcement waves go straight
            // onto the board until a rally point is moved.
            playerRallyPoint = valbedor;
            enemyRallyPoint = valbedor;

            //link solar systems with left/right neighbor system references
            for (int i = 0; i < systems.Count; i++)
            {
                // Builds the doubly linked chain EndTurn walks: systems[0] has no LeftSystem and
                // systems[6] no RightSystem, and running off either end is what triggers Victory
                // or Defeat.
                SolarSystem loopsys = systems[i];
                if (i > 0)
                    loopsys.LeftSystem = systems[i - 1];
                if (i < systems.Count - 1)
                    loopsys.RightSystem = systems[i + 1];
            }

            //initialize fleets
            eFleets.Add(new Fleet(esize, 0.2, activeSystem.EnemyStartingPoint, ValbedorFaction.Enemy));
            // One fleet per side, each on its side's starting hex of the active board; esize and
            // psize come from the difficulty choice.
            pFleets.Add(new Fleet(psize, 0.2, activeSystem.PlayerStartingPoint, ValbedorFaction.Player));

            //calculate total number of ships in each fleet
            calcSystemShipCount();
            // The starting fleet is the only entry in pFleets here, so selection lands on it if
            // nextPlayerFleet finds it able to act.
            selectedFleet = nextPlayerFleet();
            focusedFleet = selectedFleet;
            turn = PlanetSceneTurn.PlayerTurn;
            currentBattle = null;
            quittingDialogue = false;
            splittingDialogue = false;
            overproducingDialogue = false;
            turnsBeforeShipsBuilt = 10;
            // Starting fleets count as built ships, so the end screens include them among ships
            // built.
            totalEShipsBuilt = esize;
            totalPShipsBuilt = psize;
            // Both sides are cast to double before dividing, so 125 / 250 gives 0.5 instead of
            // integer 0.
            difficultyMultiplier = (double)psize / (double)esize;
            totalTurnsTaken = 0;
        }

        /// <summary>
        /// Updates the current state of the mouse
        /// </summary>
        private void UpdateMouse()
        {
            // Reads the mouse once per frame and derives the click flags the other handlers use;
            // Update calls it before the scene switch so every handler sees the same cursorPos and
            // flags.
            newState = Mouse.GetState();

            //count the number of updates the left button has been held down
            if (newState.LeftButton == ButtonState.Pressed)
                leftClickHeld++;
            else
                leftClickHeld = 0;

            // A click is a release: the button was pressed in the previous state still held in
            // mouse and is released now, so holding the button registers nothing until it is let
            // go.
            leftClicked = (newState.LeftButton == ButtonState.Released && mouse.LeftButton == ButtonState.Pressed);
            rightClicked = (newState.RightButton == ButtonState.Released && mouse.RightButton == ButtonState.Pressed);

            // The copy must come after the release tests; copying first would make the previous
            // and current states equal and no click would ever register.
            mouse = newState;

            // cursorPos is the float copy of the position that every hit test uses, mostly as
            // DistanceSquared against a fixed center.
            cursorPos = new Vector2(mouse.X, mouse.Y);
        }

        /// <summary>
        /// Updates input and states for the system scene if the game is in that state. UpdateMouse should
        /// be called before this.
        /// </summary>
        private void UpdateSystemScene()
        {
            // Hit tests compare squared distances, so 900 means a 30-pixel radius around each
            // button center; yes is at (595, 437) and no at (675, 437).
            if (quittingDialogue)
            {
                if (Vector2.DistanceSquared(cursorPos, new Vector2(595, 437)) < 900 && leftClicked)
                {
                    // Saving happens before the scene change, so quitting from the system view
                    // keeps the current board and totals.
                    saveGame();
                    scene = ValbedorScene.MainMenu;
                    if (!soundMuted)
                    {
                        buttonEffect.Play();
                        MediaPlayer.Play(menuBGMusic);
                    }
                }
                if (Vector2.DistanceSquared(cursorPos, new Vector2(675, 437)) < 900 && leftClicked)
                {
                    quittingDialogue = false;
                    if (!soundMuted)
                        buttonEffect.Play();
                }
            }
            // While the quit dialogue is open it takes every click: nothing behind it is selected.
            else if (overproducingDialogue)
            {
                // Overproducing trades one point of build rate for 20 ships now: a system building
                // 5 per wave drops to 4 and gains 20 ships at once, which are also added to
                // totalPShipsBuilt.
                if (Vector2.DistanceSquared(cursorPos, new Vector2(595, 437)) < 900 && leftClicked)
                {
                    selectedSystem.BuildRate = selectedSystem.BuildRate - 1;
                    overproducingDialogue = false;
                    selectedSystem.addShips(ValbedorFaction.Player, 20, newShipsHitFreq);
                    totalPShipsBuilt += 20;
                    if (!soundMuted)
                        buttonEffect.Play();
                }
                if (Vector2.DistanceSquared(cursorPos, new Vector2(675, 437)) < 900 && leftClicked)
                {
                    overproducingDialogue = false;
                    if (!soundMuted)
                        buttonEffect.Play();
                }
            }
            else
            {
                // Command buttons are tested first; their areas lie outside the 320 to 480 band
                // below, so one click cannot both press a button and pick a system.
                CheckSystemButtons();

                // Reset each frame so the hover highlight falls back to the selected system once
                // the cursor leaves the band.
                focusedSystem = selectedSystem;
                // The system band is the strip between y 320 and 480; within it x alone picks one
                // of seven columns whose right edges are 210, 385, 540, 740, 895 and 1070, with
                // everything further right belonging to systems[6].
                if (cursorPos.Y < 480 && cursorPos.Y > 320)
                {
                    // Each column repeats one pattern: hovering focuses the system, a left click
                    // selects it, and a right click moves the player's rally point there unless
                    // the system is enemy-owned or already the rally point.
                    if (cursorPos.X < 210)
                    {
                        focusedSystem = systems[0];
                        if (leftClicked)
                        {
                            selectedSystem = focusedSystem;
                            if (!soundMuted)
                                selectEffect.Play();
                        }
                        // Faction None passes this test, so the active system itself can be chosen
                        // as the rally point.
                        if (rightClicked && focusedSystem.Faction != ValbedorFaction.Enemy && !focusedSystem.Equals(playerRallyPoint))
                        {
                            changeRallyPoint(ValbedorFaction.Player, focusedSystem);
                            if (!soundMuted)
                                transportEffect.Play();
                        }
                    }
                    else if (cursorPos.X < 385)
                    {
                        focusedSystem = systems[1];
                        if (leftClicked)
                        {
                            selectedSystem = focusedSystem;
                            if (!soundMuted)
                                selectEffect.Play();
                        }
                        if (rightClicked && focusedSystem.Faction != ValbedorFaction.Enemy && !focusedSystem.Equals(playerRallyPoint))
                        {
                            changeRallyPoint(ValbedorFaction.Player, focusedSystem);
                            if (!soundMuted)
                                transportEffect.Play();
                        }
                    }
                    else if (cursorPos.X < 540)
                    {
                        focusedSystem = systems[2];
                        if (leftClicked)
                        {
                            selectedSystem = focusedSystem;
                            if (!soundMuted)
                                selectEffect.Play();
                        }
                        if (rightClicked && focusedSystem.Faction != ValbedorFaction.Enemy && !focusedSystem.Equals(playerRallyPoint))
                        {
                            changeRallyPoint(ValbedorFaction.Player, focusedSystem);
                            if (!soundMuted)
                                transportEffect.Play();
                        }
                    }
                    else if (cursorPos.X < 740)
                    {
                        focusedSystem = systems[3];
                        if (leftClicked)
                        {
                            selectedSystem = focusedSystem;
                            if (!soundMuted)
                                selectEffect.Play();
                        }
                        if (rightClicked && focusedSystem.Faction != ValbedorFaction.Enemy && !focusedSystem.Equals(playerRallyPoint))
                        {
                            changeRallyPoint(ValbedorFaction.Player, focusedSystem);
                            if (!soundMuted)
                                transportEffect.Play();
                        }
                    }
                    else if (cursorPos.X < 895)
                    {
                        focusedSystem = systems[4];
                        if (leftClicked)
                        {
                            selectedSystem = focusedSystem;
                            if (!soundMuted)
                                selectEffect.Play();
                        }
                        if (rightClicked && focusedSystem.Faction != ValbedorFaction.Enemy && !focusedSystem.Equals(playerRallyPoint))
                        {
                            changeRallyPoint(ValbedorFaction.Player, focusedSystem);
                            if (!soundMuted)
                                transportEffect.Play();
                        }
                    }
                    else if (cursorPos.X < 1070)
                    {
                        focusedSystem = systems[5];
                        if (leftClicked)
                        {
                            selectedSystem = focusedSystem;
                            if (!soundMuted)
                                selectEffect.Play();
                        }
                        if (rightClicked && focusedSystem.Faction != ValbedorFaction.Enemy && !focusedSystem.Equals(playerRallyPoint))
                        {
                            changeRallyPoint(ValbedorFaction.Player, focusedSystem);
                            if (!soundMuted)
                                transportEffect.Play();
                        }
                    }
                    else
                    {
                        // Any x at or beyond 1070 lands here, so the far right edge of the screen
                        // also maps to systems[6].
                        focusedSystem = systems[6];
                        if (leftClicked)
                        {
                            selectedSystem = focusedSystem;
                            if (!soundMuted)
                                selectEffect.Play();
                        }
                        if (rightClicked && focusedSystem.Faction != ValbedorFaction.Enemy && !focusedSystem.Equals(playerRallyPoint))
                        {
                            changeRallyPoint(ValbedorFaction.Player, focusedSystem);
                            if (!soundMuted)
                                transportEffect.Play();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves a side's rally point to target and, when neither the old rally point nor target is
        /// the active system, carries the ships stored at the old rally point across;
        /// UpdateSystemScene passes only ValbedorFaction.Player.
        /// </summary>
        private void changeRallyPoint(ValbedorFaction fac, SolarSystem target)
        {
            if (fac == ValbedorFaction.Player)
            {
                // Stored ships move only between two off-board systems. If the old rally point is
                // the active system its ships are already fleets on the board, and if target is
                // the active system the stored ships stay put until the next wave in EndTurn
                // forwards them.
                if (!playerRallyPoint.Equals(activeSystem) && !target.Equals(activeSystem))
                {
                    target.addShips(fac, playerRallyPoint.PNumShips, playerRallyPoint.PHitFreq);
                    playerRallyPoint.removeShips(ValbedorFaction.Player);
                }
                // The rally point moves even when no ships were transferred.
                playerRallyPoint = target;
            }
            else
            {
                if (!enemyRallyPoint.Equals(activeSystem) && !target.Equals(activeSystem))
                {
                    target.addShips(fac, enemyRallyPoint.PNumShips, enemyRallyPoint.PHitFreq);
                    enemyRallyPoint.removeShips(ValbedorFaction.Enemy);
                }
                enemyRallyPoint = target;
            }
        }

        /// <summary>
        /// Updates input and states for the planet scene if the game is in that state. UpdateMouse should
        /// be called before this.
        /// </summary>
        private void UpdatePlanetScene()
        {
            // Planet-scene dialogue buttons sit 20 pixels up and left of the system scene's: yes
            // at (575, 417) and no at (655, 417), both with a 30-pixel radius.
            if (quittingDialogue)
            {
                if (Vector2.DistanceSquared(cursorPos, new Vector2(575, 417)) < 900 && leftClicked)
                {
                    // Autosaves before leaving, so Continue on the main menu resumes from this
                    // frame's state.
                    saveGame();
                    scene = ValbedorScene.MainMenu;
                    if (!soundMuted)
                        MediaPlayer.Play(menuBGMusic);
                    if (!soundMuted)
                        buttonEffect.Play();
                }
                if (Vector2.DistanceSquared(cursorPos, new Vector2(655, 417)) < 900 && leftClicked)
                {
                    quittingDialogue = false;
                    if (!soundMuted)
                        buttonEffect.Play();
                }
            }
            else if (splittingDialogue)
            {
                // The more button sits where no would be and less where yes would be; both act
                // while the cursor stays over them, without waiting for a release.
                if (Vector2.DistanceSquared(cursorPos, new Vector2(655, 417)) < 900)
                {
                    // leftClickHeld is 1 on the first frame of a press, giving one step per press;
                    // after 30 held frames the size changes every frame, which at XNA's default 60
                    // updates a second starts after about half a second.
                    if ((leftClickHeld > 30) || leftClickHeld == 1)
                    {
                        splitFleetSize++;
                        // Raising the size is capped at the splitting fleet's ship count, and
                        // lowering is floored at 0.
                        if (splitFleetSize > selectedFleet.NumShips)
                            splitFleetSize = selectedFleet.NumShips;
                        if (!soundMuted && leftClicked)
                            buttonEffect.Play();
                    }
                }
                if (Vector2.DistanceSquared(cursorPos, new Vector2(575, 417)) < 900)
                {
                    if ((leftClickHeld > 30) || leftClickHeld == 1)
                    {
                        splitFleetSize--;
                        if (splitFleetSize < 0)
                            splitFleetSize = 0;
                        if (!soundMuted && leftClicked)
                            buttonEffect.Play();
                    }
                }

                // Only the splitting fleet's neighbors respond: each is unfocused, refocused if
                // the cursor is within 30 pixels, and a left or right release on an open one with
                // a nonzero size performs the split.
                foreach (Hex h in selectedFleet.CurrentHex.Neighbors)
                {
                    h.MouseFocused = false;
                    if (Vector2.DistanceSquared(h.Position, cursorPos) < 900)
                    {
                        h.MouseFocused = true;
                        if (rightClicked || leftClicked)
                        {
                            // A size of 0 never splits, so the dialogue stays open until a size is
                            // chosen or it is cancelled.
                            if (h.OpenForFleet && (splitFleetSize > 0))
                            {
                                if (!soundMuted)
                                    clickEffect.Play(.05f, 0f, 0f);
                                // The new fleet keeps the parent's hit frequency and is placed
                                // onto h by moveTo.
                                Fleet newFleet = new Fleet(splitFleetSize, selectedFleet.HitFreq, new Hex(100, 100, 0, 0, 0, 0), ValbedorFaction.Player);
                                newFleet.moveTo(h);
                                // Kill averages are recomputed for both fleets because their ship
                                // counts just changed.
                                selectedFleet.NumShips = selectedFleet.NumShips - splitFleetSize;
                                selectedFleet.calcAvgKillCounts();
                                newFleet.calcAvgKillCounts();
                                // The new fleet is appended to pFleets, so nextPlayerFleet reaches
                                // it after the older fleets.
                                pFleets.Add(newFleet);
                                // Blocks a second split of the same fleet until EndTurn clears the
                                // flag; CheckPlanetButtons checks it before opening the dialogue.
                                selectedFleet.SplitThisTurn = true;
                                // Moving every ship out removes the parent fleet, empties its hex
                                // and passes selection to the next fleet that can act, which may
                                // be null.
                                if (selectedFleet.NumShips <= 0)
                                {
                                    pFleets.Remove(selectedFleet);
                                    selectedFleet.CurrentHex.Occupant = null;
                                    selectedFleet = nextPlayerFleet();
                                }

                                //exit dialogue
                                doubleButtonDialogue = false;
                                splittingDialogue = false;
                            }
                        }
                    }
                }

                // Clicking the splitting fleet's own hex cancels the dialogue without any change.
                // A split of every ship can leave no fleet selected.
                if (selectedFleet != null)
                    selectedFleet.CurrentHex.MouseFocused = false;
                if (selectedFleet != null && Vector2.DistanceSquared(selectedFleet.CurrentHex.Position, cursorPos) < 900)
                {
                    selectedFleet.CurrentHex.MouseFocused = true;
                    if (rightClicked || leftClicked)
                    {
                        doubleButtonDialogue = false;
                        splittingDialogue = false;
                    }
                }
            }
            else if (currentBattle != null)
            {
                // Two buttons, fight and retreat, are offered only right after a PlayerFirstStrike
                // or EnemyAttack stage and never on a Victory or Defeat stage; every other stage
                // gets a single button.
                doubleButtonDialogue = ((currentBattle.LastStage == BattleStage.PlayerFirstStrike || currentBattle.LastStage == BattleStage.EnemyAttack) && currentBattle.Stage != BattleStage.Defeat && currentBattle.Stage != BattleStage.Victory);

                if (doubleButtonDialogue)
                {
                    // The left button, labelled fight in Draw, passes true to updateBattle and the
                    // right one, labelled retreat, passes false. The sound is chosen from the
                    // stage the battle is in before it advances.
                    if (Vector2.DistanceSquared(cursorPos, new Vector2(575, 417)) < 900 && leftClicked)
                    {
                        if (currentBattle.Stage == BattleStage.EnemyFirstStrike || currentBattle.Stage == BattleStage.PlayerFirstStrike || currentBattle.Stage == BattleStage.PlayerAttack || currentBattle.Stage == BattleStage.EnemyAttack)
                        {
                            if (!soundMuted)
                                attackEffect.Play(.2f, 0f, 0f);
                        }
                        else if (currentBattle.Stage == BattleStage.PlayerRetreat || currentBattle.Stage == BattleStage.EnemyRetreat)
                        {
                            if (!soundMuted)
                                retreatEffect.Play();
                        }
                        // updateBattle returns true once the battle is finished; only then are
                        // kill averages refreshed and currentBattle cleared, which returns input
                        // to the normal turn logic.
                        if (currentBattle.updateBattle(true))
                        {
                            // A player fleet that moved into this battle on the player's turn
                            // passes selection to the next fleet that can act.
                            if (turn == PlanetSceneTurn.PlayerTurn && currentBattle.PlayerFleet.Moved)
                                selectedFleet = nextPlayerFleet();

                            currentBattle.PlayerFleet.calcAvgKillCounts();
                            currentBattle.EnemyFleet.calcAvgKillCounts();
                            currentBattle = null;
                        }
                    }

                    if (Vector2.DistanceSquared(cursorPos, new Vector2(655, 417)) < 900 && leftClicked)
                    {
                        if (currentBattle.Stage == BattleStage.EnemyFirstStrike || currentBattle.Stage == BattleStage.PlayerFirstStrike || currentBattle.Stage == BattleStage.PlayerAttack || currentBattle.Stage == BattleStage.EnemyAttack)
                        {
                            if (!soundMuted)
                                attackEffect.Play(.2f, 0f, 0f);
                        }
                        else if (currentBattle.Stage == BattleStage.PlayerRetreat || currentBattle.Stage == BattleStage.EnemyRetreat)
                        {
                            if (!soundMuted)
                                retreatEffect.Play();
                        }

                        if (currentBattle.updateBattle(false))
                        {
                            if (turn == PlanetSceneTurn.PlayerTurn && currentBattle.PlayerFleet.Moved)
                                selectedFleet = nextPlayerFleet();

                            currentBattle.PlayerFleet.calcAvgKillCounts();
                            currentBattle.EnemyFleet.calcAvgKillCounts();
                            currentBattle = null;
                        }
                    }
                }
                else
                {
                    // With the single-button box, any left release anywhere advances the battle,
                    // not only one on the OK button that Draw shows.
                    if (leftClicked)
                    {
                        if (currentBattle.Stage == BattleStage.EnemyFirstStrike || currentBattle.Stage == BattleStage.PlayerFirstStrike || currentBattle.Stage == BattleStage.PlayerAttack || currentBattle.Stage == BattleStage.EnemyAttack)
                        {
                            if (!soundMuted)
                                attackEffect.Play(.2f, 0f, 0f);
                        }
                        else if (currentBattle.Stage == BattleStage.PlayerRetreat || currentBattle.Stage == BattleStage.EnemyRetreat)
                        {
                            if (!soundMuted)
                                retreatEffect.Play();
                        }
                        // The flag passed is chosen from the odds: without fightToTheLastMan, a
                        // player fleet at least 50 ships or 25 percent larger than the enemy gets
                        // false. For example 130 against 100 passes false because 130 is at least
                        // 125, while 110 against 100 passes true.
                        if (fightToTheLastMan == false && ((currentBattle.PlayerFleet.NumShips >= currentBattle.EnemyFleet.NumShips + 50) || (currentBattle.PlayerFleet.NumShips >= currentBattle.EnemyFleet.NumShips * 1.25)))
                        {
                            if (currentBattle.updateBattle(false))
                            {
                                if (turn == PlanetSceneTurn.PlayerTurn)
                                {
                                    // Here selection also moves on when the player fleet was
                                    // destroyed, not only when it has moved.
                                    if (currentBattle.PlayerFleet.NumShips <= 0 || currentBattle.PlayerFleet.Moved)
                                        selectedFleet = nextPlayerFleet();
                                }
                                currentBattle.PlayerFleet.calcAvgKillCounts();
                                currentBattle.EnemyFleet.calcAvgKillCounts();
                                currentBattle = null;
                            }
                        }
                        else
                        {
                            if (currentBattle.updateBattle(true))
                            {
                                if (turn == PlanetSceneTurn.PlayerTurn)
                                {
                                    if (currentBattle.PlayerFleet.NumShips <= 0 || currentBattle.PlayerFleet.Moved)
                                        selectedFleet = nextPlayerFleet();
                                }
                                currentBattle.PlayerFleet.calcAvgKillCounts();
                                currentBattle.EnemyFleet.calcAvgKillCounts();
                                currentBattle = null;
                            }
                        }
                    }
                }

                //dirty way to update fleet location if a fleet was wiped out in battle
                calcSystemShipCount();
            }
            else
            {
                // Normal turn input runs only with no dialogue open and no battle in progress.
                switch (turn)
                {
                    default:
                        break;
                    case PlanetSceneTurn.PlayerTurn:
                        // Buttons are checked first; the hex loop below still sees the same click,
                        // but the end-turn check further down excludes both button areas.
                        CheckPlanetButtons();
                        // The end-turn button can make EndTurn set activeSystem to null on Victory
                        // or Defeat within this same call, and then the board is not touched.
                        if (activeSystem == null)
                            break;

                        // Every hex's MouseFocused is rewritten each frame, so only hexes within
                        // 30 pixels of the cursor stay focused.
                        Hex[,] hexes = activeSystem.board.Hexes;
                        int colUpper = hexes.GetUpperBound(0);
                        int rowUpper = hexes.GetUpperBound(1);

                        for (int x = hexes.GetLowerBound(0); x <= colUpper; x++)
                        {
                            for (int y = hexes.GetLowerBound(1); y <= rowUpper; y++)
                            {
                                Hex h = hexes[x, y];
                                h.MouseFocused = false;
                                //check if user is trying to select or take action on fleet
                                if (Vector2.DistanceSquared(h.Position, cursorPos) < 900)
                                {
                                    h.MouseFocused = true;
                                    // A release on an empty visible hex drops the selection and a
                                    // release on a player fleet selects it; enemy-occupied and
                                    // invisible hexes leave the selection as it is.
                                    if (leftClicked)
                                    {
                                        //user is trying to deselect fleet
                                        if (h.Occupant == null && !h.Invisible && selectedFleet != null)
                                        {
                                            selectedFleet = null;
                                            // Consuming the click matters: with selectedFleet now
                                            // null, the end-turn check below would otherwise treat
                                            // the same release as a request for the next fleet or
                                            // the end of the turn.
                                            leftClicked = false;
                                        }
                                        //user is trying to select friendly fleet
                                        else if (h.Occupant != null && h.Occupant.Faction == ValbedorFaction.Player)
                                        {
                                            selectedFleet = h.Occupant;
                                            leftClicked = false;
                                            if (!soundMuted)
                                                selectEffect.Play();
                                        }
                                    }
                                }
                            }
                        }

                        // Orders are given by right-click, and the target hex comes from
                        // CurrentHex.closestNeighbor(cursorPos) rather than from the hex under the
                        // cursor.
                        if (selectedFleet != null)
                        {
                            //check if fleet is trying to take action
                            Hex closestNeighbor = selectedFleet.CurrentHex.closestNeighbor(cursorPos);
                            if (closestNeighbor != null)
                            {
                                // A gate is usable only when it belongs to the player and its
                                // WaitLeft has run down to 0, and only by a right-click.
                                if (closestNeighbor.MyGate != null && closestNeighbor.MyGate.WaitLeft == 0 && closestNeighbor.MyGate.Faction == ValbedorFaction.Player)
                                {
                                    if (rightClicked)
                                    {
                                        //removing ships from played and putting them on destination system rally point
                                        pFleets.Remove(selectedFleet);
                                        // Leaving through a gate takes the whole fleet off the
                                        // board: it leaves pFleets, its ships are added to the
                                        // gate's destination system, its hex is emptied and its
                                        // count is passed to activeSystem.removeShips. Using the
                                        // gate sets WaitLeft back to Interval.
                                        closestNeighbor.MyGate.WaitLeft = closestNeighbor.MyGate.Interval;
                                        closestNeighbor.MyGate.Destination.addShips(selectedFleet.Faction, selectedFleet.NumShips, selectedFleet.HitFreq);
                                        selectedFleet.CurrentHex.Occupant = null;
                                        activeSystem.removeShips(selectedFleet.Faction, selectedFleet.NumShips, selectedFleet.HitFreq);
                                        selectedFleet = null;
                                        focusedFleet = null;
                                        if (!soundMuted)
                                            transportEffect.Play();
                                    }
                                }
                                else if (selectedFleet != null)
                                {
                                    // A fleet may act if it has not moved this turn or if its
                                    // boost is ready (TurnsTilBoost at or below 0), which lets it
                                    // act again after moving.
                                    if (!selectedFleet.Moved || selectedFleet.TurnsTilBoost <= 0)
                                    {
                                        // Only adjacent hexes are legal targets; moveTo returns a
                                        // Battle when the move starts a fight and null otherwise.
                                        if (selectedFleet.CurrentHex.Neighbors.Contains(closestNeighbor))
                                        {
                                            if (rightClicked)
                                            {
                                                //fleet is trying to move to closestNeighbor
                                                currentBattle = selectedFleet.moveTo(closestNeighbor);
                                                // A plain move passes selection to the next fleet at
                                                // once; a battle keeps the selection and hands input
                                                // to the battle dialogue.
                                                if (currentBattle == null)
                                                {
                                                    if (!soundMuted)
                                                        clickEffect.Play(.05f, 0, 0);
                                                    selectedFleet = nextPlayerFleet();
                                                }
                                                else
                                                {
                                                    if (!soundMuted)
                                                        battleEffect.Play();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        //check if user is trying to end the turn
                        if (selectedFleet == null && leftClicked && Vector2.DistanceSquared(cursorPos, new Vector2(1150, 88)) >= 8100 && Vector2.DistanceSquared(cursorPos, new Vector2(226, 745)) >= 3000)
                        {
                            // The click-anywhere rule first picks the next fleet that can still
                            // act, and only when none exists does the turn end. The two distance
                            // tests in the condition keep a release on the end-turn or view-switch
                            // button from also landing here.
                            selectedFleet = nextPlayerFleet();
                            if (selectedFleet == null)
                            {
                                // Clearing every enemy Moved flag lets each enemy fleet act once
                                // during the enemy turn that EndTurn has just started.
                                EndTurn();
                                selectedFleet = null;
                                foreach (Fleet e in eFleets)
                                    e.Moved = false;
                            }
                            else
                            {
                                if (!soundMuted)
                                    selectEffect.Play();
                            }
                            // Consumed so nothing later in the frame reuses the release.
                            leftClicked = false;
                        }
                        break;
                    // The enemy moves one fleet per left click: the first unmoved fleet in
                    // eFleets, sorted nearest-first when EndTurn started this turn, runs through a
                    // fixed list of tactics in order and stops at the first attack or gang-up it
                    // commits to.
                    case PlanetSceneTurn.EnemyTurn:
                        if (leftClicked)
                        {
                            // Reset per click so only a last-resort attack chosen on this click
                            // makes the battle flow always pass true.
                            fightToTheLastMan = false;
                            //this is dirty, but no time to refactor.
                            //moving closer - both would have been killed with current movement code
                            bool foundEnemyFleet = false;
                            // Every path through the body for an unmoved fleet ends in break, so
                            // only one fleet acts per click, and the eFleets.Add of a king split
                            // is never followed by another step of this enumeration.
                            foreach (Fleet e in eFleets)
                            {
                                if (!e.Moved)
                                {
                                    // Reorders the fleet's neighbor list in place so hexes closer
                                    // to a player fleet come first; neighbors that hold a player
                                    // fleet, or are invisible or gate hexes, score 0 and go last.
                                    sortByDistanceToNearestPlayerFleet(e.CurrentHex.Neighbors);
                                    foundEnemyFleet = true;
                                    bool foundAnAttack = false;
                                    // The two-step attack needs TurnsTilBoost to be exactly 0: the
                                    // fleet steps onto an empty hex and then attacks from there in
                                    // the same click.
                                    if (e.TurnsTilBoost == 0)
                                    {
                                        //moving closer then attacking; must be before attack
                                        foreach (Hex hn in e.CurrentHex.Neighbors)
                                        {
                                            if (hn.Occupant == null && !hn.Invisible)
                                            {
                                                foreach (Hex hnn in hn.Neighbors)
                                                {
                                                    // hnn must hold a player fleet two steps away, not
                                                    // one already adjacent to the moving fleet.
                                                    if (!e.CurrentHex.Neighbors.Contains(hnn) && hnn.Occupant != null && hnn.Occupant.Faction == ValbedorFaction.Player)
                                                    {
                                                        // Attack rule shared by both attack tactics: go when
                                                        // the player fleet has at most 110 percent of our
                                                        // ships, or when we have 30 or fewer anyway. With
                                                        // 100 ships, a player fleet of 110 is attacked and
                                                        // one of 111 is not.
                                                        if (hnn.Occupant.NumShips <= 1.1 * e.NumShips || e.NumShips <= 30)
                                                        {
                                                            // Any other player fleet next to the staging hex
                                                            // with at least 75 percent of our ships blocks the
                                                            // step; with 100 ships a fleet of 75 blocks it and
                                                            // one of 74 does not.
                                                            bool noCounterAttack = true;
                                                            foreach (Hex hn2 in hn.Neighbors)
                                                            {
                                                                if (!hn2.Equals(hnn) && hn2.Occupant != null && hn2.Occupant.Faction == ValbedorFaction.Player && hn2.Occupant.NumShips >= 0.75 * e.NumShips)
                                                                {
                                                                    noCounterAttack = false;
                                                                    break;
                                                                }
                                                            }
                                                            if (noCounterAttack)
                                                            {
                                                                // Two moveTo calls in one click: the first is the
                                                                // step onto the staging hex, the second returns the
                                                                // Battle that becomes currentBattle.
                                                                e.moveTo(hn);
                                                                if (!soundMuted)
                                                                    clickEffect.Play(.05f, 0, 0);
                                                                if (!soundMuted)
                                                                    battleEffect.Play();
                                                                currentBattle = e.moveTo(hnn);
                                                                foundAnAttack = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // An attack ends this fleet's action for the click.
                                    if (foundAnAttack) //used 'descision points' :(
                                        break;
                                    //check for an attack...the basic one :)
                                    bool foundAnAttack2 = false;
                                    // Direct attack on an adjacent player fleet under the same 110
                                    // percent or 30-ship rule.
                                    foreach (Hex hn in e.CurrentHex.Neighbors)
                                    {
                                        if (hn.Occupant != null && hn.Occupant.Faction == ValbedorFaction.Player)
                                        {
                                            if (hn.Occupant.NumShips <= 1.1 * e.NumShips || e.NumShips <= 30)
                                            {
                                                currentBattle = e.moveTo(hn);

                                                if (!soundMuted)
                                                    battleEffect.Play();

                                                foundAnAttack2 = true;
                                            }
                                        }
                                    }
                                    if (foundAnAttack2)
                                        break;
                                    //set up the enemy king
                                    bool splitForKing = false;
                                    // A fleet of more than 30 ships checks for a big player fleet:
                                    // more than 60 ships and at least 130 percent of ours,
                                    // anywhere up to three steps away. With 50 ships a player
                                    // fleet of 70 qualifies and one of 60 does not.
                                    if (e.NumShips > 30)
                                    {
                                        // twos and threes collect every hex reachable in two and
                                        // three neighbor steps, duplicates and the fleet's own hex
                                        // included; with six neighbors per hex that is 36 and 216
                                        // entries. The three scans below together cover hexes one
                                        // to three steps away.
                                        Collection<Hex> twos = new Collection<Hex>();
                                        Collection<Hex> threes = new Collection<Hex>();
                                        foreach (Hex h1 in e.CurrentHex.Neighbors)
                                            foreach (Hex h2 in h1.Neighbors)
                                                twos.Add(h2);
                                        foreach (Hex h1twos in twos)
                                            foreach (Hex h3 in h1twos.Neighbors)
                                                threes.Add(h3);

                                        foreach (Hex h1 in e.CurrentHex.Neighbors)
                                        {
                                            if (h1.Occupant != null && h1.Occupant.Faction == ValbedorFaction.Player && h1.Occupant.NumShips > 60 && h1.Occupant.NumShips >= 1.3 * e.NumShips)
                                            {
                                                splitForKing = true;
                                                break;
                                            }
                                        }
                                        if (!splitForKing)
                                        {
                                            foreach (Hex h1 in twos)
                                            {
                                                if (h1.Occupant != null && h1.Occupant.Faction == ValbedorFaction.Player && h1.Occupant.NumShips > 60 && h1.Occupant.NumShips >= 1.3 * e.NumShips)
                                                {
                                                    splitForKing = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (!splitForKing)
                                        {
                                            foreach (Hex h1 in threes)
                                            {
                                                if (h1.Occupant != null && h1.Occupant.Faction == ValbedorFaction.Player && h1.Occupant.NumShips > 60 && h1.Occupant.NumShips >= 1.3 * e.NumShips)
                                                {
                                                    splitForKing = true;
                                                    break;
                                                }
                                            }
                                        }
                                        // Splits off half the ships, at most 20: 50 ships send 20
                                        // and 35 send 17. The new fleet goes to the first open
                                        // neighbor with no player fleet next to it; when no such
                                        // hex exists nothing splits.
                                        if (splitForKing)
                                        {
                                            int kingFleetSize = e.NumShips / 2;
                                            if (kingFleetSize > 20)
                                                kingFleetSize = 20;
                                            Hex target = null;
                                            foreach (Hex hn in e.CurrentHex.Neighbors)
                                            {
                                                if (hn.OpenForFleet)
                                                {
                                                    bool noCounterAttack2 = true;
                                                    foreach (Hex h2 in hn.Neighbors)
                                                    {
                                                        if (h2.Occupant != null && h2.Occupant.Faction == ValbedorFaction.Player)
                                                        {
                                                            noCounterAttack2 = false;
                                                            break;
                                                        }
                                                    }
                                                    if (noCounterAttack2)
                                                    {
                                                        target = hn;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (target != null)
                                            {
                                                // The remaining fleet then continues to the defense,
                                                // fallback and last-resort steps below; gang-up is
                                                // skipped whenever splitForKing is true, even if no
                                                // target hex was found.
                                                e.NumShips = e.NumShips - kingFleetSize;
                                                e.calcAvgKillCounts();
                                                Fleet newFleet = new Fleet(kingFleetSize, e.HitFreq, new Hex(100, 100, 0, 0, 0, 0), ValbedorFaction.Enemy);
                                                newFleet.moveTo(target);
                                                if (!soundMuted)
                                                    clickEffect.Play(.05f, 0, 0);
                                                eFleets.Add(newFleet);
                                            }
                                        }
                                    }

                                    //look for gang up
                                    Hex gangUpTarget = null;
                                    // Gang-up target: the largest adjacent enemy fleet whose hex
                                    // has no player fleet next to it; a later fleet replaces the
                                    // current choice only when it is strictly larger.
                                    foreach (Hex h1 in e.CurrentHex.Neighbors)
                                    {
                                        if (h1.Occupant != null && h1.Occupant.Faction == ValbedorFaction.Enemy)
                                        {
                                            bool noCounterAttack3 = true;
                                            foreach (Hex h2 in h1.Neighbors)
                                            {
                                                if (h2.Occupant != null && h2.Occupant.Faction == ValbedorFaction.Player)
                                                {
                                                    noCounterAttack3 = false;
                                                    break;
                                                }
                                            }
                                            if (noCounterAttack3)
                                            {
                                                if (gangUpTarget == null || gangUpTarget.Occupant.NumShips < h1.Occupant.NumShips)
                                                    gangUpTarget = h1;
                                            }
                                        }
                                    }
                                    if (gangUpTarget != null && !splitForKing)
                                    {
                                        // Joining is refused when any player fleet up to three
                                        // steps away has at least 150 percent of the combined
                                        // force, or when no player fleet is within three steps at
                                        // all. Example: 40 ships joining 60 make 100, and a player
                                        // fleet of 150 nearby cancels the move.
                                        int combinedShips = gangUpTarget.Occupant.NumShips + e.NumShips;
                                        //try to predict player resoponse with a rough calc
                                        //If the predicted resulting force of the player is far larger than
                                        //whatever I have, then don't try to gang up, rather, just try to defend
                                        bool goForGangUp = true;

                                        Collection<Hex> twos = new Collection<Hex>();
                                        Collection<Hex> threes = new Collection<Hex>();
                                        foreach (Hex h1 in e.CurrentHex.Neighbors)
                                            foreach (Hex h2 in h1.Neighbors)
                                                twos.Add(h2);
                                        foreach (Hex h1twos in twos)
                                            foreach (Hex h3 in h1twos.Neighbors)
                                                threes.Add(h3);

                                        // hadCloseCount records whether any player fleet was seen;
                                        // the second and third rings are scanned only while
                                        // goForGangUp is still true, so an early refusal stops the
                                        // scan.
                                        bool hadCloseCount = false;
                                        foreach (Hex h1 in e.CurrentHex.Neighbors)
                                        {
                                            if (h1.Occupant != null && h1.Occupant.Faction == ValbedorFaction.Player)
                                            {
                                                hadCloseCount = true;
                                                if (h1.Occupant.NumShips >= 1.5 * combinedShips)
                                                    goForGangUp = false;
                                            }
                                        }
                                        if (goForGangUp)
                                        {
                                            foreach (Hex h2 in twos)
                                            {
                                                if (h2.Occupant != null && h2.Occupant.Faction == ValbedorFaction.Player)
                                                {
                                                    hadCloseCount = true;
                                                    if (h2.Occupant.NumShips >= 1.5 * combinedShips)
                                                        goForGangUp = false;
                                                }
                                            }
                                        }
                                        if (goForGangUp)
                                        {
                                            foreach (Hex h3 in threes)
                                            {
                                                if (h3.Occupant != null && h3.Occupant.Faction == ValbedorFaction.Player)
                                                {
                                                    hadCloseCount = true;
                                                    if (h3.Occupant.NumShips >= 1.5 * combinedShips)
                                                        goForGangUp = false;
                                                }
                                            }
                                        }
                                        if (!hadCloseCount)
                                            goForGangUp = false;

                                        if (goForGangUp)
                                        {
                                            // The move targets the ally's occupied hex and ends
                                            // this fleet's action for the click.
                                            e.moveTo(gangUpTarget);
                                            if (!soundMuted)
                                                clickEffect.Play(.05f, 0, 0);
                                            break;
                                        }
                                    }

                                    //look for a easy defense
                                    foreach (Hex hn in e.CurrentHex.Neighbors)
                                    {
                                        // Easy defense: the first open neighbor, in the distance
                                        // order set above, with no adjacent player fleet of at
                                        // least 85 percent of our ships. With 100 ships, a
                                        // neighbor next to a player fleet of 90 is rejected and
                                        // one next to 80 is accepted.
                                        bool noEnemies = true;
                                        foreach (Hex hnn in hn.Neighbors)
                                        {
                                            if (hnn.Occupant != null && hnn.Occupant.Faction == ValbedorFaction.Player && hnn.Occupant.NumShips >= 0.85 * e.NumShips)
                                                noEnemies = false;
                                        }

                                        if (!hn.OpenForFleet)
                                            noEnemies = false;

                                        if (noEnemies)
                                        {
                                            e.moveTo(hn);
                                            if (!soundMuted)
                                                clickEffect.Play(.05f, 0, 0);
                                            break;
                                        }
                                    }

                                    // Fallback when nothing above has left the fleet marked as
                                    // moved: the first neighbor with no player fleet next to it at
                                    // all.
                                    if (!e.Moved)
                                    {
                                        foreach (Hex hs0 in e.CurrentHex.Neighbors)
                                        {
                                            bool safe = true;
                                            foreach (Hex hs1 in hs0.Neighbors)
                                            {
                                                if (hs1.Occupant != null && hs1.Occupant.Faction == ValbedorFaction.Player)
                                                {
                                                    safe = false;
                                                    break;
                                                }
                                            }
                                            if (safe)
                                            {
                                                e.moveTo(hs0);
                                                break;
                                            }
                                        }
                                    }

                                    //attack a neighboring player fleet if not done
                                    if (!e.Moved)
                                    {
                                        // Last resort: attack the first adjacent player fleet
                                        // whatever its size, and set fightToTheLastMan so the
                                        // one-button battle flow always passes true.
                                        foreach (Hex hn in e.CurrentHex.Neighbors)
                                        {
                                            if (hn.Occupant != null && hn.Occupant.Faction == ValbedorFaction.Player)
                                            {
                                                currentBattle = e.moveTo(hn);
                                                fightToTheLastMan = true;
                                                break;
                                            }
                                        }
                                    }

                                    // Reached on the split, defense, fallback and last-resort
                                    // paths, so the fleet counts as done whether or not it found a
                                    // move.
                                    e.Moved = true;
                                    break;
                                }
                            }
                            // When every enemy fleet has acted, the click ends the enemy turn
                            // instead: player Moved flags are cleared and the first player fleet
                            // that can act is selected.
                            if (!foundEnemyFleet)
                            {
                                EndTurn();

                                foreach (Fleet e in pFleets)
                                    e.Moved = false;
                                selectedFleet = nextPlayerFleet();
                            }
                        }
                        break;
                }
            }
        }

        //performs breadth first search starting at the given root hex for a player fleet of every
        //depth
        private int breadthFirstDistanceSearch(Hex root)
        {
            // Breadth-first search with q and d as parallel queues of hexes and depths; the first
            // player-occupied hex reached is the nearest, e.g. a player fleet two steps away
            // returns 2. It returns 0 when the root holds a player fleet, when the root is
            // invisible or a gate, when no player fleet is reachable, and when pFleets is empty.
            Collection<Hex> q = new Collection<Hex>();
            Collection<int> d = new Collection<int>();
            q.Add(root);
            d.Add(0);

            Collection<Hex> visited = new Collection<Hex>();
            // The pFleets.Count test ends the search at once when the player has no fleets, since
            // no hex could match.
            while (q.Count > 0 && pFleets.Count > 0)
            {
                //for our search, each node is weighted equally (for now)
                Hex temp = q[0];
                q.RemoveAt(0);
                int curDepth = d[0];
                d.RemoveAt(0);

                // Invisible and gate hexes are neither matched nor expanded, and a hex already
                // visited is skipped.
                if (!temp.Invisible && temp.MyGate == null && !visited.Contains(temp))
                {
                    //we would search for each type of fleet if there were multiple
                    visited.Add(temp);
                    // The first match in breadth-first order has the smallest depth, so the search
                    // can return at once.
                    if (temp.Occupant != null && temp.Occupant.Faction == ValbedorFaction.Player)
                        return curDepth;

                    //we can maybe make the search faster by checking the direction of the neighbor too, and
                    //only moving forward
                    foreach (Hex h in temp.Neighbors)
                    {
                        // Neighbors are queued even if already visited; the visited test at
                        // dequeue keeps each hex from being expanded twice.
                        q.Add(h);
                        d.Add(curDepth + 1);
                    }
                }
            }

            return 0;
        }

        //performs a sort of a copy of the given list in order of distance to closest player fleet
        private void sortByDistanceToNearestPlayerFleet(System.Collections.Generic.List<Hex> hexes)
        {
            // Reorders hexes in place by BFS distance. Each pass takes the largest distance from
            // position i onward and moves it to the front, so positive distances end up ascending
            // with zeros last. Trace: distances [0, 2, 1] become [2, 0, 1], then [1, 2, 0], and
            // the last pass changes nothing.
            Collection<int> ds = new Collection<int>();
            for (int i = 0; i < hexes.Count; i++)
            {
                ds.Add(breadthFirstDistanceSearch(hexes[i]));
            }
            for (int i = 0; i < hexes.Count; i++)
            {
                // maxDepth starts at 0 and only strictly larger values win, so once only zeros
                // remain maxDepthIndex stays 0 and the pass moves the front element onto itself,
                // leaving the list unchanged.
                int maxDepth = 0;
                int maxDepthIndex = 0;
                for (int j = i; j < hexes.Count; j++)
                {
                    if (ds[j] > maxDepth)
                    {
                        maxDepth = ds[j];
                        maxDepthIndex = j;
                    }
                }
                // Insert, then remove at index plus one, because the insert shifted the chosen
                // element one place right; ds is shifted the same way so each distance stays
                // paired with its hex.
                hexes.Insert(0, hexes[maxDepthIndex]);
                hexes.RemoveAt(maxDepthIndex + 1);
                ds.Insert(0, ds[maxDepthIndex]);
                ds.RemoveAt(maxDepthIndex + 1);
            }
        }

        //performs a sort of a copy of the given fleets in order of distance to closest player fleet
        private void sortByDistanceToNearestPlayerFleet(Collection<Fleet> fleets)
        {
            // Same selection passes on fleets, keyed by each fleet's hex; EndTurn uses it so the
            // enemy fleet nearest a player fleet acts first and fleets with no reachable player
            // fleet act last.
            Collection<int> ds = new Collection<int>();
            for (int i = 0; i < fleets.Count; i++)
            {
                ds.Add(breadthFirstDistanceSearch(fleets[i].CurrentHex));
            }
            for (int i = 0; i < fleets.Count; i++)
            {
                int maxDepth = 0;
                int maxDepthIndex = 0;
                for (int j = i; j < fleets.Count; j++)
                {
                    if (ds[j] > maxDepth)
                    {
                        maxDepth = ds[j];
                        maxDepthIndex = j;
                    }
                }
                fleets.Insert(0, fleets[maxDepthIndex]);
                fleets.RemoveAt(maxDepthIndex + 1);
                ds.Insert(0, ds[maxDepthIndex]);
                ds.RemoveAt(maxDepthIndex + 1);
            }
        }

        /// <summary>
        /// Picks the next fleet to act: the first fleet in pFleets that has not moved, else the
        /// first with its boost ready (TurnsTilBoost at or below 0), else null. A null result is
        /// what lets the click-anywhere rule end the player's turn.
        /// </summary>
        private Fleet nextPlayerFleet()
        {
            foreach (Fleet f in pFleets)
            {
                if (!f.Moved)
                    return f;
            }
            foreach (Fleet f in pFleets)
            {
                if (f.TurnsTilBoost <= 0)
                    return f;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the active system's ship counts from the fleets on its board: both sides are
        /// emptied with removeShips, then each fleet's ships are added back with its hit frequency.
        /// activeSystem must be non-null.
        /// </summary>
        private void calcSystemShipCount()
        {
            activeSystem.removeShips(ValbedorFaction.Enemy);
            activeSystem.removeShips(ValbedorFaction.Player);
            foreach (Fleet f in pFleets)
            {
                activeSystem.addShips(ValbedorFaction.Player, f.NumShips, f.HitFreq);
            }
            foreach (Fleet f in eFleets)
            {
                activeSystem.addShips(ValbedorFaction.Enemy, f.NumShips, f.HitFreq);
            }
        }

        private void saveGame()
        {
            // Writes one value per line and overwrites any earlier file: four stat lines, the
            // boundary index, then one build rate, one enemy count and one player count per
            // system, the turn word, the countdown, and each fleet list as a count followed by
            // five lines per fleet. loadGame reads the same order, so both must change together.
            StreamWriter sw = File.CreateText("Content/valbedor.save");

            //write game stats
            sw.WriteLine((totalEShipsBuilt).ToString());
            sw.WriteLine((totalPShipsBuilt).ToString());
            sw.WriteLine(totalTurnsTaken.ToString());
            sw.WriteLine(difficultyMultiplier.ToString());

            //write the number of idx of the solar system after which the solarsystems
            //become player solar systems in the array
            int indexOfFirstPlayerSolarSystem = 100;
            // Only the index of the first non-Enemy system is stored: the shown code keeps enemy
            // systems left of the active one and player systems right of it, so loadGame rebuilds
            // every faction from this one index. The value 100 means no such system was found.
            for (int i = 0; i < systems.Count; i++)
            {
                if (systems[i].Faction != ValbedorFaction.Enemy)
                {
                    indexOfFirstPlayerSolarSystem = i;
                    break;
                }
            }
            sw.WriteLine(indexOfFirstPlayerSolarSystem);

            //write each solar systems build rate, enemy ship count, player ship count
            for (int i = 0; i < systems.Count; i++)
            {
                sw.WriteLine((systems[i].BuildRate).ToString());
            }
            for (int i = 0; i < systems.Count; i++)
            {
                sw.WriteLine((systems[i].ENumShips).ToString());
            }
            for (int i = 0; i < systems.Count; i++)
            {
                sw.WriteLine((systems[i].PNumShips).ToString());
            }

            //write whose turn it is
            if (turn == PlanetSceneTurn.PlayerTurn)
                sw.WriteLine("Player");
            else
                sw.WriteLine("Enemy");

            //write turns until ships are built
            sw.WriteLine((turnsBeforeShipsBuilt).ToString());

            //write the player fleets and their numships, turnstilboost,
            //moved, and their current hex spacex and spacey
            sw.WriteLine((pFleets.Count).ToString());
            foreach (Fleet f in pFleets)
            {
                sw.WriteLine((f.NumShips).ToString());
                sw.WriteLine((f.TurnsTilBoost).ToString());
                // bool.ToString writes True or False, and loadGame compares against True.
                sw.WriteLine((f.Moved).ToString());
                // Position is saved as board coordinates, which loadGame uses to index
                // activeSystem.board.Hexes.
                sw.WriteLine((f.CurrentHex.SpaceX).ToString());
                sw.WriteLine((f.CurrentHex.SpaceY).ToString());
            }

            //write the enemy fleets and their numships, turnstilboost,
            //moved, and their current hex spacex and spacey
            sw.WriteLine((eFleets.Count).ToString());
            foreach (Fleet f in eFleets)
            {
                sw.WriteLine((f.NumShips).ToString());
                sw.WriteLine((f.TurnsTilBoost).ToString());
                sw.WriteLine(f.Moved.ToString());
                sw.WriteLine((f.CurrentHex.SpaceX).ToString());
                sw.WriteLine((f.CurrentHex.SpaceY).ToString());
            }

            sw.Close();
        }

        //attempts to load game and sets player to planet scene if possible.
        //returns true upon success; false otherwise
        private bool loadGame()
        {
            StreamReader sr = null;
            try
            {
                // OpenText throws when the file is missing, and the catch below turns that into a
                // false return.
                sr = File.OpenText("Content/valbedor.save");

                //initialize game state
                systems = new Collection<SolarSystem>();
                pFleets = new Collection<Fleet>();
                eFleets = new Collection<Fleet>();

                // pFleets was just emptied, so nextPlayerFleet returns null and the loaded game
                // starts with no fleet selected.
                selectedFleet = nextPlayerFleet();
                focusedFleet = selectedFleet;

                turn = PlanetSceneTurn.PlayerTurn;
                currentBattle = null;
                quittingDialogue = false;
                splittingDialogue = false;
                overproducingDialogue = false;
                turnsBeforeShipsBuilt = 10;

                //read game stats
                totalEShipsBuilt = int.Parse(sr.ReadLine());
                // Values are read back in exactly the order saveGame wrote them.
                totalPShipsBuilt = int.Parse(sr.ReadLine());
                totalTurnsTaken = int.Parse(sr.ReadLine());
                difficultyMultiplier = double.Parse(sr.ReadLine());

                int indexOfFirstPlayerSolarSystem = int.Parse(sr.ReadLine());
                // Systems are rebuilt in initializeNewGame's chain order with build rate 0 and
                // faction None; factions come from the stored index and rates from the lines read
                // below.
                systems.Add(new SolarSystem(0, 0, .2, .2, 0, "Sheol", ValbedorFaction.None));
                systems.Add(new SolarSystem(0, 0, .2, .2, 0, "Azrael", ValbedorFaction.None));
                systems.Add(new SolarSystem(0, 0, .2, .2, 0, "Verutum", ValbedorFaction.None));
                SolarSystem valbedor = new SolarSystem(0, 0, .2, .2, 0, "Valbedor", ValbedorFaction.None);
                selectedSystem = valbedor;
                focusedSystem = valbedor;
                activeSystem = valbedor;
                systems.Add(valbedor);
                systems.Add(new SolarSystem(0, 0, .2, .2, 0, "Aegis", ValbedorFaction.None));
                systems.Add(new SolarSystem(0, 0, .2, .2, 0, "Raguel", ValbedorFaction.None));
                systems.Add(new SolarSystem(0, 0, .2, .2, 0, "Eden", ValbedorFaction.None));
                focusedSystem = valbedor;

                playerRallyPoint = valbedor;
                enemyRallyPoint = valbedor;

                //set the faction of each solar system and find the active one
                for (int i = 0; i < systems.Count; i++)
                {
                    // Example: a stored index of 2 makes Sheol and Azrael Enemy, Verutum the
                    // active system, and the remaining four systems Player.
                    if (i < indexOfFirstPlayerSolarSystem)
                    {
                        systems[i].Faction = ValbedorFaction.Enemy;
                        systems[i].Active = false;
                    }
                    else if (i > indexOfFirstPlayerSolarSystem)
                    {
                        systems[i].Faction = ValbedorFaction.Player;
                        systems[i].Active = false;
                    }
                    else
                    {
                        // The active system also becomes both rally points, so an off-board rally
                        // point from before the save is not restored.
                        systems[i].Faction = ValbedorFaction.None;
                        systems[i].Active = true;
                        activeSystem = systems[i];
                        playerRallyPoint = systems[i];
                        enemyRallyPoint = systems[i];
                    }
                }
                //link solar systems with left/right neighbor system references
                for (int i = 0; i < systems.Count; i++)
                {
                    SolarSystem loopsys = systems[i];
                    if (i > 0)
                        loopsys.LeftSystem = systems[i - 1];
                    if (i < systems.Count - 1)
                        loopsys.RightSystem = systems[i + 1];
                }

                //read each solar systems build rate, enemy ship count, player ship count
                for (int i = 0; i < systems.Count; i++)
                {
                    // Build rates and counts overwrite whatever the constructors set; the active
                    // system's counts are recomputed from its fleets at the end.
                    systems[i].BuildRate = int.Parse(sr.ReadLine());
                }
                for (int i = 0; i < systems.Count; i++)
                {
                    systems[i].ENumShips = int.Parse(sr.ReadLine());
                }
                for (int i = 0; i < systems.Count; i++)
                {
                    systems[i].PNumShips = int.Parse(sr.ReadLine());
                }

                //read whose turn it is
                string turnRead = sr.ReadLine();
                // Any text other than Player resumes on the enemy's turn.
                if (turnRead == "Player")
                    turn = PlanetSceneTurn.PlayerTurn;
                else
                    turn = PlanetSceneTurn.EnemyTurn;

                //read turns until ships are built
                turnsBeforeShipsBuilt = int.Parse(sr.ReadLine());

                //read the player fleets and their numships, turnstilboost,
                //moved, and their current hex spacex and spacey
                int numPFleets = int.Parse(sr.ReadLine());
                for (int i = 0; i < numPFleets; i++)
                {
                    int numShips = int.Parse(sr.ReadLine());
                    int turnsToBoost = int.Parse(sr.ReadLine());
                    bool moved = (sr.ReadLine() == "True");
                    int spaceX = int.Parse(sr.ReadLine());
                    int spaceY = int.Parse(sr.ReadLine());

                    // Fleets get hit frequency 0.2 because the file does not store it.
                    Fleet f = new Fleet(numShips, 0.2, activeSystem.board.Hexes[spaceX, spaceY], ValbedorFaction.Player);
                    f.Moved = moved;
                    f.TurnsTilBoost = turnsToBoost;

                    pFleets.Add(f);
                }

                //read the enemy fleets and their numships, turnstilboost,
                //moved, and their current hex spacex and spacey
                int numEFleets = int.Parse(sr.ReadLine());
                for (int i = 0; i < numEFleets; i++)
                {
                    int numShips = int.Parse(sr.ReadLine());
                    int turnsToBoost = int.Parse(sr.ReadLine());
                    bool moved = (sr.ReadLine() == "True");
                    int spaceX = int.Parse(sr.ReadLine());
                    int spaceY = int.Parse(sr.ReadLine());

                    Fleet f = new Fleet(numShips, 0.2, activeSystem.board.Hexes[spaceX, spaceY], ValbedorFaction.Enemy);
                    f.Moved = moved;
                    f.TurnsTilBoost = turnsToBoost;

                    eFleets.Add(f);
                }

                //calculate total number of ships in each fleet
                calcSystemShipCount();

                // Recounting replaces the active system's saved counts with the sums of the loaded
                // fleets.
                sr.Close();
                return true;
            }
            catch
            {
                // Any exception, from a missing file to a bad number or an out-of-range hex
                // coordinate, lands here; fields assigned before the failure keep their new
                // values, and the caller stays on the main menu.
                if (sr != null)
                    sr.Close();
                return false;
            }
        }

        //ends the turn
        private void EndTurn()
        {
            // Called at the end of each player and enemy turn: it ages boosts, flips the turn,
            // runs the reinforcement wave when the countdown expires, then checks whether either
            // side's fleets are gone and, if so, moves the front one system and sets up the new
            // board.
            totalTurnsTaken++;
            foreach (Fleet f in pFleets)
            {
                // Boosts keep counting down below 0; any value at or below 0 means ready.
                f.TurnsTilBoost = f.TurnsTilBoost - 1;
                // Split limits exist only for player fleets, so only they are reset.
                f.SplitThisTurn = false;
            }
            foreach (Fleet f in eFleets)
                f.TurnsTilBoost = f.TurnsTilBoost - 1;

            if (turn == PlanetSceneTurn.PlayerTurn)
            {
                turn = PlanetSceneTurn.EnemyTurn;
                // Sorted as the enemy turn begins, so the one-fleet-per-click loop takes the enemy
                // fleets nearest a player fleet first.
                sortByDistanceToNearestPlayerFleet(eFleets);
            }
            else
            {
                turn = PlanetSceneTurn.PlayerTurn;

            }

            // Counts calls, not full rounds: from the starting value 10 a wave arrives on the
            // tenth call, after five player turns and five enemy turns.
            turnsBeforeShipsBuilt--;
            if (turnsBeforeShipsBuilt <= 0)
            {
                if (!soundMuted)
                    transportEffect.Play();
                turnsBeforeShipsBuilt = 10;

                //attempt to send enemies
                if (enemyRallyPoint.Equals(activeSystem) && activeSystem.Faction == ValbedorFaction.None)
                {
                    // Reinforces the defense only while enemyRallyPoint is the active system and
                    // the enemy trails by at least 50 ships yet still holds at least 40 percent of
                    // the player's count: 150 against 300 qualifies, 100 against 300 does not
                    // (0.33).
                    if (activeSystem.ENumShips <= activeSystem.PNumShips - 50 && ((double)(activeSystem.ENumShips) / activeSystem.PNumShips >= .4))
                    {
                        // Package size in build-rate points: (300 - 150) / 20 + 2 = 9. With the
                        // starting rates, Verutum's 5 points give 100 ships and drop it to 0, and
                        // the remaining 4 points come from Azrael as 80 ships, leaving it at 6.
                        int packageSize = (activeSystem.PNumShips - activeSystem.ENumShips) / 20 + 2;
                        if (packageSize > 0)
                        {
                            SolarSystem current = activeSystem.LeftSystem;
                            // Stops at the end of the chain or at the first system with no build
                            // rate left. These ships are added to the donor systems, and the
                            // per-system loop below forwards them to the rally point in this same
                            // call unless the rally point moves first.
                            while (current != null && current.BuildRate > 0)
                            {
                                if (current.BuildRate >= packageSize)
                                {
                                    current.addShips(ValbedorFaction.Enemy, packageSize * 20, newShipsHitFreq);
                                    totalEShipsBuilt += (packageSize * 20);
                                    current.BuildRate = current.BuildRate - packageSize;
                                    break;
                                }
                                else
                                {
                                    current.addShips(ValbedorFaction.Enemy, current.BuildRate * 20, newShipsHitFreq);
                                    totalEShipsBuilt += (current.BuildRate * 20);
                                    packageSize = packageSize - current.BuildRate;
                                    current.BuildRate = 0;
                                    current = current.LeftSystem;
                                }
                            }
                        }
                    }
                }
                if (activeSystem.LeftSystem != null)
                {
                    // The enemy rally point falls back to the next system left once the enemy
                    // holds 40 percent or less of the player's ships here. The division is in
                    // double, so 0 player ships gives infinity or NaN and the test is false.
                    if (activeSystem.Faction == ValbedorFaction.Player || activeSystem.ENumShips / (double)activeSystem.PNumShips <= .4)
                        enemyRallyPoint = activeSystem.LeftSystem;
                }

                // Production: each player system adds its BuildRate in ships (15 for Eden on
                // Trivial) and each enemy system its own, then the system's whole stock is
                // forwarded to its side's rally point. Only when that rally point is the active
                // system do the ships become a new fleet on the board; otherwise they wait there.
                foreach (SolarSystem s in systems)
                {
                    if (s.Faction == ValbedorFaction.Player)
                    {
                        s.addShips(ValbedorFaction.Player, s.BuildRate, newShipsHitFreq);
                        totalPShipsBuilt += (s.BuildRate);

                        // The fleet is sized from the system's entire player stock, so ships
                        // stored there from earlier waves are included.
                        Fleet f = new Fleet(s.PNumShips, s.PHitFreq, new Hex(100, 100, 0, 0, 0, 0), ValbedorFaction.Player);
                        if (f.NumShips > 0)
                        {
                            // A rally point keeps its own stock; other systems hand theirs over
                            // and are emptied with removeShips.
                            if (!s.Equals(playerRallyPoint))
                            {
                                playerRallyPoint.addShips(f.Faction, f.NumShips, f.HitFreq);
                                s.removeShips(ValbedorFaction.Player);
                            }

                            if (playerRallyPoint.Active)
                            {
                                pFleets.Add(f);
                                // The new fleet is placed in two moves, onto a gate hex and then
                                // onto the side's entry point.
                                f.moveTo(playerRallyPoint.RightGate.MyHex);
                                f.moveTo(playerRallyPoint.PlayerEntryPoint);
                            }
                        }
                    }
                    else if (s.Faction == ValbedorFaction.Enemy)
                    {
                        // Enemy production follows the same pattern with the enemy counts,
                        // enemyRallyPoint and EnemyEntryPoint.
                        s.addShips(ValbedorFaction.Enemy, s.BuildRate, newShipsHitFreq);
                        totalEShipsBuilt += (s.BuildRate);

                        Fleet f = new Fleet(s.ENumShips, s.EHitFreq, new Hex(100, 100, 0, 0, 0, 0), ValbedorFaction.Enemy);
                        if (f.NumShips > 0)
                        {
                            if (!s.Equals(enemyRallyPoint))
                            {
                                enemyRallyPoint.addShips(f.Faction, f.NumShips, f.HitFreq);
                                s.removeShips(ValbedorFaction.Enemy);
                            }

                            if (enemyRallyPoint.Active)
                            {
                                eFleets.Add(f);
                                f.moveTo(playerRallyPoint.LeftGate.MyHex);
                                f.moveTo(enemyRallyPoint.EnemyEntryPoint);
                            }
                        }
                    }
                }
            }

            //check to see if any fleets were lost
            if (pFleets.Count <= 0)
            {
                // The player has no fleets left on the board: the enemy takes the system and the
                // fight moves one system right, into the player's side of the chain.
                if (!soundMuted)
                    transportEffect.Play();
                //the player has lost this battle. Retreat to another system
                Fleet eFleet = new Fleet(activeSystem.ENumShips, activeSystem.EHitFreq, new Hex(100, 100, 0, 0, 0, 0), ValbedorFaction.Enemy);
                // The enemy's ships leave the lost system only when there is a next system for
                // them to fight in; eFleet already holds their count.
                if (activeSystem.RightSystem != null)
                    activeSystem.removeShips(ValbedorFaction.Enemy);
                activeSystem.Faction = ValbedorFaction.Enemy;

                scene = ValbedorScene.SystemScene;
                activeSystem.Active = false;
                // Running off the right end of the chain is the defeat condition, and the return
                // skips the autosave.
                activeSystem = activeSystem.RightSystem;
                if (activeSystem == null)
                {
                    scene = ValbedorScene.Defeat;
                    if (!soundMuted)
                        MediaPlayer.Play(defeatMusic);
                    return;
                }
                // The new contested system is reset as a fresh battlefield: faction None, both
                // rally points on it, a full countdown and a rebuilt board.
                activeSystem.Active = true;
                activeSystem.Faction = ValbedorFaction.None;
                enemyRallyPoint = activeSystem;
                playerRallyPoint = activeSystem;
                turnsBeforeShipsBuilt = 10;
                selectedSystem = activeSystem;
                activeSystem.initializeBoard();

                eFleets = new Collection<Fleet>();
                eFleets.Add(eFleet);
                eFleet.moveTo(activeSystem.EnemyEntryPoint);

                pFleets = new Collection<Fleet>();
                // The defending player fleet is the system's stock plus one wave of its build
                // rate: 40 stored ships and a rate of 5 give 45, and an empty system gives 5.
                if (activeSystem.PNumShips > 0)
                    pFleets.Add(new Fleet(activeSystem.PNumShips + activeSystem.BuildRate, activeSystem.PHitFreq, activeSystem.PlayerStartingPoint, ValbedorFaction.Player));
                else
                    pFleets.Add(new Fleet(activeSystem.BuildRate, activeSystem.PHitFreq, activeSystem.PlayerStartingPoint, ValbedorFaction.Player));

                totalPShipsBuilt += activeSystem.BuildRate;

                calcSystemShipCount();
            }
            else if (eFleets.Count <= 0)
            {
                if (!soundMuted)
                    transportEffect.Play();

                //the enemy has lost this battle. Advance to the next system.
                Fleet pFleet = new Fleet(activeSystem.PNumShips, activeSystem.PHitFreq, new Hex(100, 100, 0, 0, 0, 0), ValbedorFaction.Player);
                // Mirror of the loss case: the player takes the system and the front moves one
                // system left.
                if (activeSystem.LeftSystem != null)
                    activeSystem.removeShips(ValbedorFaction.Player);
                activeSystem.Faction = ValbedorFaction.Player;

                scene = ValbedorScene.SystemScene;
                activeSystem.Active = false;
                // Running off the left end of the chain is the victory condition, and the return
                // skips the autosave.
                activeSystem = activeSystem.LeftSystem;
                if (activeSystem == null)
                {
                    scene = ValbedorScene.Victory;
                    if (!soundMuted)
                        MediaPlayer.Play(victoryMusic);
                    return;
                }
                activeSystem.Active = true;
                activeSystem.Faction = ValbedorFaction.None;
                enemyRallyPoint = activeSystem;
                playerRallyPoint = activeSystem;
                turnsBeforeShipsBuilt = 10;
                selectedSystem = activeSystem;
                activeSystem.initializeBoard();

                pFleets = new Collection<Fleet>();
                pFleets.Add(pFleet);
                pFleet.moveTo(activeSystem.PlayerEntryPoint);

                // The arriving fleet's ships are added to the new system's player count.
                activeSystem.addShips(ValbedorFaction.Player, pFleet.NumShips, .2);
                // The defender turns its whole build rate into ships at 20 per point and keeps
                // none: a rate of 5 gives 100 ships and leaves 0, so if the player later takes
                // this system it adds nothing per wave.
                activeSystem.addShips(ValbedorFaction.Enemy, activeSystem.BuildRate * 20, newShipsHitFreq);
                totalEShipsBuilt += (activeSystem.BuildRate * 20);
                activeSystem.BuildRate = 0;

                // Extra defenders are pulled from systems further left. Example: 200 arriving
                // player ships against 100 defenders give (200 - 100) / 20 + 5 = 10 points, and a
                // left neighbor with rate 10 pays all of it as 200 ships. Integer division
                // truncates toward zero, so 50 against 200 gives -7 + 5 = -2 and no package.
                int packageSize = (activeSystem.PNumShips - activeSystem.ENumShips) / 20 + 5;
                if (packageSize > 0)
                {
                    SolarSystem current = activeSystem.LeftSystem;
                    // Unlike the wave code above, these ships go straight to the active system,
                    // not to the donor system.
                    while (current != null && current.BuildRate > 0)
                    {
                        if (current.BuildRate >= packageSize)
                        {
                            activeSystem.addShips(ValbedorFaction.Enemy, packageSize * 20, newShipsHitFreq);
                            totalEShipsBuilt += (packageSize * 20);
                            current.BuildRate = current.BuildRate - packageSize;
                            break;
                        }
                        else
                        {
                            activeSystem.addShips(ValbedorFaction.Enemy, current.BuildRate * 20, newShipsHitFreq);
                            totalEShipsBuilt += (current.BuildRate * 20);
                            packageSize = packageSize - current.BuildRate;
                            current.BuildRate = 0;
                            current = current.LeftSystem;
                        }
                    }
                }

                eFleets = new Collection<Fleet>();
                // All defenders form one fleet on the enemy starting hex; with none, eFleets stays
                // empty and the next EndTurn counts this system as won too.
                if (activeSystem.ENumShips > 0)
                    eFleets.Add(new Fleet(activeSystem.ENumShips, activeSystem.EHitFreq, activeSystem.EnemyStartingPoint, ValbedorFaction.Enemy));

                calcSystemShipCount();
            }
            else
            {
                if (!soundMuted)
                    changeTurnEffect.Play();
            }

            // Autosaves after each turn change that leaves the game running.
            saveGame();
        }

        /// <summary>
        /// Checks the save and quit button and the mute button. UpdateMouse should
        /// be called before this.
        /// </summary>
        private void CheckMenuButtons()
        {
            // Save-and-quit is the 120 by 60 box in the top-left corner; clearing leftClicked
            // stops the scene handler that runs next in Update from acting on the same release.
            if (cursorPos.X < 120 && cursorPos.Y < 60 && leftClicked)
            {
                leftClicked = false;
                quittingDialogue = true;
                doubleButtonDialogue = true;
                if (!soundMuted)
                    buttonEffect.Play();
            }

            // Mute toggle with a radius of about 24.5 pixels around (40, 90). Unmuting starts the
            // in-game song, muting stops all music, and sound effects are skipped by the
            // soundMuted checks at each Play call.
            if (Vector2.DistanceSquared(new Vector2(40, 90), cursorPos) < 600 && leftClicked)
            {
                leftClicked = false;
                soundMuted = !soundMuted;
                if (!soundMuted)
                    MediaPlayer.Play(gameBGMusic);
                else
                    MediaPlayer.Stop();
            }
        }

        /// <summary>
        /// Checks the command buttons of the planet scene. UpdateMouse should
        /// be called before this.
        /// </summary>
        private void CheckPlanetButtons()
        {
            //check if user is splitting fleet
            if (Vector2.DistanceSquared(cursorPos, new Vector2(104, 657)) < 2500 && leftClicked && selectedFleet != null && !selectedFleet.SplitThisTurn)
            {
                // Opens the split dialogue for a selected fleet that has not split this turn,
                // starting at 20 ships each time.
                splittingDialogue = true;
                splitFleetSize = 20;
                doubleButtonDialogue = true;
                if (!soundMuted)
                    buttonEffect.Play();
            }

            //check if user is trying to switch scene to next turn
            if (Vector2.DistanceSquared(cursorPos, new Vector2(226, 745)) < 3000 && leftClicked)
            {
                // Ending the turn here also clears the selection and all enemy Moved flags, the
                // same steps as the click-anywhere path.
                EndTurn();
                selectedFleet = null;
                foreach (Fleet e in eFleets)
                    e.Moved = false;
                if (!soundMuted)
                    buttonEffect.Play();
            }

            //check if user is trying to switch to system scene
            if (Vector2.DistanceSquared(cursorPos, new Vector2(1150, 88)) < 8100 && leftClicked)
            {
                // Switching views keeps all game state; selectedSystem is pointed at the active
                // system so the system view opens on it.
                scene = ValbedorScene.SystemScene;
                selectedSystem = activeSystem;
                if (!soundMuted)
                    buttonEffect.Play();
            }
        }

        private void CheckSystemButtons()
        {
            //check if user is overproducing ships

            if (Vector2.DistanceSquared(cursorPos, new Vector2(104, 657)) < 2500 && leftClicked && selectedSystem.BuildRate > 0 && selectedSystem.Faction == ValbedorFaction.Player)
            {
                // Overproduction is offered only for player systems with build rate left, the same
                // test Draw uses for the button's label and highlight.
                overproducingDialogue = true;
                if (!soundMuted)
                    buttonEffect.Play();
            }

            //check if user is trying to switch scene to next turn
            if (Vector2.DistanceSquared(cursorPos, new Vector2(226, 745)) < 3000 && leftClicked)
            {
                // The system view has its own end-turn button; afterwards it returns to the planet
                // view unless EndTurn ended the game and cleared activeSystem.
                EndTurn();
                selectedFleet = null;
                foreach (Fleet e in eFleets)
                    e.Moved = false;
                if (activeSystem != null)
                    scene = ValbedorScene.PlanetScene;
                if (!soundMuted)
                    buttonEffect.Play();
            }

            //check if user is trying to switch to planet scene
            if (Vector2.DistanceSquared(cursorPos, new Vector2(1150, 88)) < 8100 && leftClicked)
            {
                scene = ValbedorScene.PlanetScene;
                if (!soundMuted)
                    buttonEffect.Play();
            }
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
                this.Exit();

            // Escape exits from any scene; UpdateMouse runs before the scene switch so every
            // handler below sees this frame's clicks.
            UpdateMouse();

            switch (scene)
            {
                case ValbedorScene.PlanetScene:
                    // Menu buttons are checked before the scene logic in both play scenes, on
                    // either side's turn and during battles.
                    CheckMenuButtons();
                    UpdatePlanetScene();
                    break;
                case ValbedorScene.SystemScene:
                    CheckMenuButtons();
                    UpdateSystemScene();
                    break;
                case ValbedorScene.AdvancedRules:
                    if (leftClicked)
                    {
                        scene = ValbedorScene.MainMenu;
                        if (!soundMuted)
                            buttonEffect.Play();
                    }
                    break;
                case ValbedorScene.Credits:
                    if (leftClicked)
                    {
                        scene = ValbedorScene.MainMenu;
                        if (!soundMuted)
                            buttonEffect.Play();
                    }
                    break;
                case ValbedorScene.Defeat:
                    // Leaving Victory or Defeat goes to the title screen and restarts the menu
                    // song.
                    if (!soundMuted && leftClicked)
                        MediaPlayer.Play(menuBGMusic);
                    if (leftClicked)
                    {
                        scene = ValbedorScene.Title;
                    }
                    break;
                case ValbedorScene.HowToPlay:
                    if (leftClicked)
                    {
                        // Buttons are 70-pixel horizontal bands tested on y only; x is ignored.
                        if (cursorPos.Y > 545 && cursorPos.Y <= 615)
                        {
                            if (!soundMuted)
                                buttonEffect.Play();
                            scene = ValbedorScene.MainMenu;
                        }
                        else if (cursorPos.Y > 615 && cursorPos.Y <= 685)
                        {
                            if (!soundMuted)
                                buttonEffect.Play();
                            scene = ValbedorScene.AdvancedRules;
                        }
                    }
                    break;
                case ValbedorScene.Title:
                    if (leftClicked)
                    {
                        scene = ValbedorScene.MainMenu;
                        if (!soundMuted)
                            buttonEffect.Play();
                    }
                    break;
                case ValbedorScene.Victory:
                    if (!soundMuted && leftClicked)
                        MediaPlayer.Play(menuBGMusic);
                    if (leftClicked)
                    {
                        scene = ValbedorScene.Title;
                    }
                    break;
                case ValbedorScene.MainMenu:
                    // The save-and-quit yes handlers switch to MainMenu with quittingDialogue
                    // still set, so it is reset here on every menu frame.
                    quittingDialogue = false;
                    if (leftClicked)
                    {
                        if (cursorPos.Y > 265 && cursorPos.Y <= 335)
                        {
                            scene = ValbedorScene.DifficultySelection;
                            if (!soundMuted)
                                buttonEffect.Play();
                        }
                        if (cursorPos.Y > 335 && cursorPos.Y <= 405)
                        {
                            // A failed load leaves the menu on screen with no message.
                            if (loadGame())
                            {
                                scene = ValbedorScene.PlanetScene;
                                if (!soundMuted)
                                    buttonEffect.Play();
                                if (!soundMuted)
                                    MediaPlayer.Play(gameBGMusic);
                            }
                        }
                        if (cursorPos.Y > 405 && cursorPos.Y <= 475)
                        {
                            scene = ValbedorScene.HowToPlay;
                            if (!soundMuted)
                                buttonEffect.Play();
                        }
                        if (cursorPos.Y > 475 && cursorPos.Y <= 545)
                        {
                            scene = ValbedorScene.Credits;
                            if (!soundMuted)
                                buttonEffect.Play();
                        }
                        if (cursorPos.Y > 545 && cursorPos.Y <= 615)
                        {
                            if (!soundMuted)
                                buttonEffect.Play();
                            Exit();
                        }
                    }
                    break;
                case ValbedorScene.DifficultySelection:
                    if (leftClicked)
                    {
                        // Difficulty bands reuse the main-menu y ranges; the 475 to 545 band has
                        // no button.
                        if (cursorPos.Y > 265 && cursorPos.Y <= 335)
                        {
                            scene = ValbedorScene.PlanetScene;
                            if (!soundMuted)
                                MediaPlayer.Play(gameBGMusic);
                            if (!soundMuted)
                                buttonEffect.Play();
                            // Arguments are player build rate, enemy build rate, player fleet and
                            // enemy fleet: Trivial 15/10/250/125, Fair 15/15/250/250, Ruthless
                            // 10/15/125/250.
                            initializeNewGame(15, 10, 250, 125);
                        }
                        if (cursorPos.Y > 335 && cursorPos.Y <= 405)
                        {
                            scene = ValbedorScene.PlanetScene;
                            if (!soundMuted)
                                MediaPlayer.Play(gameBGMusic);
                            if (!soundMuted)
                                buttonEffect.Play();
                            initializeNewGame(15, 15, 250, 250);
                        }
                        if (cursorPos.Y > 405 && cursorPos.Y <= 475)
                        {
                            scene = ValbedorScene.PlanetScene;
                            if (!soundMuted)
                                MediaPlayer.Play(gameBGMusic);
                            if (!soundMuted)
                                buttonEffect.Play();
                            initializeNewGame(10, 15, 125, 250);
                        }
                        if (cursorPos.Y > 545 && cursorPos.Y <= 615)
                        {
                            if (!soundMuted)
                                buttonEffect.Play();
                            scene = ValbedorScene.MainMenu;
                        }
                    }
                    break;
            }
            base.Update(gameTime);
        }

        #endregion

        #region Draw

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // Deferred sorting draws in call order, so each later Draw call lands on top; the
            // layering in every scene below depends on the order of the calls.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // Set while drawing the hex grid when a gate hex is hovered, and read by the info
            // panel later in the same Draw.
            Gate focusedGate = null;

            switch (scene)
            {
                // Planet scene layers, bottom to top: system backdrop, hex highlights, labels and
                // command frame, the system's foreground overlay, fleets, then any dialogue.
                case ValbedorScene.PlanetScene:
                    #region Galaxy Drawing
                    #region Background Code

                    //draws the background of the active system
                    if (activeSystem.Name == "Aegis")
                    {
                        spriteBatch.Draw(aegisSSTex, Vector2.Zero, Color.White);
                    }
                    else if (activeSystem.Name == "Azrael")
                    {
                        spriteBatch.Draw(azraelSSTex, Vector2.Zero, Color.White);
                    }
                    else if (activeSystem.Name == "Eden")
                    {
                        spriteBatch.Draw(edenSSTex, Vector2.Zero, Color.White);
                    }
                    else if (activeSystem.Name == "Valbedor")
                    {
                        spriteBatch.Draw(valbedorSSTex, Vector2.Zero, Color.White);
                    }
                    else if (activeSystem.Name == "Sheol")
                    {
                        spriteBatch.Draw(sheolSSTex, Vector2.Zero, Color.White);
                    }
                    else if (activeSystem.Name == "Raguel")
                    {
                        spriteBatch.Draw(RaguelSSTex, Vector2.Zero, Color.White);
                    }
                    else
                    {
                        // Verutum and any other unmatched name fall through to Verutum's backdrop.
                        spriteBatch.Draw(verutumSSTex, Vector2.Zero, Color.White);
                    }
                    #endregion

                    //draw string about save and quit
                    if (turn == PlanetSceneTurn.PlayerTurn && currentBattle == null)
                    {
                        // Same 120 by 60 box as CheckMenuButtons; the label shows only on the
                        // player's turn outside battles.
                        if (cursorPos.X < 120 && cursorPos.Y < 60)
                        {
                            if (mouse.LeftButton == ButtonState.Released)
                                spriteBatch.DrawString(font, "SAVE AND\n    QUIT", new Vector2(10, 10), Color.Blue);
                            else
                                spriteBatch.DrawString(font, "SAVE AND\n    QUIT", new Vector2(10, 10), Color.DarkBlue);
                        }
                        else
                        {
                            spriteBatch.DrawString(font, "SAVE AND\n    QUIT", new Vector2(10, 10), Color.LightGray);
                        }
                    }
                    #region Highlights the Hex that the Selected Fleet is on
                    // The selected fleet's own hex is green when it has not moved, yellow when it
                    // has moved and TurnsTilBoost is 0, and red for any other value.
                    if (selectedFleet != null && currentBattle == null && !quittingDialogue && !splittingDialogue)
                    {
                        if (selectedFleet.Moved)
                        {
                            if (selectedFleet.TurnsTilBoost == 0)
                                spriteBatch.Draw(yellowHexTex, selectedFleet.CurrentHex.Position, null, Color.White, 0.0f, selectedFleet.CurrentHex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                            else
                                spriteBatch.Draw(redHexTex, selectedFleet.CurrentHex.Position, null, Color.White, 0.0f, selectedFleet.CurrentHex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                        }
                        else
                        {
                            spriteBatch.Draw(greenHexTex, selectedFleet.CurrentHex.Position, null, Color.White, 0.0f, selectedFleet.CurrentHex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                        }
                    }
                    #endregion

                    #region Drawing Colored Hexes
                    // Draw writes focusedFleet: it starts as the selected fleet and the hex loop
                    // below replaces it with any hovered occupant, so hovering shows another
                    // fleet's details.
                    focusedFleet = selectedFleet;
                    Hex[,] hexes = activeSystem.board.Hexes;
                    int colUpper = hexes.GetUpperBound(0);
                    int rowUpper = hexes.GetUpperBound(1);

                    for (int x = hexes.GetLowerBound(0); x <= colUpper; x++)
                    {
                        for (int y = hexes.GetLowerBound(1); y <= rowUpper; y++)
                        {
                            Hex hex = hexes[x, y];
                            // Invisible hexes get no fill at all.
                            if (!hex.Invisible)
                            {
                                //highlight hexes of enemy and player fleet during battles
                                if (currentBattle != null)
                                {
                                    // During a battle only the two fighting hexes are green, until
                                    // the battle reaches its Ending stage.
                                    if (currentBattle.Stage != BattleStage.Ending && currentBattle.EnemyFleet.CurrentHex.Equals(hex))
                                        spriteBatch.Draw(greenHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                    else if (currentBattle.Stage != BattleStage.Ending && currentBattle.PlayerFleet.CurrentHex.Equals(hex))
                                        spriteBatch.Draw(greenHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                    else
                                        spriteBatch.Draw(emptyHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                }
                                else if (splittingDialogue)
                                {
                                    // While splitting, the fleet's neighbors are green if a new
                                    // fleet could go there and red if not, using the same
                                    // OpenForFleet test as the split.
                                    if (selectedFleet.CurrentHex.Neighbors.Contains(hex))
                                    {
                                        if (hex.OpenForFleet)
                                            spriteBatch.Draw(greenHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                        else
                                            spriteBatch.Draw(redHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                    }
                                    else
                                        spriteBatch.Draw(emptyHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                    // Hover draws a second fill over the first: green on an open
                                    // neighbor, red on the splitting fleet's own hex, where a
                                    // click cancels.
                                    if (hex.MouseFocused && hex.OpenForFleet && selectedFleet.CurrentHex.Neighbors.Contains(hex))
                                        spriteBatch.Draw(greenHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                    if (hex.MouseFocused && selectedFleet.CurrentHex.Equals(hex))
                                        spriteBatch.Draw(redHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                }
                                #region Highlight gates
                                else if (hex.MyGate != null)
                                {
                                    if (hex.MouseFocused)
                                    {
                                        focusedGate = hex.MyGate;
                                        // Green exactly when a right-click would send a fleet
                                        // through: WaitLeft is 0 and the gate belongs to the
                                        // player.
                                        if (hex.MyGate.WaitLeft == 0 && hex.MyGate.Faction == ValbedorFaction.Player)
                                            spriteBatch.Draw(greenHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                        else
                                            spriteBatch.Draw(redHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                    }
                                    else
                                    {
                                        spriteBatch.Draw(emptyHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                    }
                                    // Gates with SpaceX above 5 are drawn mirrored.
                                    if (hex.SpaceX > 5)
                                        spriteBatch.Draw(gateTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.FlipHorizontally, 0.0f);
                                    else
                                        spriteBatch.Draw(gateTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                }
                                #endregion
                                else
                                {
                                    // The hovered hex's occupant takes over focusedFleet; a later
                                    // hovered hex in loop order would override it.
                                    if (hex.MouseFocused && hex.Occupant != null)
                                        focusedFleet = hex.Occupant;
                                    if (selectedFleet != null && selectedFleet.CurrentHex.closestNeighbor(cursorPos).Equals(hex))
                                    {
                                        // Red when the fleet is spent (moved, boost not ready) or
                                        // the hex is out of reach; green when the fleet has not
                                        // moved; yellow when it moved and its boost is ready.
                                        // Example: a moved fleet with TurnsTilBoost 0 shows
                                        // yellow, and with 2 shows red.
                                        if ((selectedFleet.Moved && selectedFleet.TurnsTilBoost > 0) || (!selectedFleet.CurrentHex.Neighbors.Contains(hex) && !selectedFleet.CurrentHex.Equals(hex)))
                                            spriteBatch.Draw(redHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                        else if (selectedFleet.TurnsTilBoost > 0 || !selectedFleet.Moved)
                                            spriteBatch.Draw(greenHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                        else
                                            spriteBatch.Draw(yellowHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                    }
                                    else
                                        spriteBatch.Draw(emptyHexTex, hex.Position, null, Color.White, 0.0f, hex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                                }
                            }
                        }
                    }
                    // The circle marks the focused fleet only during normal input.
                    if (focusedFleet != null && currentBattle == null && !quittingDialogue && !splittingDialogue)
                        spriteBatch.Draw(circleTex, focusedFleet.CurrentHex.Position, null, Color.White, 0.0f, focusedFleet.CurrentHex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                    #endregion

                    // On the enemy's turn, the fleet the next click will move, the first unmoved
                    // one in eFleets, is marked green.
                    if (turn == PlanetSceneTurn.EnemyTurn && currentBattle == null)
                    {
                        Fleet toMove = null;
                        foreach (Fleet f in eFleets)
                        {
                            if (!f.Moved)
                            {
                                toMove = f;
                                break;
                            }
                        }
                        if (toMove != null)
                            spriteBatch.Draw(greenHexTex, toMove.CurrentHex.Position, null, Color.White, 0.0f, toMove.CurrentHex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                    }

                    //draws the system label
                    spriteBatch.DrawString(font, activeSystem.Name + " System", new Vector2(610, 20), Color.LightGray, 0.0f, font.MeasureString(activeSystem.Name + " System") / 2, 1.0f, SpriteEffects.None, 0.0f);


                    //draws the enemy star ship count
                    spriteBatch.DrawString(font, activeSystem.ENumShips.ToString(), new Vector2(420, 50), Color.Red, 0.0f, font.MeasureString(activeSystem.ENumShips.ToString()) / 2, 2.0f, SpriteEffects.None, 0.0f);
                    //draws the player star ship count
                    spriteBatch.DrawString(font, activeSystem.PNumShips.ToString(), new Vector2(800, 50), Color.Blue, 0.0f, font.MeasureString(activeSystem.PNumShips.ToString()) / 2, 2.0f, SpriteEffects.None, 0.0f);
                    //draws the label on top
                    spriteBatch.DrawString(font, "Enemy Ship Count:", new Vector2(420, 20), Color.Red, 0.0f, font.MeasureString("Enemy Ship Count") / 2, 0.75f, SpriteEffects.None, 0.0f);
                    //draws the label on top
                    spriteBatch.DrawString(font, "Your Ship Count:", new Vector2(800, 20), Color.Blue, 0.0f, font.MeasureString("Your Ship Count") / 2, 0.75f, SpriteEffects.None, 0.0f);

                    //draws the turns until gates open label
                    spriteBatch.DrawString(font, "Gates open in:", new Vector2(613, 55), Color.DimGray, 0.0f, font.MeasureString("Gates open in:") / 2, 1.0f, SpriteEffects.None, 0.0f);
                    //draws the number of turns
                    spriteBatch.DrawString(largefont, (turnsBeforeShipsBuilt).ToString(), new Vector2(613, 85), Color.LightGray, 0.0f, largefont.MeasureString(turnsBeforeShipsBuilt.ToString()) / 2, 0.65f, SpriteEffects.None, 0.0f);

                    #region Draw in-system commands
                    // The command area and hints appear only during normal input.
                    if (!quittingDialogue && currentBattle == null && !splittingDialogue)
                    {
                        if (turn == PlanetSceneTurn.PlayerTurn)
                        {
                            // The end-turn hint appears under the same condition that lets a click
                            // anywhere end the turn.
                            if (nextPlayerFleet() == null && selectedFleet == null)
                            {
                                //tell the user what to do
                                spriteBatch.DrawString(font, "All fleets have been moved. Click anywhere to end turn.", new Vector2(610, 760), Color.LightGray, 0.0f, font.MeasureString("All fleets have been moved. Click anywhere to end turn.") / 2, 1.0f, SpriteEffects.None, 0.0f);
                            }
                            else
                            {
                                //tell the user what to do
                                spriteBatch.DrawString(font, "Left click to select or deselect. Right click to move or attack.", new Vector2(610, 760), Color.Gray, 0.0f, font.MeasureString("Left click to select or deselect. Right click to move or attack.") / 2, 1.0f, SpriteEffects.None, 0.0f);
                            }
                            //draw UI elements
                            spriteBatch.Draw(backgroundCommon, Vector2.Zero, Color.White);
                            //draw hover command highlights
                            if (Vector2.DistanceSquared(cursorPos, new Vector2(104, 657)) < 2500 && selectedFleet != null && !selectedFleet.SplitThisTurn)
                                spriteBatch.Draw(BL1buttonHLTex, new Vector2(32, 617), Color.White);
                            // Hover highlights use the same centers and radii as
                            // CheckPlanetButtons: 50 pixels for split, about 55 for end turn and
                            // 90 for the view switch.
                            if (Vector2.DistanceSquared(cursorPos, new Vector2(226, 745)) < 3000)
                                spriteBatch.Draw(BL2buttonHLTex, new Vector2(154, 693), Color.White);
                            if (Vector2.DistanceSquared(cursorPos, new Vector2(1150, 88)) < 8100)
                                spriteBatch.Draw(TRbuttonHLTex, new Vector2(1027, 23), Color.White);
                            //draw text in command buttons
                            if (selectedFleet != null && !selectedFleet.SplitThisTurn)
                            {
                                // Labels turn black while the button is held down.
                                if (Vector2.DistanceSquared(cursorPos, new Vector2(104, 657)) < 2500 && mouse.LeftButton == ButtonState.Pressed)
                                {
                                    spriteBatch.DrawString(font, "split fleet", new Vector2(62, 645), Color.Black);
                                }
                                else
                                {
                                    spriteBatch.DrawString(font, "split fleet", new Vector2(62, 645), Color.LightGray);
                                }
                            }

                            if (Vector2.DistanceSquared(cursorPos, new Vector2(226, 745)) < 3000 && mouse.LeftButton == ButtonState.Pressed)
                            {
                                spriteBatch.DrawString(font, "end turn", new Vector2(190, 730), Color.Black);
                            }
                            else
                            {
                                spriteBatch.DrawString(font, "end turn", new Vector2(190, 730), Color.LightGray);
                            }

                            if (Vector2.DistanceSquared(cursorPos, new Vector2(1150, 88)) < 8100 && mouse.LeftButton == ButtonState.Pressed)
                            {
                                spriteBatch.DrawString(font, "  switch to\nsystem view", new Vector2(1090, 73), Color.Black);
                            }
                            else
                            {
                                spriteBatch.DrawString(font, "  switch to\nsystem view", new Vector2(1090, 73), Color.LightGray);
                            }

                            // A hovered gate's details take priority over fleet details.
                            if (focusedGate != null)
                            {
                                //render gate information if applicable
                                if (focusedGate.Faction == ValbedorFaction.Enemy)
                                    spriteBatch.DrawString(font, "   Enemy Gate", new Vector2(1060, 620), Color.LightGray);
                                else
                                    spriteBatch.DrawString(font, "   Friendly Gate", new Vector2(1060, 620), Color.LightGray);
                                spriteBatch.DrawString(font, "To " + focusedGate.Destination.Name + " System", new Vector2(1060, 640), Color.LightGray);
                                if (focusedGate.Faction == ValbedorFaction.Enemy)
                                    spriteBatch.DrawString(font, "      You may not invade the next\n    enemy solar system until all\n  enemies are destroyed\nin the current system.", new Vector2(960, 680), Color.LightGray);
                                else
                                    spriteBatch.DrawString(font, "    Enter this gate to retreat\n  to your previous\nsolar system", new Vector2(980, 680), Color.LightGray);
                            }
                            else if (focusedFleet != null)
                            {
                                //draw focused fleet information if applicable
                                string txt = "";
                                // Size words: up to 20 ships is Small, 21 to 99 Medium and 100 or
                                // more Large; the board icons below use different cut-offs, under
                                // 30 and under 100.
                                if (focusedFleet.NumShips <= 20)
                                    txt += "Small ";
                                else if (focusedFleet.NumShips < 100)
                                    txt += "Medium ";
                                else
                                    txt += "Large ";
                                if (focusedFleet.Faction == ValbedorFaction.Player)
                                    txt += "Friendly ";
                                else
                                    txt += "Enemy ";
                                txt += "Fleet";
                                spriteBatch.DrawString(font, txt, new Vector2(1060, 620), Color.LightGray);
                                spriteBatch.DrawString(font, "Ship Count: " + focusedFleet.NumShips, new Vector2(1030, 660), Color.LightGray);
                                // Kill averages are shown to two decimals.
                                spriteBatch.DrawString(font, "Avg. First Strike kills: " + focusedFleet.FirstStrikeKillCount.ToString("f2"), new Vector2(980, 700), Color.LightGray);
                                spriteBatch.DrawString(font, "Avg. Last Strike kills: " + focusedFleet.LastStrikeKillCount.ToString("f2"), new Vector2(970, 720), Color.LightGray);
                                spriteBatch.DrawString(font, "Avg. Attack kills: " + focusedFleet.AverageKillCount.ToString("f2"), new Vector2(1000, 680), Color.LightGray);
                                if (focusedFleet.TurnsTilBoost <= 0)
                                    spriteBatch.DrawString(font, "Boost Ready", new Vector2(960, 750), Color.Yellow);
                                else
                                    spriteBatch.DrawString(font, "Turns Until Boost: " + focusedFleet.TurnsTilBoost, new Vector2(960, 750), Color.LightGray);
                            }

                            //check the mute status for the mute button
                            if (soundMuted)
                            {
                                // The mute icon is tinted red while muted and blue while playing,
                                // and drawn untinted under the cursor.
                                if (Vector2.DistanceSquared(new Vector2(35, 90), cursorPos) < 600)
                                    spriteBatch.Draw(mutedTex, new Vector2(20, 70), Color.White);
                                else
                                    spriteBatch.Draw(mutedTex, new Vector2(20, 70), Color.Red);
                            }
                            else
                            {
                                if (Vector2.DistanceSquared(new Vector2(35, 90), cursorPos) < 600)
                                    spriteBatch.Draw(unmutedTex, new Vector2(20, 70), Color.White);
                                else
                                    spriteBatch.Draw(unmutedTex, new Vector2(20, 70), Color.Blue);
                            }
                        }
                        else
                        {
                            // Enemy-turn hint; each left click runs one enemy fleet in
                            // UpdatePlanetScene.
                            spriteBatch.DrawString(font, "Left click to see the enemy's next move.", new Vector2(610, 760), Color.Gray, 0.0f, font.MeasureString("Left click to see the enemy's next move.") / 2, 1.0f, SpriteEffects.None, 0.0f);
                        }
                    }
                    else if (splittingDialogue)
                    {
                        spriteBatch.DrawString(font, "Choose the size of the new fleet and then its destination. Click on the splitting fleet to cancel.", new Vector2(610, 760), Color.Gray, 0.0f, font.MeasureString("Choose the size of the new fleet and then its destination. Click on the splitting fleet to cancel.") / 2, 1.0f, SpriteEffects.None, 0.0f);
                    }
                    #endregion

                    #region Front Background Code

                    //overlay these with other background to prevent blending the two
                    if (activeSystem.Name == "Aegis")
                    {
                        // The overlay is drawn after the grid and UI, so the system's foreground
                        // art lies over them, and before the fleets, which stay on top.
                        spriteBatch.Draw(aegisOverlayTex, Vector2.Zero, Color.White);
                    }
                    else if (activeSystem.Name == "Azrael")
                    {
                        spriteBatch.Draw(azraelOverlayTex, Vector2.Zero, Color.White);
                    }
                    else if (activeSystem.Name == "Eden")
                    {
                        spriteBatch.Draw(edenOverlayTex, Vector2.Zero, Color.White);
                    }
                    else if (activeSystem.Name == "Valbedor")
                    {
                        spriteBatch.Draw(valbedorOverlayTex, Vector2.Zero, Color.White);
                    }
                    else if (activeSystem.Name == "Sheol")
                    {
                        spriteBatch.Draw(sheolOverlayTex, Vector2.Zero, Color.White);
                    }
                    else if (activeSystem.Name == "Raguel")
                    {
                        spriteBatch.Draw(RaguelOverlayTex, Vector2.Zero, Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(verutumOverlayTex, Vector2.Zero, Color.White);
                    }
                    #endregion

                    #endregion

                    #region Draw Fleets and Ship Counts

                    foreach (Fleet f in pFleets)
                    {

                        // Fleets that can still act on their boost get a yellow hex under the
                        // icon, only during normal player input.
                        if (f.Moved && f.TurnsTilBoost <= 0 && turn == PlanetSceneTurn.PlayerTurn && currentBattle == null && !quittingDialogue && !splittingDialogue)
                            spriteBatch.Draw(yellowHexTex, f.CurrentHex.Position, null, Color.White, 0.0f, f.CurrentHex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                        // Icon size by ship count: under 30 small, 30 to 99 medium, 100 or more
                        // large.
                        if (f.NumShips < 30)
                            spriteBatch.Draw(smallBlueSquadTex, f.CurrentHex.Position, null, Color.White, 0.0f, f.CurrentHex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                        else if (f.NumShips < 100)
                            spriteBatch.Draw(medBlueSquadTex, f.CurrentHex.Position, null, Color.White, 0.0f, f.CurrentHex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                        else
                            spriteBatch.Draw(largeBlueSquadTex, f.CurrentHex.Position, null, Color.White, 0.0f, f.CurrentHex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                        // Ship count goes below-left of the icon and turns until boost
                        // below-right, the latter yellow once the boost is ready.
                        spriteBatch.DrawString(font, f.NumShips.ToString(), f.CurrentHex.Position + new Vector2(-12, 25), Color.Gray, 0.0f, font.MeasureString(f.NumShips.ToString()) / 2, 0.6f, SpriteEffects.None, 0.0f);
                        if (f.TurnsTilBoost <= 0)
                            spriteBatch.DrawString(font, f.TurnsTilBoost.ToString(), f.CurrentHex.Position + new Vector2(11, 25), Color.Yellow, 0.0f, font.MeasureString(f.TurnsTilBoost.ToString()) / 2, 0.6f, SpriteEffects.None, 0.0f);
                        else
                            spriteBatch.DrawString(font, f.TurnsTilBoost.ToString(), f.CurrentHex.Position + new Vector2(11, 25), Color.Gray, 0.0f, font.MeasureString(f.TurnsTilBoost.ToString()) / 2, 0.6f, SpriteEffects.None, 0.0f);
                    }
                    foreach (Fleet f in eFleets)
                    {
                        if (f.NumShips < 30)
                            spriteBatch.Draw(smallRedSquadTex, f.CurrentHex.Position, null, Color.White, 0.0f, f.CurrentHex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                        else if (f.NumShips < 100)
                            spriteBatch.Draw(medRedSquadTex, f.CurrentHex.Position, null, Color.White, 0.0f, f.CurrentHex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                        else
                            spriteBatch.Draw(largeRedSquadTex, f.CurrentHex.Position, null, Color.White, 0.0f, f.CurrentHex.Origin, 1.0f, SpriteEffects.None, 0.0f);
                        spriteBatch.DrawString(font, f.NumShips.ToString(), f.CurrentHex.Position + new Vector2(-12, 25), Color.Gray, 0.0f, font.MeasureString(f.NumShips.ToString()) / 2, 0.6f, SpriteEffects.None, 0.0f);
                        if (f.TurnsTilBoost <= 0)
                            spriteBatch.DrawString(font, f.TurnsTilBoost.ToString(), f.CurrentHex.Position + new Vector2(11, 25), Color.Yellow, 0.0f, font.MeasureString(f.TurnsTilBoost.ToString()) / 2, 0.6f, SpriteEffects.None, 0.0f);
                        else
                            spriteBatch.DrawString(font, f.TurnsTilBoost.ToString(), f.CurrentHex.Position + new Vector2(11, 25), Color.Gray, 0.0f, font.MeasureString(f.TurnsTilBoost.ToString()) / 2, 0.6f, SpriteEffects.None, 0.0f);
                    }
                    #endregion

                    #region Dialogues

                    #region Dialogue Boxes
                    if (quittingDialogue || currentBattle != null || splittingDialogue)
                    {
                        // The one-button box is used when doubleButtonDialogue is false or the
                        // battle's last stage is Beginning; otherwise the two-button box.
                        if (!doubleButtonDialogue || (currentBattle != null && currentBattle.LastStage == BattleStage.Beginning))
                        {
                            spriteBatch.Draw(dialogueOneTex, new Vector2(418, 187), Color.White);
                            if (Vector2.DistanceSquared(cursorPos, new Vector2(615, 425)) < 1600)
                            {
                                spriteBatch.Draw(dialogue1ButtonHLTex, new Vector2(570, 394), Color.White);
                            }
                        }
                        else
                        {
                            spriteBatch.Draw(dialogueTwoTex, new Vector2(418, 187), Color.White);
                            if (Vector2.DistanceSquared(cursorPos, new Vector2(575, 417)) < 900)
                            {
                                spriteBatch.Draw(dialogue2ButtonHLTex, new Vector2(540, 393), Color.White);
                            }
                            if (Vector2.DistanceSquared(cursorPos, new Vector2(655, 417)) < 900)
                            {
                                spriteBatch.Draw(dialogue2ButtonHLTex, new Vector2(622, 393), Color.White);
                            }
                        }
                    }
                    #endregion

                    // Dialogue text is drawn after the box so it sits on top.
                    if (quittingDialogue)
                    {
                        if (mouse.LeftButton == ButtonState.Pressed && Vector2.DistanceSquared(cursorPos, new Vector2(575, 417)) < 900)
                        {
                            spriteBatch.DrawString(font, "yes", new Vector2(557, 405), Color.Black);
                        }
                        else
                        {
                            spriteBatch.DrawString(font, "yes", new Vector2(557, 405), Color.LightGray);
                        }
                        if (mouse.LeftButton == ButtonState.Pressed && Vector2.DistanceSquared(cursorPos, new Vector2(655, 417)) < 900)
                        {
                            spriteBatch.DrawString(font, "no", new Vector2(646, 405), Color.Black);
                        }
                        else
                        {
                            spriteBatch.DrawString(font, "no", new Vector2(646, 405), Color.LightGray);
                        }
                        spriteBatch.DrawString(font, " Are you sure\n  you want to\nsave and quit?", new Vector2(620, 350), Color.LightGray, 0.0f, font.MeasureString(" Are you sure\n  you want to\nsave and quit?") / 2, 1.0f, SpriteEffects.None, 0.0f);
                    }
                    else if (splittingDialogue)
                    {
                        //render text in less and more buttons
                        if (mouse.LeftButton == ButtonState.Pressed && Vector2.DistanceSquared(cursorPos, new Vector2(575, 417)) < 900)
                        {
                            spriteBatch.DrawString(font, "less", new Vector2(557, 406), Color.Black);
                        }
                        else
                        {
                            spriteBatch.DrawString(font, "less", new Vector2(557, 406), Color.LightGray);
                        }
                        if (mouse.LeftButton == ButtonState.Pressed && Vector2.DistanceSquared(cursorPos, new Vector2(655, 417)) < 900)
                        {
                            spriteBatch.DrawString(font, "more", new Vector2(633, 406), Color.Black);
                        }
                        else
                        {
                            spriteBatch.DrawString(font, "more", new Vector2(633, 406), Color.LightGray);
                        }
                        // Shows the current splitFleetSize that the less and more buttons change.
                        spriteBatch.DrawString(font, "New fleet size:", new Vector2(615, 345), Color.LightGray, 0.0f, font.MeasureString("New fleet size:") / 2, 1.0f, SpriteEffects.None, 0.0f);
                        spriteBatch.DrawString(font, splitFleetSize.ToString(), new Vector2(615, 375), Color.LightGray, 0.0f, font.MeasureString(splitFleetSize.ToString()) / 2, 1.0f, SpriteEffects.None, 0.0f);
                    }
                    else if (currentBattle != null)
                    {
                        // Battle button labels: fight over the left button, which
                        // UpdatePlanetScene answers with updateBattle(true), and retreat over the
                        // right one, answered with false.
                        if (doubleButtonDialogue)
                        {
                            if (mouse.LeftButton == ButtonState.Pressed && Vector2.DistanceSquared(cursorPos, new Vector2(575, 417)) < 900)
                            {
                                spriteBatch.DrawString(font, "fight", new Vector2(555, 405), Color.Black);
                            }
                            else
                            {
                                spriteBatch.DrawString(font, "fight", new Vector2(555, 405), Color.LightGray);
                            }
                            if (mouse.LeftButton == ButtonState.Pressed && Vector2.DistanceSquared(cursorPos, new Vector2(655, 417)) < 900)
                            {
                                spriteBatch.DrawString(font, "retreat", new Vector2(627, 405), Color.Black);
                            }
                            else
                            {
                                spriteBatch.DrawString(font, "retreat", new Vector2(627, 405), Color.LightGray);
                            }
                        }
                        else
                        {
                            if (mouse.LeftButton == ButtonState.Pressed && Vector2.DistanceSquared(cursorPos, new Vector2(615, 425)) < 1600)
                            {
                                spriteBatch.DrawString(font, "OK", new Vector2(600, 409), Color.Black);
                            }
                            else
                            {
                                spriteBatch.DrawString(font, "OK", new Vector2(600, 409), Color.LightGray);
                            }
                        }
                        string title = "BATTLE";
                        Color titleColor = Color.LightGray;
                        // Title and color come from the stage just finished; a retreat stage reads
                        // RETREAT when the battle is ending and LAST STRIKE otherwise, colored for
                        // the side that strikes.
                        switch (currentBattle.LastStage)
                        {
                            case BattleStage.EnemyFirstStrike:
                                title = "FIRST STRIKE";
                                titleColor = Color.Red;
                                break;
                            case BattleStage.PlayerFirstStrike:
                                title = "FIRST STRIKE";
                                titleColor = Color.Blue;
                                break;
                            case BattleStage.EnemyAttack:
                                titleColor = Color.Red;
                                title = "DEFENDING";
                                break;
                            case BattleStage.PlayerAttack:
                                title = "ATTACKING";
                                titleColor = Color.Blue;
                                break;
                            case BattleStage.EnemyRetreat:
                                if (currentBattle.Stage == BattleStage.Ending)
                                {
                                    title = "RETREAT";
                                    titleColor = Color.Red;
                                }
                                else
                                {
                                    title = "LAST STRIKE";
                                    titleColor = Color.Blue;
                                }
                                break;
                            case BattleStage.PlayerRetreat:
                                if (currentBattle.Stage == BattleStage.Ending)
                                {
                                    title = "RETREAT";
                                    titleColor = Color.Blue;
                                }
                                else
                                {
                                    title = "LAST STRIKE";
                                    titleColor = Color.Red;
                                }
                                break;
                            case BattleStage.Victory:
                                title = "VICTORY";
                                titleColor = Color.Blue;
                                break;
                            case BattleStage.Defeat:
                                title = "DEFEAT";
                                titleColor = Color.Red;
                                break;
                        }
                        spriteBatch.DrawString(font, title, new Vector2(615, 325), titleColor, 0.0f, font.MeasureString(title) / 2, 1.0f, SpriteEffects.None, 0.0f);
                        // Ship counts: player at x 580 on the left, enemy at x 650 on the right.
                        spriteBatch.DrawString(font, currentBattle.PlayerFleet.NumShips.ToString(), new Vector2(580, 365), Color.Blue, 0.0f, font.MeasureString(currentBattle.PlayerFleet.NumShips.ToString()) / 2, 1.0f, SpriteEffects.None, 0.0f);
                        spriteBatch.DrawString(font, currentBattle.EnemyFleet.NumShips.ToString(), new Vector2(650, 365), Color.Red, 0.0f, font.MeasureString(currentBattle.EnemyFleet.NumShips.ToString()) / 2, 1.0f, SpriteEffects.None, 0.0f);
                        spriteBatch.DrawString(font, "Ships", new Vector2(580, 345), Color.Blue, 0.0f, font.MeasureString("Ships") / 2, 0.7f, SpriteEffects.None, 0.0f);
                        spriteBatch.DrawString(font, "Ships", new Vector2(650, 345), Color.Red, 0.0f, font.MeasureString("Ships") / 2, 0.7f, SpriteEffects.None, 0.0f);

                        // lastDamage is shown under the side that lost ships: under the player
                        // after an enemy attack, an enemy first strike or a player retreat still
                        // in progress, and under the enemy in the mirror cases.
                        if (currentBattle.LastStage == BattleStage.EnemyAttack || currentBattle.LastStage == BattleStage.EnemyFirstStrike || (currentBattle.LastStage == BattleStage.PlayerRetreat && currentBattle.Stage == BattleStage.PlayerRetreat))
                            spriteBatch.DrawString(font, "-" + currentBattle.lastDamage, new Vector2(580, 385), Color.White, 0.0f, font.MeasureString("-" + currentBattle.lastDamage) / 2, 0.8f, SpriteEffects.None, 0.0f);
                        else if (currentBattle.LastStage == BattleStage.PlayerAttack || currentBattle.LastStage == BattleStage.PlayerFirstStrike || (currentBattle.LastStage == BattleStage.EnemyRetreat && currentBattle.Stage == BattleStage.EnemyRetreat))
                            spriteBatch.DrawString(font, "-" + currentBattle.lastDamage, new Vector2(650, 385), Color.White, 0.0f, font.MeasureString("-" + currentBattle.lastDamage) / 2, 0.8f, SpriteEffects.None, 0.0f);
                    }
                    #endregion

                    break;
                case ValbedorScene.SystemScene:
                    // After the clear, the red band runs from the left edge to the right end of
                    // the rightmost enemy system's column, e.g. width 545 when Verutum at index 2
                    // is the rightmost enemy, and the blue band runs from the leftmost player
                    // system's column to the right edge.
                    GraphicsDevice.Clear(Color.Black);

                    spriteBatch.DrawString(font, "Left click to select. Right click to set rally point for new ships.", new Vector2(610, 760), Color.Gray, 0.0f, font.MeasureString("Left click to select. Right click to set rally point for new ships.") / 2, 1.0f, SpriteEffects.None, 0.0f);

                    //draw red background piece if any enemy ships in systems (lazy)
                    if (systems[6].Faction == ValbedorFaction.Enemy)
                        spriteBatch.Draw(redownedTex, new Rectangle(0, 250, 1280, 300), Color.White);
                    else if (systems[5].Faction == ValbedorFaction.Enemy)
                        spriteBatch.Draw(redownedTex, new Rectangle(0, 250, 1070, 300), Color.White);
                    else if (systems[4].Faction == ValbedorFaction.Enemy)
                        spriteBatch.Draw(redownedTex, new Rectangle(0, 250, 895, 300), Color.White);
                    else if (systems[3].Faction == ValbedorFaction.Enemy)
                        spriteBatch.Draw(redownedTex, new Rectangle(0, 250, 735, 300), Color.White);
                    else if (systems[2].Faction == ValbedorFaction.Enemy)
                        spriteBatch.Draw(redownedTex, new Rectangle(0, 250, 545, 300), Color.White);
                    else if (systems[1].Faction == ValbedorFaction.Enemy)
                        spriteBatch.Draw(redownedTex, new Rectangle(0, 250, 385, 300), Color.White);
                    else if (systems[0].Faction == ValbedorFaction.Enemy)
                        spriteBatch.Draw(redownedTex, new Rectangle(0, 250, 210, 300), Color.White);

                    //draw blue background piece if any player ships in systems (lazy)
                    if (systems[0].Faction == ValbedorFaction.Player)
                        spriteBatch.Draw(blueownedTex, new Rectangle(0, 250, 1280, 300), Color.White);
                    else if (systems[1].Faction == ValbedorFaction.Player)
                        spriteBatch.Draw(blueownedTex, new Rectangle(210, 250, 1070, 300), Color.White);
                    else if (systems[2].Faction == ValbedorFaction.Player)
                        spriteBatch.Draw(blueownedTex, new Rectangle(385, 250, 895, 300), Color.White);
                    else if (systems[3].Faction == ValbedorFaction.Player)
                        spriteBatch.Draw(blueownedTex, new Rectangle(545, 250, 735, 300), Color.White);
                    else if (systems[4].Faction == ValbedorFaction.Player)
                        spriteBatch.Draw(blueownedTex, new Rectangle(735, 250, 545, 300), Color.White);
                    else if (systems[5].Faction == ValbedorFaction.Player)
                        spriteBatch.Draw(blueownedTex, new Rectangle(895, 250, 385, 300), Color.White);
                    else if (systems[6].Faction == ValbedorFaction.Player)
                        spriteBatch.Draw(blueownedTex, new Rectangle(1070, 250, 210, 300), Color.White);


                    // Hover ring color by faction: blue for player, red for enemy, white for the
                    // contested system.
                    Color starColor = Color.White;
                    if (focusedSystem.Faction == ValbedorFaction.Player)
                        starColor = Color.Blue;
                    else if (focusedSystem.Faction == ValbedorFaction.Enemy)
                        starColor = Color.Red;
                    // Star centers are at x 115, 297, 463, 640, 817, 983 and 1165, all at y 400;
                    // anything not matched is drawn at the last one.
                    if (focusedSystem.Equals(systems[0]))
                        spriteBatch.Draw(starHLTex, new Vector2(115, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);
                    else if (focusedSystem.Equals(systems[1]))
                        spriteBatch.Draw(starHLTex, new Vector2(297, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);
                    else if (focusedSystem.Equals(systems[2]))
                        spriteBatch.Draw(starHLTex, new Vector2(463, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);
                    else if (focusedSystem.Equals(systems[3]))
                        spriteBatch.Draw(starHLTex, new Vector2(640, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);
                    else if (focusedSystem.Equals(systems[4]))
                        spriteBatch.Draw(starHLTex, new Vector2(817, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);
                    else if (focusedSystem.Equals(systems[5]))
                        spriteBatch.Draw(starHLTex, new Vector2(983, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);
                    else
                        spriteBatch.Draw(starHLTex, new Vector2(1165, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);

                    // The selection ring uses the same positions and color rule as the hover ring.
                    if (selectedSystem.Faction == ValbedorFaction.Player)
                        starColor = Color.Blue;
                    else if (selectedSystem.Faction == ValbedorFaction.Enemy)
                        starColor = Color.Red;
                    else
                        starColor = Color.White;
                    if (selectedSystem.Equals(systems[0]))
                        spriteBatch.Draw(starSelectTex, new Vector2(115, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);
                    else if (selectedSystem.Equals(systems[1]))
                        spriteBatch.Draw(starSelectTex, new Vector2(297, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);
                    else if (selectedSystem.Equals(systems[2]))
                        spriteBatch.Draw(starSelectTex, new Vector2(463, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);
                    else if (selectedSystem.Equals(systems[3]))
                        spriteBatch.Draw(starSelectTex, new Vector2(640, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);
                    else if (selectedSystem.Equals(systems[4]))
                        spriteBatch.Draw(starSelectTex, new Vector2(817, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);
                    else if (selectedSystem.Equals(systems[5]))
                        spriteBatch.Draw(starSelectTex, new Vector2(983, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);
                    else
                        spriteBatch.Draw(starSelectTex, new Vector2(1165, 400), null, starColor, 0.0f, new Vector2(141, 141), 1.0f, SpriteEffects.None, 0.0f);

                    // The rally marker sits 100 pixels below its star.
                    if (playerRallyPoint.Equals(systems[0]))
                        spriteBatch.Draw(rallyPointTex, new Vector2(115, 500), null, Color.White, 0.0f, new Vector2(51, 33), 1.0f, SpriteEffects.None, 0.0f);
                    else if (playerRallyPoint.Equals(systems[1]))
                        spriteBatch.Draw(rallyPointTex, new Vector2(297, 500), null, Color.White, 0.0f, new Vector2(51, 33), 1.0f, SpriteEffects.None, 0.0f);
                    else if (playerRallyPoint.Equals(systems[2]))
                        spriteBatch.Draw(rallyPointTex, new Vector2(463, 500), null, Color.White, 0.0f, new Vector2(51, 33), 1.0f, SpriteEffects.None, 0.0f);
                    else if (playerRallyPoint.Equals(systems[3]))
                        spriteBatch.Draw(rallyPointTex, new Vector2(640, 500), null, Color.White, 0.0f, new Vector2(51, 33), 1.0f, SpriteEffects.None, 0.0f);
                    else if (playerRallyPoint.Equals(systems[4]))
                        spriteBatch.Draw(rallyPointTex, new Vector2(817, 500), null, Color.White, 0.0f, new Vector2(51, 33), 1.0f, SpriteEffects.None, 0.0f);
                    else if (playerRallyPoint.Equals(systems[5]))
                        spriteBatch.Draw(rallyPointTex, new Vector2(983, 500), null, Color.White, 0.0f, new Vector2(51, 33), 1.0f, SpriteEffects.None, 0.0f);
                    else
                        spriteBatch.Draw(rallyPointTex, new Vector2(1165, 500), null, Color.White, 0.0f, new Vector2(51, 33), 1.0f, SpriteEffects.None, 0.0f);

                    // Frame art drawn over the stars and bands.
                    spriteBatch.Draw(systembgTex, Vector2.Zero, Color.White);

                    // While a dialogue is open the command frame and info panel are hidden and
                    // only the dialogue is drawn.
                    if (!quittingDialogue && !overproducingDialogue)
                    {
                        spriteBatch.Draw(backgroundCommon, Vector2.Zero, Color.White);

                        if (Vector2.DistanceSquared(cursorPos, new Vector2(104, 657)) < 2500 && selectedSystem.BuildRate > 0 && selectedSystem.Faction == ValbedorFaction.Player)
                        {
                            spriteBatch.Draw(BL1buttonHLTex, new Vector2(32, 617), Color.White);
                        }
                        if (Vector2.DistanceSquared(cursorPos, new Vector2(226, 745)) < 3000)
                            spriteBatch.Draw(BL2buttonHLTex, new Vector2(154, 693), Color.White);
                        if (Vector2.DistanceSquared(cursorPos, new Vector2(1150, 88)) < 8100)
                            spriteBatch.Draw(TRbuttonHLTex, new Vector2(1027, 23), Color.White);

                        if (selectedSystem.BuildRate > 0 && selectedSystem.Faction == ValbedorFaction.Player)
                        {
                            if (Vector2.DistanceSquared(cursorPos, new Vector2(104, 657)) < 2500 && mouse.LeftButton == ButtonState.Pressed)
                            {
                                spriteBatch.DrawString(font, "overproduce", new Vector2(47, 645), Color.Black);
                            }
                            else
                            {
                                spriteBatch.DrawString(font, "overproduce", new Vector2(47, 645), Color.LightGray);
                            }
                        }

                        if (Vector2.DistanceSquared(cursorPos, new Vector2(226, 745)) < 3000 && mouse.LeftButton == ButtonState.Pressed)
                        {
                            spriteBatch.DrawString(font, "end turn", new Vector2(190, 730), Color.Black);
                        }
                        else
                        {
                            spriteBatch.DrawString(font, "end turn", new Vector2(190, 730), Color.LightGray);
                        }

                        if (Vector2.DistanceSquared(cursorPos, new Vector2(1150, 88)) < 8100 && mouse.LeftButton == ButtonState.Pressed)
                        {
                            spriteBatch.DrawString(font, "  switch to\n planet view", new Vector2(1090, 73), Color.Black);
                        }
                        else
                        {
                            spriteBatch.DrawString(font, "  switch to\n planet view", new Vector2(1090, 73), Color.LightGray);
                        }

                        spriteBatch.DrawString(font, focusedSystem.Name + " System", new Vector2(1105, 605), Color.LightGray);
                        // Enemy systems show Unknown instead of counts, and the build rate is
                        // shown only for player systems.
                        if (focusedSystem.Faction != ValbedorFaction.Enemy)
                        {
                            spriteBatch.DrawString(font, "Friendly Ship Count: " + focusedSystem.PNumShips, new Vector2(1030, 660), Color.Blue);
                            spriteBatch.DrawString(font, "Enemy Ship Count: " + focusedSystem.ENumShips, new Vector2(1015, 680), Color.Red);
                            if (focusedSystem.Faction == ValbedorFaction.Player)
                                spriteBatch.DrawString(font, "Ship Build Rate: " + focusedSystem.BuildRate, new Vector2(985, 715), Color.LightGray, 0.0f, Vector2.Zero, 1.2f, SpriteEffects.None, 1.0f);
                            if (focusedSystem.Equals(playerRallyPoint))
                            {
                                spriteBatch.DrawString(font, "Rally Point", new Vector2(1000, 760), Color.DarkGoldenrod);
                            }
                        }
                        else
                        {
                            //draw unknown text
                            spriteBatch.DrawString(font, "Unknown", new Vector2(1020, 680), Color.LightGray);
                        }

                        if (soundMuted)
                        {
                            if (Vector2.DistanceSquared(new Vector2(35, 90), cursorPos) < 600)
                                spriteBatch.Draw(mutedTex, new Vector2(20, 70), Color.White);
                            else
                                spriteBatch.Draw(mutedTex, new Vector2(20, 70), Color.Red);
                        }
                        else
                        {
                            if (Vector2.DistanceSquared(new Vector2(35, 90), cursorPos) < 600)
                                spriteBatch.Draw(unmutedTex, new Vector2(20, 70), Color.White);
                            else
                                spriteBatch.Draw(unmutedTex, new Vector2(20, 70), Color.Blue);
                        }
                    }

                    //draw string about save and quit
                    if (turn == PlanetSceneTurn.PlayerTurn && currentBattle == null)
                    {
                        if (cursorPos.X < 120 && cursorPos.Y < 60)
                        {
                            if (mouse.LeftButton == ButtonState.Released)
                                spriteBatch.DrawString(font, "SAVE AND\n    QUIT", new Vector2(10, 10), Color.Blue);
                            else
                                spriteBatch.DrawString(font, "SAVE AND\n    QUIT", new Vector2(10, 10), Color.DarkBlue);
                        }
                        else
                        {
                            spriteBatch.DrawString(font, "SAVE AND\n    QUIT", new Vector2(10, 10), Color.LightGray);
                        }
                    }

                    // System-scene dialogues sit 20 pixels right and down from the planet scene's,
                    // matching the button centers UpdateSystemScene tests.
                    if (quittingDialogue)
                    {
                        spriteBatch.Draw(dialogueTwoTex, new Vector2(438, 207), Color.White);
                        if (Vector2.DistanceSquared(cursorPos, new Vector2(595, 437)) < 900)
                        {
                            spriteBatch.Draw(dialogue2ButtonHLTex, new Vector2(560, 413), Color.White);
                        }
                        if (Vector2.DistanceSquared(cursorPos, new Vector2(675, 437)) < 900)
                        {
                            spriteBatch.Draw(dialogue2ButtonHLTex, new Vector2(642, 413), Color.White);
                        }
                        if (mouse.LeftButton == ButtonState.Pressed && Vector2.DistanceSquared(cursorPos, new Vector2(575, 437)) < 900)
                        {
                            spriteBatch.DrawString(font, "yes", new Vector2(577, 425), Color.Black);
                        }
                        else
                        {
                            spriteBatch.DrawString(font, "yes", new Vector2(577, 425), Color.LightGray);
                        }
                        if (mouse.LeftButton == ButtonState.Pressed && Vector2.DistanceSquared(cursorPos, new Vector2(655, 437)) < 900)
                        {
                            spriteBatch.DrawString(font, "no", new Vector2(666, 425), Color.Black);
                        }
                        else
                        {
                            spriteBatch.DrawString(font, "no", new Vector2(666, 425), Color.LightGray);
                        }
                        spriteBatch.DrawString(font, " Are you sure\n  you want to\nsave and quit?", new Vector2(640, 375), Color.LightGray, 0.0f, font.MeasureString(" Are you sure\n  you want to\nsave and quit?") / 2, 1.0f, SpriteEffects.None, 0.0f);
                    }
                    else if (overproducingDialogue)
                    {
                        spriteBatch.Draw(dialogueTwoTex, new Vector2(438, 207), Color.White);
                        if (Vector2.DistanceSquared(cursorPos, new Vector2(595, 437)) < 900)
                        {
                            spriteBatch.Draw(dialogue2ButtonHLTex, new Vector2(560, 413), Color.White);
                        }
                        if (Vector2.DistanceSquared(cursorPos, new Vector2(675, 437)) < 900)
                        {
                            spriteBatch.Draw(dialogue2ButtonHLTex, new Vector2(642, 413), Color.White);
                        }
                        if (mouse.LeftButton == ButtonState.Pressed && Vector2.DistanceSquared(cursorPos, new Vector2(575, 437)) < 900)
                        {
                            spriteBatch.DrawString(font, "yes", new Vector2(577, 425), Color.Black);
                        }
                        else
                        {
                            spriteBatch.DrawString(font, "yes", new Vector2(577, 425), Color.LightGray);
                        }
                        if (mouse.LeftButton == ButtonState.Pressed && Vector2.DistanceSquared(cursorPos, new Vector2(655, 437)) < 900)
                        {
                            spriteBatch.DrawString(font, "no", new Vector2(666, 425), Color.Black);
                        }
                        else
                        {
                            spriteBatch.DrawString(font, "no", new Vector2(666, 425), Color.LightGray);
                        }
                        // Shows the cost of overproducing: a rate of 5 reads build rate: 5-1=4.
                        spriteBatch.DrawString(font, "  Overproduce?\n +20 ships now,\nbuild rate: " + selectedSystem.BuildRate + "-1=" + (selectedSystem.BuildRate - 1), new Vector2(640, 375), Color.LightGray, 0.0f, font.MeasureString("  Overproduce?\n +20 ships now,\nbuild rate: " + selectedSystem.BuildRate + "-1=" + (selectedSystem.BuildRate - 1)) / 2, 1.0f, SpriteEffects.None, 0.0f);
                    }

                    break;
                case ValbedorScene.AdvancedRules:
                    spriteBatch.Draw(advancedRulesTex, Vector2.Zero, Color.White);

                    spriteBatch.DrawString(font, "Click to return to the main menu", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("Click to return to the main menu") / 2, 1.0f, SpriteEffects.None, 0.0f);
                    break;
                case ValbedorScene.Credits:
                    spriteBatch.Draw(creditsTex, Vector2.Zero, Color.White);

                    spriteBatch.DrawString(font, "Click to return to the main menu", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("Click to return to the main menu") / 2, 1.0f, SpriteEffects.None, 0.0f);
                    break;
                case ValbedorScene.Defeat:
                    //count up ships for information about the game
                    int eLost = 0;
                    // Losses are ships built minus ships still present in any system: 800 built
                    // with 200 left means 600 lost.
                    int pLost = 0;

                    pLost = totalPShipsBuilt;
                    foreach (SolarSystem s in systems)
                    {
                        pLost -= s.PNumShips;
                    }
                    eLost = totalEShipsBuilt;
                    foreach (SolarSystem s in systems)
                    {
                        eLost -= s.ENumShips;
                    }

                    // Stats are drawn over a semi-transparent panel on top of the defeat art.
                    spriteBatch.Draw(defeatTex, Vector2.Zero, Color.White);
                    spriteBatch.Draw(semiTransparent, new Rectangle(400, 300, 480, 300), Color.White);

                    spriteBatch.DrawString(font, "Turns taken: " + totalTurnsTaken, new Vector2(640, 330), Color.White, 0.0f, font.MeasureString("Turns taken: " + totalTurnsTaken) / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(font, "Friendly ships built: " + totalPShipsBuilt, new Vector2(640, 360), Color.White, 0.0f, font.MeasureString("Friendly ships built: " + totalPShipsBuilt) / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(font, "Friendly ships lost: " + pLost, new Vector2(640, 390), Color.White, 0.0f, font.MeasureString("Friendly ships lost: " + pLost) / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(font, "Enemy ships built: " + totalEShipsBuilt, new Vector2(640, 420), Color.White, 0.0f, font.MeasureString("Enemy ships built: " + totalEShipsBuilt) / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(font, "Enemy ships lost: " + eLost, new Vector2(640, 450), Color.White, 0.0f, font.MeasureString("Enemy ships lost: " + eLost) / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(largefont, "YOU LOSE", new Vector2(640, 540), Color.White, 0.0f, largefont.MeasureString("YOU LOSE") / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(font, "Click to return to the main menu", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("Click to return to the main menu") / 2, 1.0f, SpriteEffects.None, 0.0f);
                    break;
                case ValbedorScene.HowToPlay:
                    spriteBatch.Draw(howToPlayTex, Vector2.Zero, Color.White);

                    // Same band layout as the main menu: 545 to 615 is Back and 615 to 685 is
                    // Advanced Rules, and the hovered band also shows a hint at the bottom.
                    Color howToPlayButtonColor;

                    if (cursorPos.Y > 545 && cursorPos.Y <= 615)
                    {
                        spriteBatch.DrawString(font, "Back to main menu", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("Back to main menu") / 2, 1.0f, SpriteEffects.None, 0.0f);
                        if (mouse.LeftButton == ButtonState.Pressed)
                        {
                            howToPlayButtonColor = Color.DarkSlateGray;
                        }
                        else
                        {
                            howToPlayButtonColor = Color.White;
                        }
                    }
                    else
                    {
                        howToPlayButtonColor = Color.Blue;
                    }
                    spriteBatch.DrawString(largefont, "Back", new Vector2(640, 580), howToPlayButtonColor, 0.0f, largefont.MeasureString("Back") / 2, 1.0f, SpriteEffects.None, 0.0f);

                    if (cursorPos.Y > 615 && cursorPos.Y <= 685)
                    {
                        spriteBatch.DrawString(font, "See the detailed rules of Valbedor", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("See the detailed rules of Valbedor") / 2, 1.0f, SpriteEffects.None, 0.0f);
                        if (mouse.LeftButton == ButtonState.Pressed)
                        {
                            howToPlayButtonColor = Color.DarkSlateGray;
                        }
                        else
                        {
                            howToPlayButtonColor = Color.White;
                        }
                    }
                    else
                    {
                        howToPlayButtonColor = Color.Blue;
                    }
                    spriteBatch.DrawString(largefont, "Advanced Rules", new Vector2(640, 650), howToPlayButtonColor, 0.0f, largefont.MeasureString("Advanced Rules") / 2, 1.0f, SpriteEffects.None, 0.0f);
                    break;
                case ValbedorScene.Title:
                    spriteBatch.Draw(titleTex, Vector2.Zero, Color.White);

                    spriteBatch.DrawString(font, "Click to continue", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("Click to continue") / 2, 1.0f, SpriteEffects.None, 0.0f);
                    break;
                case ValbedorScene.Victory:
                    //count up ships for information about the game
                    int ELost = 0;
                    // ELost first collects the player's surviving ships to derive PLost, then is
                    // reused for enemy losses, which count every enemy ship built.
                    int PLost = 0;

                    foreach (SolarSystem s in systems)
                    {
                        ELost += s.PNumShips;
                    }
                    PLost = totalPShipsBuilt - ELost;
                    ELost = totalEShipsBuilt;

                    spriteBatch.Draw(victoryTex, Vector2.Zero, Color.White);
                    spriteBatch.Draw(semiTransparent, new Rectangle(400, 270, 480, 330), Color.White);

                    spriteBatch.DrawString(font, "Turns taken: " + totalTurnsTaken, new Vector2(640, 300), Color.White, 0.0f, font.MeasureString("Turns taken: " + totalTurnsTaken) / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(font, "Friendly ships built: " + totalPShipsBuilt, new Vector2(640, 330), Color.White, 0.0f, font.MeasureString("Friendly ships built: " + totalPShipsBuilt) / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(font, "Friendly ships lost: " + PLost, new Vector2(640, 360), Color.White, 0.0f, font.MeasureString("Friendly ships lost: " + PLost) / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(font, "Enemy ships built: " + totalEShipsBuilt, new Vector2(640, 390), Color.White, 0.0f, font.MeasureString("Enemy ships built: " + totalEShipsBuilt) / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(font, "Enemy ships lost: " + ELost, new Vector2(640, 420), Color.White, 0.0f, font.MeasureString("Enemy ships lost: " + ELost) / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(font, "Difficulty Multiplier: " + difficultyMultiplier.ToString("f1"), new Vector2(640, 450), Color.White, 0.0f, font.MeasureString("Difficulty Multiplier: " + difficultyMultiplier.ToString("f1")) / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(font, "Total score (ships lost + turns taken) * " + difficultyMultiplier.ToString("f1") + ":", new Vector2(640, 490), Color.White, 0.0f, font.MeasureString("Total score (ships lost + turns taken) * " + difficultyMultiplier.ToString("f1") + ":") / 2, 1.0f, SpriteEffects.None, 0.0f);

                    // Score = (int)(multiplier x (turns + player ships lost)); on Trivial, 40
                    // turns and 300 lost give 2.0 x 340 = 680, and the cast drops any fraction.
                    spriteBatch.DrawString(largefont, ((int)(difficultyMultiplier * (totalTurnsTaken + PLost))).ToString(), new Vector2(640, 540), Color.White, 0.0f, largefont.MeasureString(((int)(difficultyMultiplier * (totalTurnsTaken + PLost))).ToString()) / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(font, "(lower is better)", new Vector2(640, 580), Color.White, 0.0f, font.MeasureString("(lower is better)") / 2, 1.0f, SpriteEffects.None, 0.0f);

                    spriteBatch.DrawString(font, "Click to return to the main menu", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("Click to return to the main menu") / 2, 1.0f, SpriteEffects.None, 0.0f);
                    break;
                // Main-menu buttons are 70-pixel bands from y 265: New Game, Continue, Game Rules,
                // Credits and Quit, the same ranges Update tests.
                case ValbedorScene.MainMenu:
                    spriteBatch.Draw(mainMenuTex, Vector2.Zero, Color.White);
                    spriteBatch.DrawString(largefont, "Valbedor", new Vector2(640, 100), Color.Blue, 0.0f, largefont.MeasureString("Valbedor") / 2, 2.0f, SpriteEffects.None, 0.0f);

                    Color buttonColor;

                    // A hovered band turns white, dark slate gray while pressed, and puts its hint
                    // at the bottom; bands not under the cursor are blue.
                    if (cursorPos.Y > 265 && cursorPos.Y <= 335)
                    {
                        spriteBatch.DrawString(font, "Start a new game of Valbedor", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("Start a new game of Valbedor") / 2, 1.0f, SpriteEffects.None, 0.0f);
                        if (mouse.LeftButton == ButtonState.Pressed)
                        {
                            buttonColor = Color.DarkSlateGray;
                        }
                        else
                        {
                            buttonColor = Color.White;
                        }
                    }
                    else
                    {
                        buttonColor = Color.Blue;
                    }
                    spriteBatch.DrawString(largefont, "New Game", new Vector2(640, 300), buttonColor, 0.0f, largefont.MeasureString("New Game") / 2, 1.0f, SpriteEffects.None, 0.0f);

                    if (cursorPos.Y > 335 && cursorPos.Y <= 405)
                    {
                        spriteBatch.DrawString(font, "Load a previously saved game", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("Load a previously saved game") / 2, 1.0f, SpriteEffects.None, 0.0f);
                        if (mouse.LeftButton == ButtonState.Pressed)
                        {
                            buttonColor = Color.DarkSlateGray;
                        }
                        else
                        {
                            buttonColor = Color.White;
                        }
                    }
                    else
                    {
                        buttonColor = Color.Blue;
                    }
                    spriteBatch.DrawString(largefont, "Continue", new Vector2(640, 370), buttonColor, 0.0f, largefont.MeasureString("Continue") / 2, 1.0f, SpriteEffects.None, 0.0f);

                    if (cursorPos.Y > 405 && cursorPos.Y <= 475)
                    {
                        spriteBatch.DrawString(font, "Learn the basic rules of the game", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("Learn the basic rules of the game") / 2, 1.0f, SpriteEffects.None, 0.0f);
                        if (mouse.LeftButton == ButtonState.Pressed)
                        {
                            buttonColor = Color.DarkSlateGray;
                        }
                        else
                        {
                            buttonColor = Color.White;
                        }
                    }
                    else
                    {
                        buttonColor = Color.Blue;
                    }
                    spriteBatch.DrawString(largefont, "Game Rules", new Vector2(640, 440), buttonColor, 0.0f, largefont.MeasureString("Game Rules") / 2, 1.0f, SpriteEffects.None, 0.0f);

                    if (cursorPos.Y > 475 && cursorPos.Y <= 545)
                    {
                        spriteBatch.DrawString(font, "See who developed Valbedor", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("See who developed Valbedor") / 2, 1.0f, SpriteEffects.None, 0.0f);
                        if (mouse.LeftButton == ButtonState.Pressed)
                        {
                            buttonColor = Color.DarkSlateGray;
                        }
                        else
                        {
                            buttonColor = Color.White;
                        }
                    }
                    else
                    {
                        buttonColor = Color.Blue;
                    }
                    spriteBatch.DrawString(largefont, "Credits", new Vector2(640, 510), buttonColor, 0.0f, largefont.MeasureString("Credits") / 2, 1.0f, SpriteEffects.None, 0.0f);

                    if (cursorPos.Y > 545 && cursorPos.Y <= 615)
                    {
                        spriteBatch.DrawString(font, "Exit the game", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("Exit the game") / 2, 1.0f, SpriteEffects.None, 0.0f);
                        if (mouse.LeftButton == ButtonState.Pressed)
                        {
                            buttonColor = Color.DarkSlateGray;
                        }
                        else
                        {
                            buttonColor = Color.White;
                        }
                    }
                    else
                    {
                        buttonColor = Color.Blue;
                    }
                    spriteBatch.DrawString(largefont, "Quit", new Vector2(640, 580), buttonColor, 0.0f, largefont.MeasureString("Quit") / 2, 1.0f, SpriteEffects.None, 0.0f);
                    break;
                case ValbedorScene.DifficultySelection:
                    // Both fields hold the same menu asset, drawn twice.
                    spriteBatch.Draw(difficultySelectionTex, Vector2.Zero, Color.White);
                    spriteBatch.Draw(mainMenuTex, Vector2.Zero, Color.White);

                    spriteBatch.DrawString(largefont, "Choose Difficulty", new Vector2(640, 100), Color.Blue, 0.0f, largefont.MeasureString("Choose Difficulty") / 2, 1.5f, SpriteEffects.None, 0.0f);

                    // Each difficulty hint describes the starting resources Update passes to
                    // initializeNewGame for that band.
                    if (cursorPos.Y > 265 && cursorPos.Y <= 335)
                    {
                        spriteBatch.DrawString(font, "You start with a large advantage in resources; hard to lose", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("You start with a large advantage in resources; hard to lose") / 2, 1.0f, SpriteEffects.None, 0.0f);
                        if (mouse.LeftButton == ButtonState.Pressed)
                        {
                            buttonColor = Color.DarkSlateGray;
                        }
                        else
                        {
                            buttonColor = Color.White;
                        }
                    }
                    else
                    {
                        buttonColor = Color.Blue;
                    }
                    spriteBatch.DrawString(largefont, "Trivial", new Vector2(640, 300), buttonColor, 0.0f, largefont.MeasureString("Trivial") / 2, 1.0f, SpriteEffects.None, 0.0f);

                    if (cursorPos.Y > 335 && cursorPos.Y <= 405)
                    {
                        spriteBatch.DrawString(font, "You and your opponent start with equal resources", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("You and your opponent start with equal resources") / 2, 1.0f, SpriteEffects.None, 0.0f);
                        if (mouse.LeftButton == ButtonState.Pressed)
                        {
                            buttonColor = Color.DarkSlateGray;
                        }
                        else
                        {
                            buttonColor = Color.White;
                        }
                    }
                    else
                    {
                        buttonColor = Color.Blue;
                    }
                    spriteBatch.DrawString(largefont, "Fair", new Vector2(640, 370), buttonColor, 0.0f, largefont.MeasureString("Fair") / 2, 1.0f, SpriteEffects.None, 0.0f);

                    if (cursorPos.Y > 405 && cursorPos.Y <= 475)
                    {
                        spriteBatch.DrawString(font, "You start with a sigificant disadvantage; no room for mistakes", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("You start with a sigificant disadvantage; no room for mistakes") / 2, 1.0f, SpriteEffects.None, 0.0f);
                        if (mouse.LeftButton == ButtonState.Pressed)
                        {
                            buttonColor = Color.DarkSlateGray;
                        }
                        else
                        {
                            buttonColor = Color.White;
                        }
                    }
                    else
                    {
                        buttonColor = Color.Blue;
                    }
                    spriteBatch.DrawString(largefont, "Ruthless", new Vector2(640, 440), buttonColor, 0.0f, largefont.MeasureString("Ruthless") / 2, 1.0f, SpriteEffects.None, 0.0f);

                    if (cursorPos.Y > 545 && cursorPos.Y <= 615)
                    {
                        spriteBatch.DrawString(font, "Back to main menu", new Vector2(640, 760), Color.Gray, 0.0f, font.MeasureString("Back to main menu") / 2, 1.0f, SpriteEffects.None, 0.0f);
                        if (mouse.LeftButton == ButtonState.Pressed)
                        {
                            buttonColor = Color.DarkSlateGray;
                        }
                        else
                        {
                            buttonColor = Color.White;
                        }
                    }
                    else
                    {
                        buttonColor = Color.Blue;
                    }
                    spriteBatch.DrawString(largefont, "Back", new Vector2(640, 580), buttonColor, 0.0f, largefont.MeasureString("Back") / 2, 1.0f, SpriteEffects.None, 0.0f);
                    break;
            }

            // End submits all the deferred draws queued since Begin.
            spriteBatch.End();
            base.Draw(gameTime);
        }

        #endregion
    }
}
