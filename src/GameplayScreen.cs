/*
 * Runs one to four side-by-side falling-block puzzle boards, and sends garbage rows between them
 * when a player scores combos, chains or steel matches. Each board is a slice of p[player, column,
 * row]: columns 0–5, row 0 at the bottom, rows 1–12 visible and rows 13–19 holding garbage waiting
 * above the board. Each cell keeps its colour in the low four bits, flags above that (0x10
 * clearing, 0x20 frozen garbage, 0x40 thawing, 0x80 falling, 0x100/0x200 match marks), an
 * explosion delay in bits 16–23 and a flash hold count in the top byte. HandleInput is the game
 * tick: it reads input, lets each human (inputprocessing) or computer (computeturn) move a cursor
 * and swap, runs gameprocessing per board, then settles overflow, wins and rematches. Update only
 * counts play time, and Draw renders everything from the same shared arrays.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.IO;
#endregion

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// This screen is the main screen for the Puzzle Pandemonium game
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Fields

        VisualizationData visualizationData;
        Texture2D backgroundTexture;
        Texture2D onerowTexture;
        Texture2D onerow2Texture;
        Texture2D onerow3Texture;
        Texture2D onerow4Texture;
        Texture2D noteTexture;
        Texture2D note2Texture;
        Texture2D chainTexture;
        Texture2D dropTexture;
        Texture2D readyTexture;
        Texture2D pressbTexture;
        Rectangle viewpointRect;
        Rectangle viewpointbackRect;
        /// <summary>
        /// Source rectangle into the block sprite sheet; pdisplay rewrites its Y and Height for
        /// every cell, so it carries no state from one cell to the next.
        /// </summary>
        Rectangle blockviewpointRect;
        /// <summary>
        /// Source rectangle shared by the blue and red bars; mhdisplay and otdisplay each set its
        /// Width just before drawing, cropping the bar to its current fill length.
        /// </summary>
        Rectangle barviewpointRect;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Colour 1–5 that wildcard cells (value 12) are drawn as; pdisplay steps it 1→2→…→5→1
        /// whenever changewildcardblock is 0.
        /// </summary>
        int wildcardblock = 1;
        /// <summary>
        /// Countdown from 10, lowered once per pdisplay call; pdisplay runs once per board each
        /// frame, so the wildcard colour changes faster when more boards are shown.
        /// </summary>
        int changewildcardblock = 10;
        /// <summary>
        /// Left-stick latches indexed [direction, player], with 0 right, 1 left, 2 up and 3 down; a
        /// latch is set when the stick passes ±0.9 and cleared below ±0.8, so one push moves the
        /// cursor once until the repeat delay runs out.
        /// </summary>
        int[,] ts = new int[4,4];
        /// <summary>
        /// The same latches for the right stick.
        /// </summary>
        int[,] trs = new int[4,4];
        /// <summary>
        /// Per-player repeat countdown shared by the D-pad, left stick and arrow keys;
        /// inputprocessing lowers it by one per call, and a held direction repeats when it reaches
        /// 0.
        /// </summary>
        int[] tmdelay = new int[4];
        /// <summary>
        /// Separate repeat countdown for the right stick, so its repeats do not depend on the other
        /// controls.
        /// </summary>
        int[] trmdelay = new int[4];
        Vector2 scoreDrawPoint = new Vector2(
                                    0.4f,
                                    0.5f);

        Random random = new Random();
        /// <summary>
        /// Number of boards in play, copied from GameOptions in the constructor; every per-player
        /// loop stops here, leaving the higher slots idle.
        /// </summary>
        int numplayers = 2;
        /// <summary>
        /// 1 marks a slot driven by computeturn instead of inputprocessing; the constructor never
        /// sets slot 0, so it stays human.
        /// </summary>
        int[] computerplayer = new int[4]; 
        /// <summary>
        /// Left edge of each board in the 1280-wide layout; initialize_game overwrites these for
        /// the player count before anything is drawn.
        /// </summary>
        int[] posx = new int[]{176,558,0,0};
        /// <summary>
        /// Bottom offset of each board in the 720-high layout; screen Y is 720 minus (posy + row ×
        /// 50), so row 0 is the lowest.
        /// </summary>
        int[] posy = new int[]{30,30,30,30};
 
        //list of blocks
        int[, , ] p = new int[4,7,20];
        /// <summary>
        /// Points per board from checkmatch; wdisplay only shows them in single-player.
        /// </summary>
        int[] score = new int[4];

        //data for keeping track of cursor
        int[] cursorx = new int[]{3,3,3,3};
        /// <summary>
        /// Cursor row per player; together with cursorx it names the left cell of the horizontal
        /// pair a swap exchanges. inputprocessing clamps it to 1–12 and the column to 0–4.
        /// </summary>
        int[] cursory = new int[]{6,6,6,6};
        /// <summary>
        /// Per-player countdown between thaw steps; thawblock reloads it from thawcountinit each
        /// time it reaches 0.
        /// </summary>
        int[] thawcount = new int[] { 20, 20, 20, 20 };
        int thawcountinit = 20;
        gameobject cursor;
         
		// The sprite sheet used to draw the blocks
        Texture2D blocks;

		// The sprite sheet for the colored bars
        Texture2D coloredbar;
        gameobject bluebar;
        gameobject redbar;
        gameobject blackbar;
        gameobject winner, loser;
        /// <summary>
        /// Set to 1 by the Y button or Y key; gameprocessing consumes it by zeroing movecount and
        /// matchhalt, so the board rises on that call.
        /// </summary>
        int[] advance = new int[4];
        /// <summary>
        /// Calls left until the next rise; moveup counts it down and reloads it from movecountinit.
        /// </summary>
        int[] movecount = new int[] { 400, 400, 400, 400 };
        /// <summary>
        /// Current rise interval, shrinking with each rise; also the divisor for the sub-cell
        /// scroll offset used when drawing blocks, cursor and explosions.
        /// </summary>
        int[] movecountinit = new int[] { 400, 400, 400, 400 };
        /// <summary>
        /// Per-player countdown that lets removeblanks apply gravity only once every falling_init
        /// calls.
        /// </summary>
        int[] fallingcount = new int[4];
        /// <summary>
        /// Scratch flag in HandleInput, set to 1 when a settled block sits in row 12.
        /// </summary>
        int[] matchcount = new int[4];
        /// <summary>
        /// Calls left in the post-match pause; while it is nonzero moveup does not raise the board
        /// and the overflow timer neither advances nor resets.
        /// </summary>
        int[] matchhalt = new int[4];
        /// <summary>
        /// Chain steps collected since the board last settled; checkmatch pays them out as garbage
        /// once nothing is falling or clearing.
        /// </summary>
        int[] chaincount = new int[4];
        /// <summary>
        /// Per-level bases set by initialize_game: the starting rise interval, the post-match pause
        /// length and the gravity interval.
        /// </summary>
        int movestart = 400, matchhaltstart = 60, falling_init = 20;
        /// <summary>
        /// Flash timing for cleared cells, set per level: base explosion delay, delay step between
        /// cells and extra hold time (see checkmatch).
        /// </summary>
        int flash_base = 60, flash_inc = 20, flash_max_inc = 20;
        /// <summary>
        /// Swap request flag; checkswap clears it whether or not the swap was allowed.
        /// </summary>
        int[] swap = new int[4];
        /// <summary>
        /// 1 when a board is out; HandleInput rebuilds it from overtimer on every call.
        /// </summary>
        int[] gameover = new int[4];
        /// <summary>
        /// Ready-for-rematch flags; a new match starts once their sum reaches numplayers.
        /// </summary>
        int[] gameready = new int[4];
        /// <summary>
        /// Counts calls with a settled block in row 12; at overstart the board is out, and while it
        /// is nonzero moveup does not raise the board.
        /// </summary>
        int[] overtimer = new int[4];
        /// <summary>
        /// 1 for each physical pad that has joined by pressing B.
        /// </summary>
        int[] gamepadready = new int[4];
        /// <summary>
        /// Player slot claimed by each physical pad, -1 until it joins.
        /// </summary>
        int[] gamepadassign = new int[]{-1,-1,-1,-1};
        /// <summary>
        /// Physical pad that drives each player slot: -1 means not yet joined (pad i is then used
        /// for pause), and 4 marks a computer slot.
        /// </summary>
        int[] gameplayerassign = new int[]{-1,-1,-1,-1};
        float[] vs = new float[400];
        /// <summary>
        /// Sliding window used by vdisplay to normalise the music level; each update narrows it by
        /// 0.0003 at both ends, and it widens whenever the average falls outside it.
        /// </summary>
        float minv = 0.45f;
        float maxv = 0.55f;
        /// <summary>
        /// Calls a board may keep a settled block in row 12 before it is out; also the full scale
        /// of the red bar.
        /// </summary>
        int overstart = 255;
        /// <summary>
        /// Match wins per slot; initialize_game does not reset it, so the tally carries across
        /// rematches.
        /// </summary>
        int[] wins = new int[4];
        /// <summary>
        /// 0 during the join phase, when pads are read by physical index and B claims a slot; 1
        /// once every slot is filled and play runs.
        /// </summary>
        int gamepadsel;
        Game1 thisgame;
        /// <summary>
        /// States for the current call; after the join phase the entries are indexed by player
        /// slot, not by physical pad.
        /// </summary>
        GamePadState[] gamePadState = new GamePadState[]
        {
            GamePad.GetState(PlayerIndex.One),
            GamePad.GetState(PlayerIndex.Two),
            GamePad.GetState(PlayerIndex.Three),
            GamePad.GetState(PlayerIndex.Four),
        };
        /// <summary>
        /// Copied from gamePadState at the end of HandleInput, so the button tests comparing the
        /// two fire once per press.
        /// </summary>
        GamePadState[] previousGamePadState = new GamePadState[]
        {
            GamePad.GetState(PlayerIndex.One),
            GamePad.GetState(PlayerIndex.Two),
            GamePad.GetState(PlayerIndex.Three),
            GamePad.GetState(PlayerIndex.Four),
        };
        /// <summary>
        /// One keyboard state shared by all slots; HandleInput moves it into oldkeyboardState once
        /// per call for edge detection.
        /// </summary>
        KeyboardState keyboardState;
        KeyboardState oldkeyboardState;
        /// <summary>
        /// Scale from the 1280×720 layout to the viewport, narrowed horizontally for four boards;
        /// used for board drawing and particle positions.
        /// </summary>
        Vector2 dspcnvfactor;
        /// <summary>
        /// Unnarrowed scale, used for the clock and other text so it keeps its layout position with
        /// four boards.
        /// </summary>
        Vector2 screendspcnvfactor;
        /// <summary>
        /// Count of computer slots; the join phase ends when joined pads plus this count reach
        /// numplayers.
        /// </summary>
        int computerplayers;
        /// <summary>
        /// Pan step between boards: player s sounds at pan -1 + s × sndinc, e.g. -1 and +1 for two
        /// players, or -1, 0 and +1 for three.
        /// </summary>
        float sndinc = 2.0f;
        /// <summary>
        /// Next player slot that a joining pad will take.
        /// </summary>
        int nextplayersel;
        /// <summary>
        /// Set once a match result is known, so wins and celebration effects happen only once and
        /// overflow timers stop rising.
        /// </summary>
        int winnerfound;
        /// <summary>
        /// Fixed pitch per player for the bass-hit sounds, so each board's drops sound different.
        /// </summary>
        float[] pitchval = new float[] { -0.4166f, 0.0f, 0.583f, 1.0f };
        /// <summary>
        /// Milliseconds of active play, held at zero during the join phase; drives the clock and
        /// the background effect timing.
        /// </summary>
        double playtime;
        /// <summary>
        /// Value of playtime at the last background update; vdisplay spaces its updates against it.
        /// </summary>
        double saveplaytime;
        /// <summary>
        /// Which row prmdisplay marks with '='.
        /// </summary>
        int parmselect;
        /// <summary>
        /// Background effect 1–3; initialize_game cycles it when the background option is 0.
        /// </summary>
        int backgroundtype;
        /// <summary>
        /// Track 1–5 now playing; after each match it advances when the music option is 0.
        /// </summary>
        int currentMusic;
        /// <summary>
        /// Calls between computer actions; computeturn acts once speedcount passes it.
        /// </summary>
        int speedstart = 20;
        int[] speedcount = new int[4];

        Song backgroundMusic;

        SoundEffect click;
        SFXInstance clicki;
        SoundEffect whoosh;
        SFXInstance whooshi;
        SoundEffect dropOne;
        SoundEffect dropTwo;
        SoundEffect dropThree;
        SoundEffect dropFour;
        SoundEffect dropFive;
        SoundEffect dropSix;
        SoundEffect explosion;
        SFXInstance explosioni;
        SoundEffect tready;
        SoundEffect[] tcombo = new SoundEffect[6];
        SoundEffect[] tchain = new SoundEffect[10];
        SoundEffect[] tsteel = new SoundEffect[4];
        SoundEffect[] tgenrl = new SoundEffect[16];
        SoundEffect[] twinner = new SoundEffect[5];
        /// <summary>
        /// Last clip index played from each voice set; the pickers reroll until they get a
        /// different index, so no clip plays twice in a row within its set.
        /// </summary>
        int lcombo;
        int lchain;
        int lsteel;
        int lgenrl; 


        ContentManager content;
        SpriteFont gameFont;

        #endregion
        #region Constructor

        /// <summary>
        /// Maps GameOptions.playerType to computer slots, filling from the highest slot down: 0 and
        /// 1 set only slot 1, 2–4 set slots 1–2, and 5–8 set slots 1–3, with computerplayers
        /// counting the computers. Type 9 sets no slot flags and a count of zero.
        /// </summary>
        public GameplayScreen()
        {
            visualizationData = new VisualizationData();
            thisgame = Game1.returngame();
            numplayers = GameOptions.numberOfPlayers;
            if (GameOptions.playerType == 0)
            {
                computerplayer[1] = 0;
                computerplayers = 0;
            }
            if (GameOptions.playerType == 1)
            {
                computerplayer[1] = 1;
                computerplayers = 1;
            }
            if (GameOptions.playerType == 2)
            {
                computerplayer[1] = 0;
                computerplayer[2] = 0;
                computerplayers = 0;
            }
            if (GameOptions.playerType == 3)
            {
                computerplayer[1] = 0;
                computerplayer[2] = 1;
                computerplayers = 1;
            }
            if (GameOptions.playerType == 4)
            {
                computerplayer[1] = 1;
                computerplayer[2] = 1;
                computerplayers = 2;
            }
            if (GameOptions.playerType == 5)
            {
                computerplayer[1] = 0;
                computerplayer[2] = 0;
                computerplayer[3] = 0;
                computerplayers = 0;
            }
            if (GameOptions.playerType == 6)
            {
                computerplayer[1] = 0;
                computerplayer[2] = 0;
                computerplayer[3] = 1;
                computerplayers = 1;
            }
            if (GameOptions.playerType == 7)
            {
                computerplayer[1] = 0;
                computerplayer[2] = 1;
                computerplayer[3] = 1;
                computerplayers = 2;
            }
            if (GameOptions.playerType == 8)
            {
                computerplayer[1] = 1;
                computerplayer[2] = 1;
                computerplayer[3] = 1;
                computerplayers = 3;
            }
            if (GameOptions.playerType == 9)
            {
                computerplayers = 0;
            }
            // initialize_game uses no loaded content, so it can run here before LoadContent.
            initialize_game();
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        #endregion

        #region Load&UnLoad

        /// <summary>
        /// Load graphics content for the game
        /// </summary>
        public override void LoadContent()
        {
            // Content is chosen by option. Music 0 starts with track 1 and later cycles, and music
            // 6 means silence. Taunt 0 loads no sounds at all, which is why every play site first
            // checks currentTaunt. Taunt 1 adds the bass hits, and 2 or 3 add the voice clips.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            gameFont = content.Load<SpriteFont>("Miramonte");
            currentMusic = GameOptions.currentMusic;
            if (currentMusic == 0)
            {
                currentMusic = 1;
            }
            if (currentMusic == 1)
            {
                backgroundMusic = content.Load<Song>("Audio/Waves/Disco Night at the Orrery");
            }
            if (currentMusic == 2)
            {
                backgroundMusic = content.Load<Song>("Audio/Waves/40ft Steel Homunculi");
            }
            if (currentMusic == 3)
            {
                backgroundMusic = content.Load<Song>("Audio/Waves/Bamboo Circuit");
            }
            if (currentMusic == 4)
            {
                backgroundMusic = content.Load<Song>("Audio/Waves/Current Directions");
            }
            if (currentMusic == 5)
            {
                backgroundMusic = content.Load<Song>("Audio/Waves/The Path We Walk");
            }
            if (GameOptions.currentTaunt != 0)
            {
                explosion = content.Load<SoundEffect>("Audio/Waves/pop");
                explosioni = new SFXInstance(explosion, 20);
                click = content.Load<SoundEffect>("Audio/Waves/click");
                clicki = new SFXInstance(click, 10);
                whoosh = content.Load<SoundEffect>("Audio/Waves/whoosh");
                whooshi = new SFXInstance(whoosh, 10);
            }
            if (GameOptions.currentTaunt == 1)
            {
                dropOne = content.Load<SoundEffect>("Audio/Waves/1basshits");
                dropTwo = content.Load<SoundEffect>("Audio/Waves/2basshits");
                dropThree = content.Load<SoundEffect>("Audio/Waves/3basshits");
                dropFour = content.Load<SoundEffect>("Audio/Waves/4basshits");
                dropFive = content.Load<SoundEffect>("Audio/Waves/5basshits");
                dropSix = content.Load<SoundEffect>("Audio/Waves/6basshits");
            }
            if (GameOptions.currentTaunt == 2 || GameOptions.currentTaunt == 3)
            {
                tready = content.Load<SoundEffect>("Audio/Waves/rurdy");
                twinner[0] = content.Load<SoundEffect>("Audio/Waves/Winner/abutwin");
                twinner[1] = content.Load<SoundEffect>("Audio/Waves/Winner/defeet");
                twinner[2] = content.Load<SoundEffect>("Audio/Waves/Winner/giveup");
                twinner[3] = content.Load<SoundEffect>("Audio/Waves/Winner/lostitle");
                twinner[4] = content.Load<SoundEffect>("Audio/Waves/Winner/nicetry");
                tcombo[0] = content.Load<SoundEffect>("Audio/Waves/Combos/allcombo");
                tcombo[1] = content.Load<SoundEffect>("Audio/Waves/Combos/allcombo2");
                tcombo[2] = content.Load<SoundEffect>("Audio/Waves/Combos/cccombo");
                tcombo[3] = content.Load<SoundEffect>("Audio/Waves/Combos/combohappen");
                tcombo[4] = content.Load<SoundEffect>("Audio/Waves/Combos/combointerloper");
                tcombo[5] = content.Load<SoundEffect>("Audio/Waves/Combos/combopwr");
                tchain[0] = content.Load<SoundEffect>("Audio/Waves/Chain/allchains");
                tchain[1] = content.Load<SoundEffect>("Audio/Waves/Chain/allurchain");
                tchain[2] = content.Load<SoundEffect>("Audio/Waves/Chain/chain'emall");
                tchain[3] = content.Load<SoundEffect>("Audio/Waves/Chain/chaininterloper");
                tchain[4] = content.Load<SoundEffect>("Audio/Waves/Chain/chainlie");
                tchain[5] = content.Load<SoundEffect>("Audio/Waves/Chain/chainpwor");
                tchain[6] = content.Load<SoundEffect>("Audio/Waves/Chain/chainshappen");
                tchain[7] = content.Load<SoundEffect>("Audio/Waves/Chain/chainuup");
                tchain[8] = content.Load<SoundEffect>("Audio/Waves/Chain/chainuup2");
                tchain[9] = content.Load<SoundEffect>("Audio/Waves/Chain/chchchain");
                tsteel[0] = content.Load<SoundEffect>("Audio/Waves/Steely/blocksosteel");
                tsteel[1] = content.Load<SoundEffect>("Audio/Waves/Steely/feelsteel");
                tsteel[2] = content.Load<SoundEffect>("Audio/Waves/Steely/feelsteel2");
                tsteel[3] = content.Load<SoundEffect>("Audio/Waves/Steely/raining steel");
                tgenrl[0] = content.Load<SoundEffect>("Audio/Waves/General/awwporrbaby");
                tgenrl[1] = content.Load<SoundEffect>("Audio/Waves/General/blocksandwich");
                tgenrl[2] = content.Load<SoundEffect>("Audio/Waves/General/blokhad");
                tgenrl[3] = content.Load<SoundEffect>("Audio/Waves/General/dropblocks");
                tgenrl[4] = content.Load<SoundEffect>("Audio/Waves/General/falbehin");
                tgenrl[5] = content.Load<SoundEffect>("Audio/Waves/General/groovy");
                tgenrl[6] = content.Load<SoundEffect>("Audio/Waves/General/gtahurt");
                tgenrl[7] = content.Load<SoundEffect>("Audio/Waves/General/hoturhot");
                tgenrl[8] = content.Load<SoundEffect>("Audio/Waves/General/irok");
                tgenrl[9] = content.Load<SoundEffect>("Audio/Waves/General/lovegame");
                tgenrl[10] = content.Load<SoundEffect>("Audio/Waves/General/notnice");
                tgenrl[11] = content.Load<SoundEffect>("Audio/Waves/General/nowthis");
                tgenrl[12] = content.Load<SoundEffect>("Audio/Waves/General/present4ya");
                tgenrl[13] = content.Load<SoundEffect>("Audio/Waves/General/rocknroll");
                tgenrl[14] = content.Load<SoundEffect>("Audio/Waves/General/slowdown");
                tgenrl[15] = content.Load<SoundEffect>("Audio/Waves/General/stiltry");
            }

            // With music option 6 no song was loaded, so the player is stopped instead.
            if (GameOptions.currentMusic != 6)
            {
                MediaPlayer.IsRepeating = true;
                MediaPlayer.Play(backgroundMusic);
                MediaPlayer.Volume = GameOptions.volume;
            }
            else
                MediaPlayer.Stop();

            backgroundTexture = content.Load<Texture2D>("Sprites/background3");
            onerowTexture = content.Load<Texture2D>("Sprites/onerow");
            onerow2Texture = content.Load<Texture2D>("Sprites/onerow2");
            onerow3Texture = content.Load<Texture2D>("Sprites/onerow3");
            onerow4Texture = content.Load<Texture2D>("Sprites/onerow4");
            noteTexture = content.Load<Texture2D>("Sprites/note5");
            note2Texture = content.Load<Texture2D>("Sprites/note6");
            readyTexture = content.Load<Texture2D>("Sprites/ready");
            pressbTexture = content.Load<Texture2D>("Sprites/pressb");
            chainTexture = content.Load<Texture2D>("Sprites/xchain");
            dropTexture = content.Load<Texture2D>("Sprites/drops");
            
            //load all the sprite textures needed for noms
            cursor = new gameobject(content.Load<Texture2D>("Sprites/cursor4"));
            blocks = content.Load<Texture2D>("Sprites/blocks3");
            coloredbar = content.Load<Texture2D>("Sprites/blank2");
            bluebar = new gameobject(content.Load<Texture2D>("Sprites/bluebar"));
            redbar = new gameobject(content.Load<Texture2D>("Sprites/redbar"));
            blackbar = new gameobject(content.Load<Texture2D>("Sprites/blackbar"));
            winner = new gameobject(content.Load<Texture2D>("Sprites/winner"));
            loser = new gameobject(content.Load<Texture2D>("Sprites/gameover"));
            // Full-viewport rectangle the background texture is stretched into.
            viewpointRect = new Rectangle(0, 0, this.ScreenManager.GraphicsDevice.Viewport.Width, this.ScreenManager.GraphicsDevice.Viewport.Height);
            viewpointbackRect = new Rectangle(0, 0, 1280, 720);
            blockviewpointRect = new Rectangle(0, 0, 50, 50);
            barviewpointRect = new Rectangle(0, 0, 240, 20);
            // Example: a 1920×1080 viewport gives 1.5 on both axes.
            dspcnvfactor = new Vector2(this.ScreenManager.GraphicsDevice.Viewport.Width/1280.0f,this.ScreenManager.GraphicsDevice.Viewport.Height/720.0f);
            screendspcnvfactor = dspcnvfactor;
            if (GameOptions.numberOfPlayers == 4)
            {
                // Four boards span up to posx 1180 + 300 = 1480 layout pixels; an X factor of 0.8
                // brings that to 1184, inside 1280.
                dspcnvfactor *= new Vector2(.8f,1.0f);
            }
			// once the load has finished, we use ResetElapsedTime to tell the game's
			// timing mechanism that we have just finished a very long frame, and that
			// it should not try to catch up.
			ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Unload graphics content used by the game
        /// </summary>
        public override void UnloadContent()
        {
            // The song is stopped before unloading, since it was loaded through this screen's
            // content manager.
            MediaPlayer.Stop();
            content.Unload();
        }

        /// <summary>
        /// Exchanges the two cells under the cursor when swap[s] is set. The swap is refused if
        /// either cell is clearing, frozen or thawing (mask 112), if a coloured cell has an empty
        /// cell below it, or if both cells are empty. Moving a block sideways over a gap is
        /// allowed, and gravity in removeblanks then drops it.
        /// </summary>
        private void checkswap(int s)
        {
            int tmp, tmp2, tmp3, tmp4;

            if (swap[s] == 1)
            {
                tmp = p[s, cursorx[s], cursory[s]];
                tmp2 = p[s, cursorx[s]+1, cursory[s]];
                tmp3 = p[s, cursorx[s], cursory[s] - 1];
                tmp4 = p[s, cursorx[s]+1, cursory[s] - 1];

                //check to see if can legally swap
                if (!((tmp & 112) != 0 | (tmp2 & 112) != 0 |
                    (tmp & 15) != 0 & (tmp3 & 15) == 0 | (tmp2 & 15) != 0 & (tmp4 & 15) == 0 |
                    (tmp == 0 && tmp2 == 0)))
                {
                    if (GameOptions.currentTaunt != 0)
                    {
                        whooshi.Play(GameOptions.soundvolume, 0.0f);
                    }
                    p[s, cursorx[s], cursory[s]] = tmp2;
                    p[s, cursorx[s]+1, cursory[s]] = tmp;

                }
                // Cleared even after a refused swap, so one press makes at most one attempt.
                swap[s] = 0;
             }
        }

        /*if blank, remove the blank and drop the falling blocks*/
        private void removeblanks(int s)
        {
            // Works in two phases for board s. First each clearing cell is aged: while its hold
            // byte is nonzero it counts down and keeps the board paused, and at zero the cell
            // empties and the stack above it is marked falling. Its delay byte also counts down,
            // and the explosion fires on the call where it reaches 1. Second, once every
            // falling_init calls, gravity moves blocks down one row.
            int i, j, tmp, found;

            found = 0;
            /* remove blank, make falling */
            //go from the bottom of sprite viewport up
            for (j = 0; j < 19; j++)
            {
                for (i = 0; i < 6; i++)
                {
                    //check to see if this block is blank
                    if ((p[s, i, j] & 16) != 0)
                    {
                        // A remaining hold also re-arms matchhalt, so the board does not rise
                        // until the last cleared cell is gone.
                        if ((p[s, i, j] & 0xff000000) != 0)
                        { 
                            p[s, i, j] -= 0x01000000; 
                            matchhalt[s] = matchhaltstart;
                        }
                        else
                        {
                            p[s, i, j] = 0;
                            makefalling(s, i, j + 1);
                        }
                        if ((p[s, i, j] & 0xff0000) != 0)
                        { p[s, i, j] -= 0x010000; }
                        //check if ready to make explosion
                        if ((p[s, i, j] & 0xff0000) == 0x010000)
                        {
                            // The same sub-cell rise offset that pdisplay calls lockoffset, so the
                            // particle appears where the cell is drawn; e.g. movecountinit 400 and
                            // movecount 200 give 25 pixels.
                            tmp = (50 * (movecountinit[s] - movecount[s]) / movecountinit[s]);
                            thisgame.explosion.AddParticles3(new Vector2((posx[s]+25 + i*(50))*dspcnvfactor.X, (720 - (posy[s] + j*(50)) - tmp+25)*dspcnvfactor.Y), p[s, i, j] & 15);

                            // Pitch drops with the remaining hold: a hold of 60 gives -2 × 60 /
                            // 256 ≈ -0.47, and holds above 126 are capped near -0.98.
                            float pitch = -2.0f*Math.Min(((p[s,i,j]>>24) & 0xff),126)/256.0f;
                            if (GameOptions.currentTaunt != 0)
                            {
                                explosioni.Play(GameOptions.soundvolume, pitch);
                            }
                        }

                    }
                }
            }

            if (fallingcount[s] > 0)
            { fallingcount[s]--; }
            //check for falling pieces
            if (fallingcount[s] <= 0)
            {
                // Gravity scans each row j from the bottom and decides whether the cell above (row
                // j+1) drops into an empty cell in row j. found tracks a horizontal run of frozen
                // or thawing cells (mask 0x60) in row j+1: 0 means no run, a positive value is the
                // length so far of a run lying over empty cells, and -1 means the run rests on
                // something. A run drops as one piece only if every cell under it is empty, and
                // cells with the 0x50 bits are never moved.
                fallingcount[s] = falling_init;
                //move all falling pieces down
                for (j = 0; j < 19; j++)
                {
                    for (i = 0; i < 6; i++)
                    {
                        //no run is being tracked
                        if (found == 0)
                        {
                            if (p[s, i, j] == 0)
                            {
                                // A frozen cell over a gap starts a run, which is held until the
                                // extent of the piece is known.
                                if ((p[s, i, j + 1] & 0x60) != 0)
                                {
                                    found = 1; /* run has less than 2 blocks */
                                }
                                else if ((p[s, i, j + 1] & 0x50) == 0)
                                {
                                    // An ordinary block over a gap drops one row; rows are scanned
                                    // upward, so a block moved here is not moved again in the same
                                    // pass.
                                    p[s, i, j] = p[s, i, j + 1];
                                    p[s, i, j + 1] = 0;
                                }
                            }
                            else if ((p[s, i, j + 1] & 0x60) != 0)
                            { found = -1; /* no run */ }
                        }
                        else if (found > 0)
                        {
                            if (p[s, i, j] == 0)
                            {
                                if ((p[s, i, j + 1] & 0x60) != 0)
                                { found++; }
                                else //finished run
                                {
                                    // The piece ended at column i-1, and this column's own block
                                    // over an empty cell drops too, so the range includes i.
                                    for (tmp = i - found; tmp <= i; tmp++)
                                    {
                                        if ((p[s, tmp, j + 1] & 0x50) == 0)
                                        {
                                            p[s, tmp, j] = p[s, tmp, j + 1];
                                            p[s, tmp, j + 1] = 0;
                                        }
                                    }
                                    found = 0;
                                }
                            }
                            else if ((p[s, i, j + 1] & 0x60) != 0)
                            { found = -1; /* newly found run has less than 2 blocks */ }
                            else //finished run
                            {
                                // The piece ended over an occupied cell at column i, so only the
                                // piece's columns i-found to i-1 move.
                                for (tmp = i - found; tmp < i; tmp++)
                                {
                                    if ((p[s, tmp, j + 1] & 0x50) == 0)
                                    {
                                        p[s, tmp, j] = p[s, tmp, j + 1];
                                        p[s, tmp, j + 1] = 0;
                                    }
                                }
                                found = 0;
                            }
                        }
                        else // if (found < 0)
                        {
                            if (p[s, i, j] == 0)
                            {
                                // A supported piece stays put; the first non-frozen cell above a
                                // gap ends it and drops normally.
                                if ((p[s, i, j + 1] & 0x60) == 0)
                                {
                                    if ((p[s, i, j + 1] & 0x50) == 0)
                                    {
                                        p[s, i, j] = p[s, i, j + 1];
                                        p[s, i, j + 1] = 0;
                                    }
                                    found = 0; /* found new block - start the search */
                                }
                            }
                            else if ((p[s, i, j + 1] & 0x60) == 0)
                            { found = 0; /* found new block - start the search */ }
                        }//end else found < 0....
                    } //end i
                    // A piece reaching the right wall: i is 6 here, so columns 6-found to 5 drop.
                    // Example: frozen cells in columns 3–5 of row j+1 over empty cells give found
                    // 3 and move columns 3, 4 and 5.
                    if (found > 0) //run ended
                    {
                        for (tmp = i - found; tmp < i; tmp++)
                        {
                            if ((p[s, tmp, j + 1] & 0x50) == 0)
                            {
                                p[s, tmp, j] = p[s, tmp, j + 1];
                                p[s, tmp, j + 1] = 0;
                            }
                        }
                    }
                    // Runs never continue from one row to the next.
                    found = 0;
                }// end j
            } //end (fallingcount...
        } //end removeblanks

        /// <summary>
        /// Advances thawing on board s by one step each time thawcount reaches 0, scanning from the
        /// bottom row. The first cell marked for thawing (0x40 without 0x20) gets a random colour
        /// 1–5 with both bits set, and the method returns 1. If no marked cell remains but coloured
        /// thawing cells (both bits) exist, it returns -1 so gameprocessing releases them.
        /// Otherwise it returns 0, as it also does on every counting-down call.
        /// </summary>
        private int thawblock(int s)
        {
            int i, j, found;

            found = 0;

            if (thawcount[s] == 0)
            {
                thawcount[s] = thawcountinit;
                for (j = 0; j < 13; j++)
                {
                    for (i = 0; i < 6; i++)
                    {
                        if ((p[s, i, j] & 96) == 96)
                        { found = -1; }
                        if ((p[s, i, j] & 96) == 64)
                        {
                            p[s, i, j] = 96 | (random.Next() % 5 + 1);
                            return (1);
                        }
                    }
                }
            }
            else
            { thawcount[s]--; }
            return (found);
        }

        /// <summary>
        /// Spreads thawing from a matched cell at (i, j) into touching landed garbage: 39, 40 and
        /// 41 are the dropped values 167, 168 and 169 once removefalling clears their falling bit.
        /// Each hit becomes 0x47 and the method recurses from it. Sideways it converts any of the
        /// three types. Upward it always converts 39, but 40 and 41 only when loop is nonzero, and
        /// the recursion from those passes 0. A rewritten cell no longer equals 39–41, which ends
        /// the recursion.
        /// </summary>
        private void checkfrozen(int s, int i, int j, int loop)
        {

            if (i + 1 < 6)
            {
                if (p[s, i + 1, j] == 39 || p[s, i + 1, j] == 40 || p[s, i + 1, j] == 41)
                {
                    p[s, i + 1, j] = 0x47;
                    // started chain, so don't loop over previous block
                    checkfrozen(s, i + 1, j, loop);
                }
            }

            if (i - 1 >= 0)
            {

                if (p[s, i - 1, j] == 39 || p[s, i - 1, j] == 40 || p[s, i - 1, j] == 41)
                {
                    p[s, i - 1, j] = 0x47;
                    // started chain, so don't loop over previous block
                    checkfrozen(s, i - 1, j, loop);
                }
            }

            // Limited to row 12, so garbage still waiting above the visible board is never thawed
            // here.
            if (j + 1 < 13 && p[s, i, j + 1] == 39)
            {
                p[s, i, j + 1] = 0x47;
                // started chain, so don't loop over previous block
                checkfrozen(s, i, j + 1, loop);
            }
            if (((loop != 0) && (j + 1 < 13) && (p[s, i, j + 1] == 40 || p[s, i, j + 1] == 41)))
            {
                p[s, i, j + 1] = 0x47;
                // stop checking chains if we are not frozen
                checkfrozen(s, i, j + 1, 0);
            }
        }

        /// <summary>
        /// Sends combo garbage to every other board. matched is the total cleared this call and
        /// picks the shape: 4 gives a 3-wide row at a random start column 0–2, 5 a 4-wide row at
        /// 0–1, and 6 a full row. 7 adds a 2-wide row and 8 a 4-wide row to the full row, and 9 or
        /// more sends two full rows. The rows go in at 19 - sr and 18 - sr, below any chain and
        /// steel rows already sent this call.
        /// </summary>
        private void dropblocks(int s, int matched, int sr, Vector2 droploc)
        {
            int start, row, height=0;
            int secondwidth = 0, i, j, secondleft = 0, secondheight = 0;
            switch(matched)
            {
                case 4: start = random.Next()%3;
					    j = 3; height = 1;
					    secondleft = 0; secondwidth = 0;
				        break;
                case 5: start = random.Next()%2;
					    j = 4; height = 2;
					    secondleft = 0; secondwidth = 0;
				        break;
                case 6: start = 0;
					    j = 6; height = 3;
					    secondleft = 0; secondwidth = 0;
				        break;
                case 7: start = 0;
					    j = 6; height = 3;
					    secondleft = random.Next()%3; secondwidth = 2;
					    secondheight = 0;
				        break;
                case 8: start = 0;
					    j = 6; height = 3;
					    secondleft = random.Next()%2; secondwidth = 4;
					    secondheight = 2;
				        break;
                default: start = 0;
						 j = 6; height = 3;
						 secondleft = 0; secondwidth = 6;
						 secondheight = 3;
						 break;
            } //end switch (matched)

            // this is actually the drop
			for (row= 0; row < numplayers; row++)
			{
				if (row != s)
				{
                    // Particle from the match position to the top of the receiving board, offset
                    // 15 pixels per sr so stacked sends do not overlap; height is passed through
                    // to the particle system.
                    thisgame.drop.AddParticles2(new Vector2((posx[s] + droploc.X * 50 + 25) * dspcnvfactor.X, (720 - (posy[s] + droploc.Y * 50 - 15 * sr)) * dspcnvfactor.Y), new Vector2((posx[row] + 50) * dspcnvfactor.X, (720 - (posy[row] + 600 + 10 - 15 * sr)) * dspcnvfactor.Y), height);
                    if (secondwidth != 0)
                        thisgame.drop.AddParticles2(new Vector2((posx[s] + droploc.X * 50 + 25) * dspcnvfactor.X, (720 - (posy[s] + droploc.Y * 50 - 15 * (1 + sr))) * dspcnvfactor.Y), new Vector2((posx[row] + 50) * dspcnvfactor.X, (720 - (posy[row] + 600 + 10 - 15 * (1 + sr))) * dspcnvfactor.Y), secondheight);
                    // 167 is falling frozen garbage of kind 7 (0x80 | 0x20 | 7), which gravity
                    // then brings down.
                    for (i = start; i < (start + j); i++)
					{ p[row, i, 19 - sr] = 167; }
					
					for(i=secondleft;i<(secondleft+secondwidth);i++)
					{ p[row, i, 18 - sr] = 167; }
				}
			}
        }
		
		/// <summary>
		/// Pays out a finished chain: every other board gets chains full rows of kind-8 garbage
		/// (168) in rows 20 - chains to 19, with one particle per row. Example: a 3-step chain
		/// fills rows 17–19. A sound for this board is played first.
		/// </summary>
		private void dropchains(int s, int chains)
		{
            int aa,a,i,j;
			float pval=0;
			float applicablevolume=0;
			
            if (GameOptions.currentTaunt != 0)
            {
                // fancy, shiny sound
                applicablevolume = (-1.0f + s * sndinc);

                if (GameOptions.currentTaunt == 1)
                {
                    pval = pitchval[s];
                    dropFive.Play(GameOptions.tauntvolume, pval, applicablevolume, false);
                }
                if (GameOptions.currentTaunt == 2)
                {

                    // Chooses between a chain clip and a general clip with equal odds; each
                    // do-while rerolls until the index differs from the last one used from that
                    // set.
                    aa = random.Next() % 2;
                    if (aa == 1)
                    {
                        do
                        {
                            aa = random.Next() % 10;
                        } while (aa == lchain);
                        lchain = aa;

                        tchain[aa].Play(GameOptions.tauntvolume, 0.0f, applicablevolume, false);
                    }
                    else
                    {
                        do
                        {
                            aa = random.Next() % 16;
                        } while (aa == lgenrl);
                        lgenrl = aa;

                        tgenrl[aa].Play(GameOptions.tauntvolume, 0.0f, applicablevolume, false);
                    }
                }
            }
			
			for(j=0; j<numplayers; j++)
			{
				if(j!=s)
				{			
					for(i=0; i<chains; i++)
					{
                        thisgame.drop.AddParticles2(new Vector2((posx[s] + 150 + 25) * dspcnvfactor.X, (720 - (posy[s] + 300 + 15 * i)) * dspcnvfactor.Y), new Vector2((posx[j] + 50) * dspcnvfactor.X, (720 - (posy[j] + 600 + 15 * i + 10)) * dspcnvfactor.Y),4);
                    }
					
					for(a=0; a<6; a++)
					{
						for(aa=20-chains; aa<20; aa++)
						{
							p[j,a,aa] = 168;
						}
					}
				}
				
			}
			
		}
		
		/// <summary>
		/// Sends steel garbage: every other board gets steely full rows of kind 9 (169) in rows 20
		/// - sr - steely to 19 - sr, directly under the sr rows a chain payout just used. Example:
		/// after a 2-step chain, one steel row lands in row 17.
		/// </summary>
		private void dropsteely(int s, int steely, int sr, Vector2 droploc)
		{
			int aa,a,i,j;
			float pval=0;
			float applicablevolume=0;
			

            if (GameOptions.currentTaunt != 0)
            {
                // fancy, shiny sound
                applicablevolume = (-1.0f + s * sndinc);

                if (GameOptions.currentTaunt == 1)
                {
                    pval = pitchval[s];
                    dropSix.Play(GameOptions.tauntvolume, pval, applicablevolume, false);
                }
                if (GameOptions.currentTaunt == 2)
                {
                    // With aa at 0 or 1 the test aa < 3 holds, so a steel clip plays, rerolled
                    // until it differs from the previous one.
                    aa = random.Next() % 2;
                    if (aa < 3)
                    {
                        do
                        {
                            aa = random.Next() % 4;
                        } while (aa == lsteel);
                        lsteel = aa;
                        tsteel[aa].Play(GameOptions.tauntvolume, 0.0f, applicablevolume, false);
                    }
                    else
                    {
                        do
                        {
                            aa = random.Next() % 16;
                        } while (aa == lgenrl);
                        lgenrl = aa;

                        tgenrl[aa].Play(GameOptions.tauntvolume, 0.0f, applicablevolume, false);
                    }
                }
            }

			for(j=0; j<numplayers; j++)
			{
				if(j!=s)
				{			
					for(i=0; i<steely; i++)
					{
                        thisgame.drop.AddParticles2(new Vector2((posx[s] + droploc.X * 50 + 25) * dspcnvfactor.X, (720 - (posy[s] + droploc.Y * 50 - 15 * i)) * dspcnvfactor.Y), new Vector2((posx[j] + 50) * dspcnvfactor.X, (720 - (posy[j] + 600 + 10 - 15 * i)) * dspcnvfactor.Y), 5);
                    }
					
					for(a=0; a<6; a++)
					{
						for(aa=20-sr-steely; aa<20-sr; aa++)
						{
							p[j,a,aa] = 169;
						}
					}
				}
				
			}
			
		}
		
        //calculate whether there's a possibility of quick matches
        private int blankbelow(int s, int i, int j)
        {
            // Returns 1 when there is an empty cell below (i, j) before any frozen or thawing
            // cell, looking down as far as row 1; such a block is about to fall and must not take
            // part in a match. Row 0 is never examined. Example, bottom up: 3, 0, 2 with j = 2
            // returns 1; 3, 0, frozen, 2 with j = 3 returns 0.
            int k;
            int matchable;

            matchable = 0;
            for (k = 1; k < j; k++)
            {
                if (p[s, i, j - k] == 0)
                { matchable = 1; break; }
                if ((p[s, i, j - k] & 96) != 0)
                { matchable = 0; break; }
            }
            return (matchable);
        }

        /// <summary>
        /// Finds runs of three or more equal colours on board s, turns them into clearing cells,
        /// and pays out score and garbage. The first pass follows each column upward from rows
        /// 1–11, and runs may reach row 12. The second pass follows each row to the right. A
        /// wildcard (12) takes the colour of the next cell along and matches any colour inside a
        /// run. Matched cells lose their falling bit and thaw touching garbage through checkfrozen.
        /// </summary>
        private void checkmatch(int s)
        {
            int tmp;
            int i, j, k, m, n;
            int horiz, found;
            int blocksmoving = 0;
            int flash_dec;
            int steely = 0; //counts up the number of steel blocks to release
            float pval=0;
            float applicablevolume=0;
            int chainvalid = 0;
            Vector2 chaincoord;
            int finalchainvalue;

            finalchainvalue = 0;
            horiz=0;
            found = 0;
            chaincoord = new Vector2(0,0);
            flash_dec = flash_base;
			
			//check everything
            //horizontal blocks
			for (j=1;j<12;j++)
			{
				for(i=0;i<6;i++)
				{
					//if this space has a block ready to move, set a flag
					if ((p[s, i, j] & 0xc0) != 0)
					{ blocksmoving = 1; }
					

					tmp = p[s, i, j];
					// 383 is 0x17F: the colour, the flags 0x10–0x40 and this pass's mark, leaving
					// out the falling bit, so a falling block still compares equal to its colour
					// and can extend a run.
					if ((tmp & 383) == 12) {
						if ((p[s, i, j + 1] & 15) == 12)
							tmp = p[s, i, j + 2];
						else
							tmp = p[s, i, j + 1];
					}
					// search any tunrnable tile that isn't 
					// currently turning or hasn't just turned
					// don't allow blank starts matches
					//also check wildcard pieces
					if ((tmp&0x0F)!=0 && ((tmp&0x170)==0))
					{
						// k counts the run length including the start cell. It stops at the first
						// cell that is neither the colour nor a wildcard, or that has a gap below,
						// and never goes past row 12.
						for (k=1;k<=(12-j);k++)
						{
                            // don't include blanks or frozen blocks or wildcards
							if ( ((tmp&0x0F) != (p[s,i,j+k]&383)) && 
                                  (p[s,i,j+k]&383) != 12 || 
                                  (blankbelow(s,i,j+k)!=0) )
							{ break; }
						}
						// Example: colours 2, 2, 12, 2, 4 up a column from row 1 give k = 4.
						if (k>2)
						{
							// Midpoint of the run, where the garbage and steel particles start;
							// with several runs the last one found is used.
							chaincoord = new Vector2(i, j+k/2);
							/* get matched block and all following matching blocks in row */
							horiz+=k;

							// A cell of exactly 6 (plain steel) among the first three sends one
							// steel row for a run of 3, two for 4 and three for 5 or more.
							if( (p[s,i,j]==6) || (p[s,i,j+1]==6) || (p[s,i,j+2]==6) ) {
								if(k>2)
									steely++;
								if(k>3)
									steely++;
								if(k>4)
									steely++;
							}
							

							// A matched cell that was still falling means the match came from
							// blocks dropping after an earlier clear, so it counts as a chain
							// step.
							for (m=0;m<k;m++)
							{
                                // if this is a drop we need to flag that a bass drop should happen
                                if ((p[s, i, j + m] & 128) != 0)
                                    chainvalid=1;

								//remove the falling flag of the matching block
                                p[s,i,j+m] = (p[s,i,j+m]&(~0x80)) | (0x0100);
                                checkfrozen(s,i,j+m,1);
                                found++;
							}
						}
					}

				} /* end horiz search */
			}

		//vertical blocks
		for (j=1;j<12;j++)
		{
			for(i=0;i<4;i++)
			{
				tmp = p[s, i, j];
				// 639 is 0x27F, which is 383 with this pass's mark 0x200 in place of 0x100.
				if ((tmp & 639) == 12)
				{
					if ((p[s, i + 1, j] & 639) == 12)
						tmp = p[s, i + 2, j];
					else
						tmp = p[s, i + 1, j];
				}
				// Unlike the first pass, this one also refuses a start cell that has a gap below
				// it.
				if (((tmp&0x0f)!=0) && ((tmp&0x270)==0)&&(blankbelow(s,i,j)==0))
				{
					for (k=1;k<=(5-i);k++)
					{
						if ((i+k>5) ||
                             (((tmp&0x0F) != (p[s,(i+k),j]&639)) && 
                            (p[s,(i+k),j]&639) != 12 || 
                            (blankbelow(s,i+k,j)!=0)) )
						{ break; }
					}
					if (k>2)
					{
						chaincoord = new Vector2(i+k/2, j);
						horiz+=k;	

						// Here the first cell counts as steel by its colour alone, the next two
						// only when exactly 6.
						if( (p[s,i,j]&15)==6 || (p[s,i+1,j]==6) || (p[s,i+2,j]==6) ) {
							if(k>2)
								steely++;
							if(k>3)
								steely++;
							if(k>4)
								steely++;
						}


						for (m=0;m<k;m++)
						{
							// if this is a drop we need to flag that a chain happened
							if ((p[s,i+m,j] & 0x80) != 0)
							chainvalid = 1; 

							//remove the falling flag of the matching block
                            p[s,i+m,j] = (p[s,i+m,j]&(~0x80)) | 0x0200;
                            checkfrozen(s,i+m,j,1);
                            found++;
                        }
                        // Skip past the cells just matched.
                        i += k-1;
					}
                }// end ((tmp&0x0f)!=0)
			} //end i
		} //end j

            // n ends up 1 if any cell in rows 1–11 is still clearing or was matched in this call.
            n = 0;
            for (j = 1; j < 12; j++)
            {
                for (i = 0; i < 6; i++)
                {
                    if ((p[s, i, j] & 16) != 0)
                    { n = 1; }
                    if ((p[s, i, j] & 0x300) != 0)
                    {
                        n = 1;
                        // Turns this call's matches into clearing cells. The mark bits become
                        // 0x10, the top byte gets a hold of min(flash_base + flash_max_inc + found
                        // × flash_inc, 255), and the next byte gets an explosion delay that grows
                        // by flash_inc per cell in scan order. Example at level 1 (60, 15, 15)
                        // with 3 cells matched: hold 120 and delays 60, 75 and 90, so the cells
                        // pop one after another and then all vanish together.
                        p[s, i, j] = ((p[s, i, j] & (~0x300)) | 16) + (Math.Min((flash_base + flash_max_inc + found * flash_inc), 255) << 24) + (flash_dec << 16);
                        flash_dec = Math.Min(flash_dec + flash_inc, 255);

                    }
                }
            }

            // Each call that matches a falling block adds one chain step and shows the running
            // count.
            if (chainvalid == 1)
            {
                chaincount[s]++;
                thisgame.chain.AddParticles2(new Vector2((posx[s] + 50)*dspcnvfactor.X,(720-(posy[s] + 600))*dspcnvfactor.Y), chaincount[s]);

            }

            // A chain pays out only when nothing is falling or thawing (0xC0) and no cell is
            // clearing, that is, once the cascade has ended. Example: 3 chain steps score 1500 and
            // send three rows.
            if ((blocksmoving == 0) && (chaincount[s] != 0) && (n == 0))
            {
                        dropchains(s, chaincount[s]);
                        finalchainvalue = chaincount[s];
                        score[s] += (chaincount[s] * 500);
                        chaincount[s] = 0;
			}
			
			// Steel rows go under the chain rows just sent, and finalchainvalue is raised by them
			// so combo garbage lands below both.
			if(steely!=0)
			{
				dropsteely(s, steely, finalchainvalue, chaincoord);
                finalchainvalue += steely;
                score[s] += (steely * 200);
			
		    }
			
			//scoreboarding
            if (horiz == 3)
            { score[s] += 50; }
            // horiz totals the lengths of every run found this call, so runs of 3 and 4 together
            // count as 7 and score 600.
            if (horiz == 4)
            { score[s] += 100; }
            if (horiz == 5)
            { score[s] += 200; }
            if (horiz == 6)
            { score[s] += 400; }
            if (horiz == 7)
            { score[s] += 600; }
            if (horiz == 8)
            { score[s] += 800; }
            if (horiz >= 9)
            { score[s] += 1000; }

            // Records the match total in the seventh column, which the six-column board loops do
            // not visit.
            p[s, 6, 0] = horiz;

            // Any match pauses rising for matchhaltstart calls.
            if (horiz > 2)
            { matchhalt[s] = matchhaltstart; }

            // if matched more than three, then drop them to the other side
            if ((horiz) > 3)
            {
                // Only four or more matched cells send combo garbage; a run of exactly 3 only
                // scores.
                dropblocks(s, horiz, finalchainvalue, chaincoord);

                if (GameOptions.currentTaunt != 0)
                {
                    if (GameOptions.currentTaunt == 1)
                    {
                        pval = pitchval[s];
                    }
                    // fancy, shiny sound

                    applicablevolume = (-1.0f + s * sndinc);

                    if (GameOptions.currentTaunt == 1)
                    {
                        // The bass hit scales with size: 4 plays the first sample, 5–6 the second,
                        // 7–8 the third and 9 or more the fourth, each at this player's pitch.
                        if (horiz < 5 && GameOptions.currentTaunt == 1)
                        {
                            if (GameOptions.currentTaunt != 0)
                            {
                                dropOne.Play(GameOptions.tauntvolume, pval, applicablevolume, false);
                            }
                        }
                        else if (horiz < 7 && GameOptions.currentTaunt == 1)
                        {
                            if (GameOptions.currentTaunt != 0)
                            {
                                dropTwo.Play(GameOptions.tauntvolume, pval, applicablevolume, false);
                            }
                        }
                        else if (horiz < 9 && GameOptions.currentTaunt != 0)
                        {
                            if (GameOptions.currentTaunt != 0)
                            {
                                dropThree.Play(GameOptions.tauntvolume, pval, applicablevolume, false);
                            }
                        }
                        else
                        {
                            if (GameOptions.currentTaunt != 0)
                            {
                                dropFour.Play(GameOptions.tauntvolume, pval, applicablevolume, false);
                            }
                        }
                    }
                    if (GameOptions.currentTaunt == 2)
                    {
                        i = random.Next() % 2;
                        if (i == 1)
                        {
                            do
                            {
                                i = random.Next() % 6;
                            } while (i == lcombo);
                            lcombo = i;
                            tcombo[i].Play(GameOptions.tauntvolume, pval, applicablevolume, false);
                        }
                        else
                        {
                            do
                            {
                                i = random.Next() % 16;
                            } while (i == lgenrl);
                            lgenrl = i;
                            tgenrl[i].Play(GameOptions.tauntvolume, pval, applicablevolume, false);

                        }
                    }
                }
            }


            return ;
        }

        //keeps track of falling blocks
        private void makefalling(int s, int i, int j)
        {
            // Flags the stack from row j of column i upward as falling, stopping at an empty cell
            // or a frozen cell; row 19 is never flagged. Callers pass the row above a cell that
            // has just been emptied or released.
            int k;
            for (k = j; k < 19; k++)
            {
                if (p[s, i, k] == 0)
                { break; }
                if ((p[s, i, k] & 32) != 0)
                { break; }
                p[s, i, k] |= 0x80;
            }
        }
        /// <summary>
        /// Turns every coloured thawing cell (both 0x20 and 0x40) in rows 0–12 into an ordinary
        /// block of its colour with the falling bit set, and flags the blocks above it, so they
        /// come down like any other falling block.
        /// </summary>
        private void releaseblocks(int s)
        {
            int i, j;
            //free up the block on all blocks of this
            for (j = 0; j < 13; j++)
            {
                for (i = 0; i < 6; i++)
                {
                    if ((p[s, i, j] & 96) == 96)
                    { 
                        p[s, i, j] = (p[s, i, j] & 0x0F) | 0x80;
                        makefalling(s, i, j + 1);
                    }
                }
            }
        }
		
		//removes the 'falling' command from blocks that do not have
		//to fall
		void removefalling(int s)
		{
			// Clears the falling bit on cells that have landed: a cell on row 0, a cell on top of
			// a coloured non-falling cell, or a frozen cell beside a non-falling frozen neighbour.
			// Columns are scanned left to right, so support spreads rightward along a frozen row
			// within one call but leftward only one cell per call.
			int i,j;
			for(j=0; j<19; j++)
			{
				for(i=0; i<6; i++)
				{
					if((p[s,i,j] & 128)!=0)
					{
						if((j==0) || ((p[s,i,j-1]&0x0f)!=0 && (p[s,i,j-1]&128)==0) ||
						((i<5) && ((p[s,i,j]&0x20)!=0) && ((p[s,i+1,j]&0x20)!=0) && ((p[s,i+1,j]&128)==0)) ||
						((i>0) && ((p[s,i,j]&0x20)!=0) && ((p[s,i-1,j]&0x20)!=0) && ((p[s,i-1,j]&128)==0)))
						{
							// Keeps only the low seven bits, which drops the falling flag.
							p[s,i,j] &= 0x7f;
						}
					}//end if(p[s,i,j]
				}//end for(i=0;
			}//end for(j=0;
		}
		
		/// <summary>
		/// Integer maximum; used for the floor on the rise interval.
		/// </summary>
		int max(int n1, int n2)
		{
            if (n1 > n2)
            { return n1; }
			return n2;
		}
		
		/// <summary>
		/// Integer minimum; used to cap the computer's planned run length at 5.
		/// </summary>
		int min(int n1, int n2)
		{
            if (n1 < n2)
            { return n1; }
			return n2;
		}

		/// <summary>
		/// Raises board s by one row when movecount runs out, unless a match pause or the overflow
		/// timer is active. Each rise reloads movecount from movecountinit, then lowers
		/// movecountinit by one but never below movestart / 5 (80 for movestart 400), so rising
		/// speeds up as the match goes on.
		/// </summary>
		void moveup(int s)
		{
			int i, j;

			if( (matchhalt[s]==0) && (overtimer[s]==0) ) {
				if(movecount[s]<1) {
                    movecount[s] = movecountinit[s];
                    movecountinit[s] = max(movecountinit[s] - 1, movestart / 5);
					// Shifts every column up one row; whatever was in row 19 is lost.
					for(j=19;j>0;j--) {
						for(i=0;i<6;++i) {
							p[s,i,j]=p[s,i,j-1];
						}
					}

					// j carries the previous column's new value, starting at 255, so neighbouring
					// new cells differ.
					j = 255;
					for(i=0;i<6;++i) {
						do {
							// Rerolls until the new colour differs from the cell above, from its
							// left neighbour and, when the cell above is a wildcard, from the cell
							// two rows up.
							p[s,i,0]=random.Next() %5+1;
						} while (p[s, i, 0] == p[s, i, 1] || p[s, i, 0] == j || (p[s,i,1] == 12 && p[s,i,0]==p[s,i,2]));
                        // After that, a 1 in 15 chance of steel (6) and a 1 in 30 chance of a
                        // wildcard (12), each skipped when the cell above or the one to the left
                        // already has that value.
                        if (random.Next() % 15 == 0 && p[s, i, 1] != 6 && j != 6)
                        { p[s, i, 0] = 6; }
                        if (random.Next() % 30 == 0 && p[s, i, 1] != 12 && j != 12)
                        { p[s, i, 0] = 12; }
						j=p[s,i,0];

      				}
					// The cursor rides up with the blocks but stops at row 11.
					++cursory[s];
					if(cursory[s]>11)
                    { cursory[s] = 11; }
				}
				else
				{ movecount[s]--; }
			}
			else if(matchhalt[s] != 0)
			{ matchhalt[s]--; }
			// Copies movecount into the spare seventh column.
			p[s,6,1] = movecount[s];
		}
		
		// find the closest block (to column firstcol) in row row with the value 
		// matchvalue.. algorithm  disregards wild cards
		int findclosestmatch(int s, int row, int firstcol, int matchvalue)
		{
			// Returns the cursor column whose swap moves the block equal to matchvalue that is
			// nearest to firstcol in row row one step toward firstcol: a block at i left of
			// firstcol gives i, and a block right of it gives i - 1. Equal distances keep the
			// leftmost block, and 0 is returned when nothing matches. Example: firstcol 2 with
			// matches at 0 and 5 gives distances 2 and 3, so the result is 0.
			int i, newcol, shortdist;
			
			shortdist = 6;
			newcol = 0;			
			for(i = 0; i< 6; i++)
			{
				// must be an exact match
				if(p[s,i,row] == matchvalue)
				{
					// find shortest distance
					if(Math.Abs(firstcol-i) < shortdist)
					{
						shortdist = Math.Abs(firstcol-i);
						newcol = i;
						//ties go to the left
						if(firstcol<i) {
						newcol--;}
					}
				}
			}
			
			return (newcol);
		}
		
		// compute the next move for automated player s
		void computeturn(int s)
		{
			// Makes one cursor action for computer slot s, once every speedstart + 1 calls. It
			// ranks columns by stack height and then tries, in order: tipping the tallest column
			// sideways when any block has settled in row 9, building a vertical run, completing a
			// row by a single swap, and tipping any column. The first plan that sets srtcol gives
			// the target, with destx as the cursor column and swapx as the cursor row. The cursor
			// moves one cell per action, column first, and swaps on arrival.
			int i, j, k, x, found, rowcheckfrom, sideseccol, srtcol;
			int[,] srthigh = new int[2, 6]; // first row is column number, second is the highest row with a block in it
			int swapx = 0, destx = 0, tmp;
			int steely=0;

            speedcount[s]++;

            if (speedcount[s] > speedstart)
            {
                speedcount[s] = 0;
                 
                i=0;
			    rowcheckfrom=0;
			    sideseccol=0;
			
			    // initialize the heighest array
			    for(j=0; j<6; j++)
			    { srthigh[1,j] = -1; } 		
    			
			    //find the highest row that has blocks
			    for(j=0; j<6; j++)
			    {
				    // find the highest rows
				    for(i=0; (p[s,j,i]!=0) && ((p[s,j,i]&96)==0) && (i<12); i++) { }
				
				    //i is 1 greater than the highest row that actually has a block
				    i--;
				    //x is the place of this column among the columns sorted by height
				    for(x=0; x<=(j-1); x++)
				    {
					    // Insertion into a list kept tallest first; the strict comparison keeps
					    // earlier columns ahead on equal heights. A column's height is the top row
					    // of its unbroken, unfrozen stack from row 0, or -1 when row 0 is empty or
					    // frozen.
					    if(i>srthigh[1,x]) break;
				    }	
				
				    for(k=5; k>x; k--)
				    {
					    srthigh[0,k] = srthigh[0,k-1];
					    srthigh[1,k] = srthigh[1,k-1];
				    }
				
				    // highest column inserted into correct place
				    srthigh[0,x] = j;
				    srthigh[1,x] = i;
			    }
			
			    srtcol = -1;
			
			    i = 0;
			    for(j=0; j<6; j++)
			    {
                    // i becomes 1 when any settled block reaches row 9, which selects the tipping
                    // plan.
                    if(((p[s,j,9]!=0) && ((p[s,j,9]&128)==0)))
				    { i = 1; }
			    }
			
                if(i==1) 
                {  			
    			    // The bound of 1 limits this to the tallest column.
    			    for(j=0; j<1; j++)
			        {
				        sideseccol = srthigh[0,j];
				        rowcheckfrom = srthigh[1,j];
				        // If the cells beside the column's top block and beside the block under it
				        // are both empty, a swap moves the top block into that gap. The right-hand
				        // test runs second and wins when both sides are open.
				        if((sideseccol>0) && (rowcheckfrom>0) &&
					        (p[s,sideseccol-1,rowcheckfrom]==0) && (p[s,sideseccol-1,rowcheckfrom-1]==0))
				        {
					        swapx = rowcheckfrom;
					        destx = sideseccol-1;
					        srtcol = rowcheckfrom;
				        }
				        if((sideseccol<5) && (rowcheckfrom>0) &&
					        (p[s, sideseccol+1,rowcheckfrom]==0) && (p[s,sideseccol+1,rowcheckfrom-1]==0))
				        {
					        swapx = rowcheckfrom;
					        destx = sideseccol;
					        srtcol = rowcheckfrom;
				        }
                    } // end for j
                } // end if(i==1)

			    //check longest match made on much longer columns
			    if(srtcol==-1)
			    {
				    // Vertical run search: for each column, tallest first, and each start row i
				    // from its top downward, count the rows below i that each hold a block equal
				    // to cell i, reachable along the row.
				    j = 0;
				    for(x=0; x<6; x++)
				    {
					    sideseccol = srthigh[0,x];
					    rowcheckfrom = srthigh[1,x];
					    for(i = rowcheckfrom; i>=2; i--)
					    {
                            if ((p[s, sideseccol, i] & 96) == 0)
						    {
                                // j walks down until a row lacks such a block, so i - j is the
                                // length of run that could be built; e.g. matches in rows i-1 and
                                // i-2 but not in i-3 leave j = i-3 and a length of 3.
                                for (j = i - 1; j >= 1; j--)
							    {
							        // tried, didn;t see much use out of making this this complex
							        // checks to see there's a matching block on one side
							        // that has something below it
                                    found = 0;
                                    for (k = sideseccol; k < 6; k++)
								    {
                                        // A frozen cell, or a cell with an empty cell under it,
                                        // ends the search on this side of the row.
                                        if ((p[s, k, j] & 96) == 96 || (p[s, k, j - 1] & 15) == 0)
									    {
										    break;
									    }
                                        if (p[s, sideseccol, i] == p[s, k, j])
									    {
										    found=1;
										    break;
									    }
								    }
							
                                    for (k = sideseccol - 1; k >= 0; k--)
								    {
                                        if ((p[s, k, j] & 96) == 96 || (p[s, k, j - 1] & 15) == 0)
									    {
										    break;
									    }
                                        if (p[s, sideseccol, i] == p[s, k, j])
									    {
										    found=1;
										    break;
									    }			
								    }
								
                                    if (found == 0)
								    {
									    break;
								    }
							    }
						    }
                            if ((i - j) > 2)
						    {
                                srtcol = i;
                                // steely here holds the planned run length, capped at 5, not a
                                // steel count.
                                steely = min(i - j, 5);
                                break;
						    }
                            srtcol=-1;
					    }

                        if (srtcol >= 0)
							break;
				    }
			    }
			
                if (srtcol >= 0)
			    {
                    // For each length, fixed equality tests against the top block pick a row below
                    // srtcol as swapx, and findclosestmatch gives the cursor column that moves the
                    // nearest block of the top's value in that row one column toward this column.
                    switch (steely)
					{	
						case 5:
							if(p[s,sideseccol,srtcol-4]==p[s,sideseccol,srtcol])
							{
								if(p[s,sideseccol,srtcol-3]==p[s,sideseccol,srtcol])
								{
									if(p[s,sideseccol,srtcol-1]==p[s,sideseccol,srtcol])
									{
									swapx = srtcol-2;
                                        destx = findclosestmatch(s, swapx, sideseccol, p[s, sideseccol, srtcol]);
									}
                                    else
									{
									swapx = srtcol-1;
                                        destx = findclosestmatch(s, swapx, sideseccol, p[s, sideseccol, srtcol]);
									}
								}
                                else
								{
								swapx = srtcol-3;
                                    destx = findclosestmatch(s, swapx, sideseccol, p[s, sideseccol, srtcol]);
								}
							}
                            else
							{
							swapx = srtcol-4;
                                destx = findclosestmatch(s, swapx, sideseccol, p[s, sideseccol, srtcol]);
							}
							break;
						case 4:
							if(p[s,sideseccol,srtcol-3]==p[s,sideseccol,srtcol])
							{
								if(p[s,sideseccol,srtcol-2]==p[s,sideseccol,srtcol])
								{
								swapx = srtcol-1;
                                    destx = findclosestmatch(s, swapx, sideseccol, p[s, sideseccol, srtcol]);
								}
                                else
								{
								swapx = srtcol-2;
                                    destx = findclosestmatch(s, swapx, sideseccol, p[s, sideseccol, srtcol]);
								}									
							}
                            else
							{
							swapx = srtcol-3;
                                destx = findclosestmatch(s, swapx, sideseccol, p[s, sideseccol, srtcol]);
							}
							break;
						case 3: // checked all three combos -- fastest
							if(p[s,sideseccol,srtcol-2]==p[s,sideseccol,srtcol])
							{
							swapx = srtcol-1;
                                destx = findclosestmatch(s, swapx, sideseccol, p[s, sideseccol, srtcol]);
							}
                            else
							{
							swapx = srtcol-2;
                                destx = findclosestmatch(s, swapx, sideseccol, p[s, sideseccol, srtcol]);
							}
							break;
						default:
							break;
					}
				}
			
			    if(srtcol==-1)
			    {
				    // single check--queue thawed colors each color is black, one up and one diagonal away
                    x = -1;
				    // Single-swap table: for each row, anchor on a cell in column 0, 1 or 2 that
				    // has two equal cells to its right, and set x to the cursor column whose swap
				    // moves one of them a column closer. Example: row A A B A gives x = 2, and
				    // swapping columns 2 and 3 yields A A A B. Later tests in the same row
				    // overwrite x.
				    for(i=1;i<12;i++)
				    {
                        // 240 masks the flags 0x10–0x80, so clearing, frozen, thawing and falling
                        // cells are never used as anchors.
                        if (p[s, 0, i] != 0 && (p[s, 0, i] & 240) == 0)
					    {
                            if (p[s, 0, i] == p[s, 1, i] && p[s, 0, i] == p[s, 3, i])
					           x = 2;
                            else if (p[s, 0, i] == p[s, 1, i] && p[s, 0, i] == p[s, 4, i])
                                   x = 3;
                            else if (p[s, 0, i] == p[s, 1, i] && p[s, 0, i] == p[s, 5, i])
                                   x = 4;
                            else if (p[s, 0, i] == p[s, 2, i] && p[s, 0, i] == p[s, 3, i])
                                   x = 0;
                            else if (p[s, 0, i] == p[s, 2, i] && p[s, 0, i] == p[s, 4, i])
                                   x = 0;
                            else if (p[s, 0, i] == p[s, 2, i] && p[s, 0, i] == p[s, 5, i])
                                   x = 0;
                            else if (p[s, 0, i] == p[s, 3, i] && p[s, 0, i] == p[s, 4, i])
                                   x = 0;
                            else if (p[s, 0, i] == p[s, 3, i] && p[s, 0, i] == p[s, 5, i])
                                   x = 0;
                            else if (p[s, 0, i] == p[s, 3, i] && p[s, 0, i] == p[s, 5, i])
                                   x = 0;
					    }
                        if (p[s, 1, i] != 0 && (p[s, 1, i] & 240) == 0)
					    {
                                   if (p[s, 1, i] == p[s, 2, i] && p[s, 1, i] == p[s, 4, i])
                                          x = 3;
                                   else if (p[s, 1, i] == p[s, 2, i] && p[s, 1, i] == p[s, 5, i])
                                      x = 4;
                                   else if (p[s, 1, i] == p[s, 3, i] && p[s, 1, i] == p[s, 4, i])
                                      x = 1;
                                   else if (p[s, 1, i] == p[s, 3, i] && p[s, 1, i] == p[s, 5, i])
                                      x = 1;
                                   else if (p[s, 1, i] == p[s, 4, i] && p[s, 1, i] == p[s, 5, i])
                                      x = 1;
					    }
                        if (p[s, 2, i] != 0 && (p[s, 2, i] & 240) == 0)
					    {
                                   if (p[s, 2, i] == p[s, 3, i] && p[s, 2, i] == p[s, 5, i])
                                          x = 4;
					    else
                                       if (p[s, 2, i] == p[s, 4, i] && p[s, 2, i] == p[s, 5, i])
                                       x = 2;
					    }
			
                        if (x != -1)
					    {
                            break;
                         }
				    } // end for(i=1;i<12;i++)
				
                    if (x != -1)
                    {
                        // i is the row where the search stopped.
                        srtcol = i;
                        destx = x;
                        swapx = i;
				    }		
			    }
			
                if (srtcol == -1)
			    {
				    // Fallback: the same tipping test over every column in height order; each hit
				    // overwrites the target, so the last qualifying column in the list is used.
				    for(i=0; i<6; i++)
				    {
					    sideseccol = srthigh[0,i];
					    rowcheckfrom = srthigh[1,i];
					    if((sideseccol>0) && (rowcheckfrom>0) &&
						    (p[s,sideseccol-1,rowcheckfrom]==0) && (p[s,sideseccol-1,rowcheckfrom-1]==0))
					    {
						    swapx = rowcheckfrom;
						    destx = sideseccol -1;
						    srtcol = rowcheckfrom;
					    }
					    if((sideseccol<5) && (rowcheckfrom>0) &&
						    (p[s,sideseccol+1,rowcheckfrom]==0) && (p[s,sideseccol+1,rowcheckfrom-1]==0))
					    {
						    swapx = rowcheckfrom;
						    destx = sideseccol;
						    srtcol = rowcheckfrom;
					    }
				    }
			    }

                if (srtcol != -1)			
			    {
                    // Move toward the target one cell per action, column first.
                    if (cursorx[s] == destx)
				    {
                        if (cursory[s] == swapx)
					    {
                            //when swap works, reset
                            tmp = p[s, cursorx[s], cursory[s]];
                            i = p[s, cursorx[s] + 1, cursory[s]];
                            /* Don't swap if either tile is turning */
						    if(((tmp & 96) == 0) && ((i & 96) == 0))
						    {
							    p[s,cursorx[s],cursory[s]] = p[s,cursorx[s]+1,cursory[s]];
							    p[s,cursorx[s]+1,cursory[s]] = tmp;
							    return;	// done
						    }
					    }
                        else if (cursory[s] < swapx)
                        { cursory[s]++; }
                        else
                        { cursory[s]--; }
                    }
                    else if (cursorx[s] < destx)
                    { cursorx[s]++; }
                    else // if (cursorx[s] > destx)
                    { cursorx[s]--; }
                }//end srtcol..
            }//end if (speedcount...
        } //** end compute turn
        
		
		// Allows player to selectively switch two blocks
        private void inputprocessing(int s)
		{
			// Moves player s's cursor from the D-pad, both thumbsticks and the arrow keys, then
			// handles swap (A or Space) and advance (Y). keyboardState is one shared field, so the
			// keys act on every human slot processed in the same call.
			int cursor_moved = 0;
            // Calls between auto-repeats of a held direction.
            int repeatdelay = 10;

            //good old fashion repeat delaying
            if (tmdelay[s] != 0)
            { tmdelay[s]--; }
            if (trmdelay[s] != 0)			
            { trmdelay[s]--; }
            // A change on the D-pad applies at once, and a held D-pad repeats whenever tmdelay has
            // run out. ButtonState.Pressed casts to 1 and Released to 0, so each pressed direction
            // adds or subtracts one.
            if ((previousGamePadState[s].DPad != gamePadState[s].DPad) || (tmdelay[s] == 0))
            {
                if (((gamePadState[s].DPad.Right == ButtonState.Pressed) ||
                     (gamePadState[s].DPad.Left == ButtonState.Pressed) ||
                     (gamePadState[s].DPad.Up == ButtonState.Pressed) ||
                     (gamePadState[s].DPad.Down == ButtonState.Pressed)))
                { tmdelay[s] = repeatdelay; }

                cursorx[s] += (int)gamePadState[s].DPad.Right;
                cursorx[s] -= (int)gamePadState[s].DPad.Left;
                cursory[s] += (int)gamePadState[s].DPad.Up;
                cursory[s] -= (int)gamePadState[s].DPad.Down;
            }

            //Analog controls
            if (((gamePadState[s].ThumbSticks.Left.X > 0.900000f)))
            {
                // Moves on the first crossing of 0.9, then again each time the delay runs out
                // while the stick is still held.
                if (ts[0, s] == 0 || tmdelay[s] == 0)
                {
                    ts[0, s] = 1;
                    tmdelay[s] = repeatdelay;
                    cursorx[s] += 1;
                }
            }
            if (((gamePadState[s].ThumbSticks.Left.X < -0.900000f)))
            {
                if (ts[1, s] == 0 || tmdelay[s] == 0)
                {
                    ts[1, s] = 1;
                    tmdelay[s] = repeatdelay;
                    cursorx[s] -= 1;
                }
            }
            // Falling back below 0.8 re-arms the latch; the gap to 0.9 keeps a stick resting near
            // the threshold from retriggering.
            if ((gamePadState[s].ThumbSticks.Left.X < 0.800000f))
            {
                ts[0, s] = 0;
            }
            if ((gamePadState[s].ThumbSticks.Left.X > -0.800000f))
            {
                ts[1, s] = 0;
            }
            if (((gamePadState[s].ThumbSticks.Left.Y > 0.900000f)))
            {
                if (ts[2, s] == 0 || tmdelay[s] == 0)
                {
                    ts[2, s] = 1;
                    tmdelay[s] = repeatdelay;
                    cursory[s] += 1;
                }
            }
            if (((gamePadState[s].ThumbSticks.Left.Y < -0.900000f)))
            {
                if (ts[3, s] == 0 || tmdelay[s] == 0)
                {
                    ts[3, s] = 1;
                    tmdelay[s] = repeatdelay;
                    cursory[s] -= 1;
                }
            }
            if ((gamePadState[s].ThumbSticks.Left.Y < 0.800000f))
            {
                ts[2, s] = 0;
            }
            if ((gamePadState[s].ThumbSticks.Left.Y > -0.800000f))
            {
                ts[3, s] = 0;
            }

            // The right stick moves the same cursor, with its own latches and delay.
            if (((gamePadState[s].ThumbSticks.Right.X > 0.900000f)))
            {
                if (trs[0, s] == 0 || trmdelay[s] == 0)
                {
                    trs[0, s] = 1;
                    trmdelay[s] = repeatdelay;
                    cursorx[s] += 1;
                }
            }
            if (((gamePadState[s].ThumbSticks.Right.X < -0.900000f)))
            {
                if (trs[1, s] == 0 || trmdelay[s] == 0)
                {
                    trs[1, s] = 1;
                    trmdelay[s] = repeatdelay;
                    cursorx[s] -= 1;
                }
            }
            if ((gamePadState[s].ThumbSticks.Right.X < 0.800000f))
            {
                trs[0, s] = 0;
            }
            if ((gamePadState[s].ThumbSticks.Right.X > -0.800000f))
            {
                trs[1, s] = 0;
            }
            if (((gamePadState[s].ThumbSticks.Right.Y > 0.900000f)))
            {
                if (trs[2, s] == 0 || trmdelay[s] == 0)
                {
                    trs[2, s] = 1;
                    trmdelay[s] = repeatdelay;
                    cursory[s] += 1;
                }
            }
            if (((gamePadState[s].ThumbSticks.Right.Y < -0.900000f)))
            {
                if (trs[3, s] == 0 || trmdelay[s] == 0)
                {
                    trs[3, s] = 1;
                    trmdelay[s] = repeatdelay;
                    cursory[s] -= 1;
                }
            }
            if ((gamePadState[s].ThumbSticks.Right.Y < 0.800000f))
            {
                trs[2, s] = 0;
            }
            if ((gamePadState[s].ThumbSticks.Right.Y > -0.800000f))
            {
                trs[3, s] = 0;
            }
            //keyboard control
            if (keyboardState.IsKeyDown(Keys.Up))
            {
                // A new key press, or a held key whose repeat delay has run out.
                if (!oldkeyboardState.IsKeyDown(Keys.Up) || tmdelay[s] == 0)
                {
                    cursor_moved = 1;
                    cursory[s]++;
                    tmdelay[s] = repeatdelay;
                }
            }

            if (keyboardState.IsKeyDown(Keys.Down))
            {
                if (!oldkeyboardState.IsKeyDown(Keys.Down) || tmdelay[s] == 0)
                {
                    cursor_moved = 1;
                    cursory[s]--;
                    tmdelay[s] = repeatdelay;
                }
            }
            if (keyboardState.IsKeyDown(Keys.Right))
            {
                if (!oldkeyboardState.IsKeyDown(Keys.Right) || tmdelay[s] == 0)
                {
                    cursor_moved = 1;
                    cursorx[s]++;
                    tmdelay[s] = repeatdelay;
                }
            }
            if (keyboardState.IsKeyDown(Keys.Left))
            {
                if (!oldkeyboardState.IsKeyDown(Keys.Left) || tmdelay[s] == 0)
                {
                    cursor_moved = 1;
                    cursorx[s]--;
                    tmdelay[s] = repeatdelay;
                }
            }
            // Only keyboard moves set cursor_moved, so pad moves make no click.
            if (GameOptions.currentTaunt != 0)
            {
                if (cursor_moved == 1)
                {
                    clicki.Play(GameOptions.soundvolume, 0.0f);
                }
            }

            // STAYS PUT
            cursorx[s] = Math.Min(4,Math.Max(0,cursorx[s]));
            // Columns 0–4 and rows 1–12 keep the right-hand cell and the cell below, both read by
            // checkswap, inside the board.
            cursory[s] = Math.Min(12, Math.Max(1, cursory[s]));

            if (keyboardState.IsKeyDown(Keys.Space))
            {
                if (!oldkeyboardState.IsKeyDown(Keys.Space))
                {
                    swap[s]=1;
                    checkswap(s);
                }
            }
            // Edge-triggered, so holding A does not repeat the swap.
            if ((previousGamePadState[s].Buttons.A != ButtonState.Pressed) && gamePadState[s].Buttons.A == ButtonState.Pressed)
            {
                swap[s] = 1;
                checkswap(s);
            }

            if ((previousGamePadState[s].Buttons.Y != ButtonState.Pressed))
            { if (gamePadState[s].Buttons.Y == ButtonState.Pressed) { advance[s] = 1; } }
            if (keyboardState.IsKeyDown(Keys.Y))
            {
                if (!oldkeyboardState.IsKeyDown(Keys.Y))
                {
                    advance[s] = 1; 
                }
            }
 
        }//*** end inputprocessing
        
        /// <summary>
        /// One game step for board s, in a fixed order. checkmatch runs before removefalling, so a
        /// block that has just landed still carries its falling bit and its match counts as a chain
        /// step. moveup runs last, so a pause set by a match or a thaw in this call already blocks
        /// the rise.
        /// </summary>
        private void gameprocessing(int s)
        {
            // checks to see if blocks should change
            checkmatch(s);

            // clear the falling flag of blocks that have landed
            removefalling(s);

            //move falling/blank pieces
            removeblanks(s);

            //checks to see if we should release more blocks
            int thawresult = thawblock(s);
            // -1 means every marked cell has its colour, so all coloured thawing cells are
            // released together.
            if (thawresult < 0)
            { releaseblocks(s); }


            //checks to see if we should apply a pause against up progress because a thawing turned normal
            if (thawresult == 1)
            { matchhalt[s] = matchhaltstart; }


            //checks to see if the board should shift up or if user is activating the shift
            if (advance[s] == 1)
            {
                // Y forces a rise by expiring both counters; moveup still holds the board while
                // overtimer is nonzero.
                advance[s] = 0;
                movecount[s] = 0;
                matchhalt[s] = 0;
            }
            moveup(s);
        }

        /// <summary>
        /// Loads and plays the song for currentMusic 1–5, or stops music when the option is 6, with
        /// the same track choice as LoadContent.
        /// </summary>
        private void switch_music()
        {
            if (currentMusic == 1)
            {
                backgroundMusic = content.Load<Song>("Audio/Waves/Disco Night at the Orrery");
            }
            if (currentMusic == 2)
            {
                backgroundMusic = content.Load<Song>("Audio/Waves/40ft Steel Homunculi");
            }
            if (currentMusic == 3)
            {
                backgroundMusic = content.Load<Song>("Audio/Waves/Bamboo Circuit");
            }
            if (currentMusic == 4)
            {
                backgroundMusic = content.Load<Song>("Audio/Waves/Current Directions");
            }
            if (currentMusic == 5)
            {
                backgroundMusic = content.Load<Song>("Audio/Waves/The Path We Walk");
            }
            if (GameOptions.currentMusic != 6)
            {
                MediaPlayer.IsRepeating = true;
                MediaPlayer.Play(backgroundMusic);
                MediaPlayer.Volume = GameOptions.volume;
            }
            else
                MediaPlayer.Stop();
        }

        /// <summary>
        /// Resets all boards for a new match from GameOptions.level, which must be 1–10 because the
        /// tables are indexed by level - 1. Every value falls as the level rises. Level 1 gives
        /// movestart 600, matchhaltstart 80, falling_init 11, speedstart 35, thawcountinit 44 and
        /// flash values 60/15/15. Level 10 gives 50, 26, 2, 3, 8 and 15/6/6.
        /// </summary>
        private void initialize_game()
        {
            int i, j;
            int[] allmovestart = new int[] {600,500,400,325,250,200,150,100,75,50};
            int[] allmoveup = new int[] {35,30,24,20,15,12,10,7,5,3};
            playtime  = 0;
            saveplaytime = 0;
            movestart = allmovestart[(GameOptions.level) - 1];
            matchhaltstart = 20 + (11 - (GameOptions.level)) * 6;
            falling_init = 1 + (11 - (GameOptions.level));
            speedstart = allmoveup[(GameOptions.level) - 1];
            thawcountinit = 4 + (11 - (GameOptions.level)) * 4;
            flash_base = 60 - ((GameOptions.level) - 1) * 5;
            flash_inc = 15 - ((GameOptions.level) - 1);
            flash_max_inc = 15 - ((GameOptions.level) - 1);
            // Background option 0 cycles 1, 2, 3 per match; the field starts at 0, so the first
            // match uses 1.
            if (GameOptions.backgroundtype == 0)
            {
                backgroundtype++;
                if (backgroundtype > 3)
                {
                    backgroundtype = 1;
                }
            }
            else
                backgroundtype = GameOptions.backgroundtype;

            // wins is not touched here, so tallies carry into the next match.
            for (i = 0; i < 4; i++)
            {
                movecountinit[i] = movestart;
                movecount[i] = movecountinit[i];
                thawcount[i] = thawcountinit;
                overtimer[i] = 0;
                chaincount[i] = 0;
                score[i] = 0;
            }

            // Board positions and pan step for each player count; boards are 300 wide, e.g. two
            // boards cover 200–500 and 780–1080.
            if (numplayers == 1)
            {
                posx[0] = 490;
                sndinc = 2.0f;
            }

            if (numplayers == 2)
            {
                posx[0] = 200;
                posx[1] = 780;
                sndinc = 2.0f;
            }

            if (numplayers == 3)
            {
                posx[0] = 100;
                posx[1] = 490;
                posx[2] = 880;
                sndinc = 1.0f;
            }

            if (numplayers == 4)
            {
                posx[0] = 130;
                posx[1] = 480;
                posx[2] = 830;
                posx[3] = 1180;
                sndinc = 0.666f;
            }

            matchhalt[0] = 0;
            matchhalt[1] = 0;
            matchhalt[2] = 0;
            matchhalt[3] = 0;
        
            // 4 marks a computer slot in gameplayerassign.
            for (i=0; i<numplayers; i++)
            {
    			if (computerplayer[i]==1)
                { gameplayerassign[i] = 4; }
			}
			
			cursorx[0]=3;
			cursorx[1]=3;
			cursorx[2]=3;
			cursorx[3]=3;
			cursory[0]=6;
            cursory[1] = 6;
            cursory[2] = 6;
            cursory[3] = 6;

            // The four bottom rows get random colours 1–5, rerolled until each differs from its
            // left and lower neighbours, and are copied to all four boards so every player starts
            // from the same layout.
            for (i = 0; i < 6; i++)
            {
                for (j = 0; j < 4; j++)
                {
                    p[0, i, j] = random.Next() % 5 + 1;
                    /*make edges of 4x4 set of columns identi-cals*/
                    p[1, i, j] = p[0, i, j];
                    p[2, i, j] = p[0, i, j];
                    p[3, i, j] = p[0, i, j];

                    if (i > 0)
                    {
                        while (p[0, i, j] == p[0, i - 1, j])
                        {
                            p[0, i, j] = random.Next() % 5 + 1;
                        /*make edges of 4x4 set of columns identi-cals*/
                            p[1, i, j] = p[0, i, j];
                            p[2, i, j] = p[0, i, j];
                            p[3, i, j] = p[0, i, j];
                        }
                    }

                    if (j > 0)
                    {
                        while (p[0, i, j] == p[0, i, j - 1] || (i > 0 && p[0, i, j] == p[0, i - 1, j]))
                        {
                            p[0, i, j] = random.Next() % 5 + 1;
                        /*make edges of 4x4 set of columns identi-cals*/
                            p[1, i, j] = p[0, i, j];
                            p[2, i, j] = p[0, i, j];
                            p[3, i, j] = p[0, i, j];
                        }
                    }
                }
            }

            // Rows 4–19, including the garbage rows above the board, start empty.
            for (i = 0; i < 6; i++)
            {
                for (j = 4; j < 20; j++)
                {
                    p[0, i, j] = 0;
                    p[1, i, j] = 0;
                    p[2, i, j] = 0;
                    p[3, i, j] = 0;
                }
            }

            gameready[0] = 0;
            gameready[1] = 0;
            gameready[2] = 0;
            gameready[3] = 0;
            gameover[0] = 0;
            gameover[1] = 0;
            gameover[2] = 0;
            gameover[3] = 0;
            winnerfound = 0;
        }
            
        #endregion
        #region Update and Input Handling
        /// <summary>
        /// Only counts play time: milliseconds accumulate while the screen is active and the match
        /// is running, meaning at least two boards are still in, or a solo board is not out. All
        /// game logic runs from HandleInput.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                if (((gameover[0] + gameover[1] + gameover[2] + gameover[3]) < (numplayers - 1)) || ((numplayers == 1) && (gameover[0] == 0)))
                {
                    playtime += gameTime.ElapsedGameTime.Milliseconds;
                }
            }

        }

        /// <summary>
        /// Drives the whole game on each call. It collects pad and keyboard state, checks for
        /// pause, and runs either the join phase or each board's turn. It then rebuilds overflow
        /// and win state and starts a rematch once everyone is ready. Game speed is counted in
        /// HandleInput calls, not in elapsed time.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            bool gamePadDisconnected = false;

            if (input == null)
                throw new ArgumentNullException("input");

            //get any gamepad state
            for (int i = 0; i < 4; i++)
            {
                //assign gamepad states for screens using direct connections
                if (gamepadsel == 0)
                {
                    // During the join phase pads are read by physical index. After it, each human
                    // slot reads the pad it claimed, and computer slots keep their old state.
                    gamePadState[i] = input.CurrentGamePadStates[i];
                }
                //assign gamepad states for screens using indirect connections
                else if (i < numplayers)
                {
                    //only assign gamepads requested by player
                    if (computerplayer[i] == 0)
                    {
                        gamePadState[i] = input.CurrentGamePadStates[gameplayerassign[i]]; 
                    }
                }

                // Keyboard state is taken once per call, keeping the previous state for edge
                // tests.
                if (i==0) //assign keyboard state if nothing else
                {
                    oldkeyboardState=keyboardState;
                    keyboardState=input.CurrentKeyboardStates[0];
                }
            }

            //check for pause
            for (int i=0; i<numplayers; i++)
            {
                // A pad that was connected and no longer is pauses the game like the pause button.
                gamePadDisconnected = (input.GamePadWasConnected[i]) && (!gamePadState[i].IsConnected);
                if ((gameplayerassign[i] != -1) && (gameplayerassign[i] != 4) && ((computerplayer[i] != 1) && (input.IsPauseGame((PlayerIndex)gameplayerassign[i]))) ||
                    ((gameplayerassign[i] == -1) && ((computerplayer[i] != 1) && (input.IsPauseGame((PlayerIndex)i)))) ||
                    ((computerplayer[i] != 1) && (gamePadDisconnected == true)))
                {
                    // For an unjoined slot the pause menu belongs to pad index i; otherwise it
                    // belongs to the pad the slot claimed.
                    if ((gameplayerassign[i] == -1) || (gameplayerassign[i] == -1))
                    { this.ScreenManager.AddScreen(new PauseMenuScreen(), (PlayerIndex)i); }
                    else
                    { this.ScreenManager.AddScreen(new PauseMenuScreen(), ((PlayerIndex)gameplayerassign[i])); }
                }
                else    
                {
                    if (gamepadsel == 0)
                    {
                        // The clock stays at zero until play starts.
                        playtime = 0.0f;
                        saveplaytime = 0.0f;
                        for(int j=0; j<4; j++)
                        {
                            if(gamepadready[j]==0)
                            {
                                //joysticks aren't connected yet we check keyboard via player#4
			                    if(((previousGamePadState[j].Buttons.B != ButtonState.Pressed) && gamePadState[j].Buttons.B == ButtonState.Pressed) ||
                                   (keyboardState.IsKeyDown(Keys.B))) {
			                    // The pad claims the next free slot. Holding B on the keyboard
			                    // counts for every pad index not yet joined in this pass.
			                    gamepadready[j]=1;
			                    gamepadassign[j]=nextplayersel;
                                gameplayerassign[nextplayersel] = j;
			                    nextplayersel++;
                                }
                            }
                            // Play starts once joined humans plus computer slots reach numplayers.
                            if((gamepadsel==0) && (nextplayersel+computerplayers)>=numplayers)
                            { gamepadsel=1;
                            gameready[0]=0;
                            gameready[1]=0;
                            gameready[2]=0;
                            gameready[3]=0;
                            if(GameOptions.currentTaunt==2) {
                                tready.Play(GameOptions.tauntvolume, 0.0f, 0.0f, false);
                            }}
                        
                        } //for(int j=0;
                    }//if(gamepadsel
                    else
                    {
						
                        //if there's more than one player playing
                        if (((gameover[0] + gameover[1] + gameover[2] + gameover[3]) < (numplayers - 1)) || ((numplayers == 1) && (gameover[0] == 0)))
                        {
							
                            // While the match runs, each board still in plays one turn; a board
                            // that is out only waits for B, and computers are ready at once.
                            if (gameover[i] != 1)
                            {
                                if (computerplayer[i] == 1)
                                {
                                    computeturn(i);
                                }
                                else
                                {
                                    inputprocessing(i);
                                }
                                gameprocessing(i);
                            }
                            else //if gameover has triggered, then give players a chance to restart game
                            {
                                if (computerplayer[i] == 1)
                                {
                                    gameready[i] = 1;
                                }
                                else
                                {
                                    if ((previousGamePadState[i].Buttons.B != ButtonState.Pressed) && gamePadState[i].Buttons.B == ButtonState.Pressed)
                                    { gameready[i] = 1; }
                                }
                            }
                        }
                        else
                        {
                            // After the match, B readies a human and X opens the quit prompt; slot
                            // 0 also accepts S or B and X from the keyboard.
                            if (computerplayer[i] == 1)
                            {
                                gameready[i] = 1;
                            }
                            else
                            {
                                if ((previousGamePadState[i].Buttons.B != ButtonState.Pressed) && gamePadState[i].Buttons.B == ButtonState.Pressed)
                                { gameready[i] = 1; }
                                if ((previousGamePadState[i].Buttons.X != ButtonState.Pressed))
                                {
                                    if (gamePadState[i].Buttons.X == ButtonState.Pressed)
                                    {
                                        QuitGameMenu();
                                    }
                                }

                                if (i == 0)
                                {
                                    if (keyboardState.IsKeyDown(Keys.S) && (oldkeyboardState.IsKeyUp(Keys.S)))
                                    {
                                        gameready[i] = 1;
                                    }
                                    if (keyboardState.IsKeyDown(Keys.B) && (oldkeyboardState.IsKeyUp(Keys.B)))
                                    {
                                        gameready[i] = 1;
                                    }
                                    if (keyboardState.IsKeyDown(Keys.X) && (oldkeyboardState.IsKeyUp(Keys.X)))
                                    {
                                        QuitGameMenu();
                                    }
                                }
                            }
                        }
                    } // end else .. if(gamepad state==0
                    } // end else ... if(input.isPauseGame..
                } // for(int i=0;
                //end handle input

            //check for end game conditions
            gameover[0]=0;
            // gameover is rebuilt from scratch on every call. A board is out once overtimer has
            // reached overstart with a settled block still in row 12; it then stops playing, so
            // that state holds.
            gameover[1]=0;
            gameover[2]=0;
            gameover[3]=0;
			
			for(int s=0; s<numplayers; s++)
			{
				matchcount[s] = 0;
                // During a match pause the overflow timer neither advances nor resets.
                if (matchhalt[s] == 0)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        // Falling blocks passing through row 12 do not count.
                        if ((p[s, i, 12] != 0) && ((p[s, i, 12] & 128) == 0))
                        { matchcount[s] = 1; }
                    }

				    if(matchcount[s] == 1)
				    {
					    if(overtimer[s]==overstart)
					    {
						    gameover[s]=1;
                            if (computerplayer[s] == 1)
                            {
                                gameready[s] = 1;
                            }
					    }
					    else
					    {
                            // Once a winner is found the timers stop, so the remaining boards
                            // cannot be knocked out.
                            if (winnerfound == 0)
                            {
                                overtimer[s]++;
                            }
					    }
				    }
				    else
				    {overtimer[s]=0;}
                }
			}
            // The match ends when all but one board are out, or in solo play when board 0 is out.
            if (((gameover[0] + gameover[1] + gameover[2] + gameover[3]) >= (numplayers - 1)) && ((numplayers != 1) || (gameover[0] != 0)))
			{
				
				// first time in:
				if(winnerfound==0)
				{
					
					for(int s=0; s<numplayers; s++)
					{
						// Each surviving board gets a win, five pops and a grid of explosions,
						// three rows of five.
						if(gameover[s]==0)
						{
							wins[s]++;
                            if (GameOptions.currentTaunt != 0)
                            {
                                explosioni.Play(GameOptions.soundvolume, 0.0f);
                            }
                            if (GameOptions.currentTaunt != 0)
                            {
                                explosioni.Play(GameOptions.soundvolume, 0.0f);
                            }
                            if (GameOptions.currentTaunt != 0)
                            {
                                explosioni.Play(GameOptions.soundvolume, 0.0f);
                            }
                            if (GameOptions.currentTaunt != 0)
                            {
                                explosioni.Play(GameOptions.soundvolume, 0.0f);
                            }
                            if (GameOptions.currentTaunt != 0)
                            {
                                explosioni.Play(GameOptions.soundvolume, 0.0f);
                            }
							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 50)*dspcnvfactor.X,250*dspcnvfactor.Y),1);
							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 100)*dspcnvfactor.X,250*dspcnvfactor.Y),2);
							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 150)*dspcnvfactor.X,250*dspcnvfactor.Y),3);
							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 200)*dspcnvfactor.X,250*dspcnvfactor.Y),4);
							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 250)*dspcnvfactor.X,250*dspcnvfactor.Y),5);

							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 50)*dspcnvfactor.X,300*dspcnvfactor.Y),5);
							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 100)*dspcnvfactor.X,300*dspcnvfactor.Y),4);
							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 150)*dspcnvfactor.X,300*dspcnvfactor.Y),3);
							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 200)*dspcnvfactor.X,300*dspcnvfactor.Y),2);
							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 250)*dspcnvfactor.X,300*dspcnvfactor.Y),1);

							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 50)*dspcnvfactor.X,350*dspcnvfactor.Y),2);
							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 100)*dspcnvfactor.X,350*dspcnvfactor.Y),4);
							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 150)*dspcnvfactor.X,350*dspcnvfactor.Y),1);
							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 200)*dspcnvfactor.X,350*dspcnvfactor.Y),5);
							thisgame.explosion.AddParticles2(new Vector2((posx[s] + 250)*dspcnvfactor.X,350*dspcnvfactor.Y),3);
				
							if(GameOptions.currentTaunt==2) {
                                int playerresult = random.Next() % 5;
                                twinner[playerresult].Play(GameOptions.tauntvolume, 0.0f, 0.0f, false);
							}
						}
					}
				}
				
				winnerfound=1;
				// The rematch starts when the ready flags cover every slot; initialize_game keeps
				// the wins, and with music option 0 the next track (1–5, wrapping) starts.
				if((gameready[0]+gameready[1]+gameready[2]+gameready[3])>=numplayers)
				{
					if(GameOptions.currentTaunt==2) {
                        tready.Play(GameOptions.tauntvolume, 0.0f, 0.0f, false);
					}
					initialize_game();
                    if (GameOptions.currentMusic == 0)
                    {
                        currentMusic++;
                        if (currentMusic > 5)
                        { currentMusic = 1; }
                        switch_music();
                    }
				}
			}
												
            // Saved last, so the next call's edge tests compare against this call.
            previousGamePadState[0] = gamePadState[0];            
            previousGamePadState[1] = gamePadState[1];
            previousGamePadState[2] = gamePadState[2];
            previousGamePadState[3] = gamePadState[3];

        }
        #endregion
        #region Game Logic Methods

        /// <summary>
        /// Opens a confirmation box owned by the controlling player; accepting it goes through
        /// ConfirmQuitMessage.
        /// </summary>
        private void QuitGameMenu()
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to quit this game?");

            confirmQuitMessageBox.Accepted += ConfirmQuitMessage;

            this.ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        /// <summary>
        /// Loads the background and main menu screens in place of this one.
        /// </summary>
        void ConfirmQuitMessage(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(this.ScreenManager, false, null, new GameScreen[] { new BackgroundScreen(), new MainMenuScreen() });
        }

        #endregion
        #region Draw Routines

       /// <summary>
       /// Adds and draws the background particles for backgroundtype. New particles spawn every 20,
       /// 500 or 2000 ms of play time for types 1, 2 and 3, so the effects pause with the clock.
       /// thisgame.ap is refreshed on the same schedule, from the music for type 1 and as a 0–1
       /// ramp otherwise.
       /// </summary>
       private void vdisplay() {
		int vi;
        float invd;
		
		// update the background
        if (((backgroundtype == 1) && ((playtime > (saveplaytime + 20))) || ((backgroundtype == 2) && ((playtime > (saveplaytime + 500)))) || ((backgroundtype == 3) && ((playtime > (saveplaytime + 2000))))))
        {
			saveplaytime = playtime;

			if(backgroundtype==1 && GameOptions.currentMusic != 6)
            {
                thisgame.ap = 0.0f;

                for(vi=0; vi<visualizationData.Frequencies.Count; vi++)
                {
                    thisgame.ap += visualizationData.Frequencies[vi];
                }
				
				// Normalises the average into the current window; e.g. a window of 0.45–0.55 and
				// an average of 0.52 give about 0.7.
				thisgame.ap = thisgame.ap/visualizationData.Frequencies.Count;
				
				minv+=0.0003f;
				maxv-=0.0003f;
				if(minv>thisgame.ap)
				{minv=thisgame.ap-0.01f;}
				if(maxv<thisgame.ap)
				{maxv=thisgame.ap+0.01f;}
				thisgame.ap = (thisgame.ap-minv)/(maxv-minv);
            }
            else
            {
                // Without music analysis ap ramps by 0.005 per update and wraps at 1, about 200
                // updates per cycle.
                thisgame.ap += 0.005f;
                if (thisgame.ap > 1.0f)
                { thisgame.ap = 0.0f; }
            }


            if (backgroundtype == 1)
            {                
				thisgame.note.AddParticles(new Vector2(this.ScreenManager.GraphicsDevice.Viewport.Width / 2, this.ScreenManager.GraphicsDevice.Viewport.Height / 2));
            }
			if(backgroundtype==2)
            {                
                thisgame.block.AddParticles2(new Vector2(random.Next() % this.ScreenManager.GraphicsDevice.Viewport.Width, random.Next() % this.ScreenManager.GraphicsDevice.Viewport.Height),1);
            }
			if(backgroundtype==3)
            {                
                thisgame.puzzle.AddParticles2(new Vector2(this.ScreenManager.GraphicsDevice.Viewport.Width / 2, this.ScreenManager.GraphicsDevice.Viewport.Height),0);
            }
        } 

		if(backgroundtype==3)
		{

			foreach (Particle particle in thisgame.puzzle.particles)
            {

                if (particle.Active)
				{
					// invd is the particle's age as a fraction of its lifetime and also its layer
					// depth, so under BackToFront sorting older particles are drawn behind newer
					// ones.
					invd = particle.TimeSinceStart / particle.Lifetime;
					
					// Scale shrinks from 0.81 to 0.04 over the lifetime, while alpha 8t(1-t) rises
					// to its peak at mid-life and falls back to 0, so each row fades in and out;
					// MiscParm picks one of three row images.
					float scale = .9f - .7f * invd;
                    scale *= scale;

                    float alpha = 8.0f * invd * (1.0f - invd);
                    float alpha2 = 2.0f * (1.0f - invd);
                    Color co = new Color(new Vector4(alpha2, alpha2, alpha2, alpha));
					
                    if (particle.MiscParm == 0.0f)
                    {
                        spriteBatch.Draw(onerow2Texture, particle.Position, null, co, particle.Rotation, new Vector2(631, 75), scale, SpriteEffects.None, invd);
                    }

                    if (particle.MiscParm == 1.0f)
                    {
                        spriteBatch.Draw(onerow3Texture, particle.Position, null, co, particle.Rotation, new Vector2(631, 75), scale, SpriteEffects.None, invd);
                    }
                    if (particle.MiscParm == 2.0f)
                    {
                        spriteBatch.Draw(onerow4Texture, particle.Position, null, co, particle.Rotation, new Vector2(631, 75), scale, SpriteEffects.None, invd);
                    }
				}
			}
		}	

		
		if(backgroundtype==2)
		{
			foreach (Particle particle in thisgame.block.particles)
            {
				
                if (particle.Active)
				{	// normalized lifetime
					invd = particle.TimeSinceStart / particle.Lifetime;
					
					// Block particles start at full opacity and fade as alpha 5(1-t) falls below
					// 1, while growing from 0.25 to 10.25 times their scale.
					float alpha = 5.0f * (1.0f - invd);
					Color co = new Color(new Vector4(1.0f, 1.0f, 1.0f, alpha));
					
					float scale = particle.Scale * (.25f + 10.0f * invd);
					
					spriteBatch.Draw(blocks, particle.Position, particle.SpriteSelect, co, particle.Rotation, new Vector2(25, 25), scale, SpriteEffects.None, invd);
				}
			}
				
		}
		

		if(backgroundtype==1)
		{
			foreach (Particle particle in thisgame.note.particles)
            {
                if (particle.Active)
                {
                    invd = particle.TimeSinceStart / particle.Lifetime;
					
					// Notes grow from 0.25 to 2.25 times their scale and keep the colour they were
					// given at spawn.
					float scale = particle.Scale * (.25f + 2.0f * invd);
					
					spriteBatch.Draw(noteTexture, particle.Position, null, particle.ColorParm, particle.Rotation, new Vector2(50, 50), scale, SpriteEffects.None, invd);
				}
			}
		}
	}
	
		
		//bars for amount of matching and  for game over
        private void mhdisplay(int x, int y, int s)
        {
			//outer bar
			spriteBatch.Draw(blackbar.sprite, new Vector2((x-20)*dspcnvfactor.X, (720-(y))*dspcnvfactor.Y), null, Color.White, -((float)Math.PI / 2.0f), new Vector2(0, 0), new Vector2(dspcnvfactor.Y, dspcnvfactor.X) * new Vector2(2.0f,1.0f), SpriteEffects.None, 0);
            // The blue bar to the left of the board shows the remaining match pause. Bars are
            // drawn rotated -90° so they stand vertically, which is why the X and Y scale factors
            // are swapped. Example: 39 of 80 gives (40 × 300) / 80 = 150 pixels. With no pause the
            // formula gives 300 / 80 = 3, which the 5-pixel cutoff turns into an empty bar.
            int newlength = ((matchhalt[s] + 1) * 300) / matchhaltstart;
			if(newlength<=5) newlength = 0;
			barviewpointRect.Width = newlength;
			spriteBatch.Draw(bluebar.sprite, new Vector2((x-20)*dspcnvfactor.X, (720-(y))*dspcnvfactor.Y), barviewpointRect, Color.White, -((float)Math.PI / 2.0f), new Vector2(0, 0), new Vector2(dspcnvfactor.Y, dspcnvfactor.X) * new Vector2(2.0f, 1.0f), SpriteEffects.None, 0);
        }
		
		//bar for gameover counter
        private void otdisplay(int x, int y, int s)
        {
			//outer bar
			spriteBatch.Draw(blackbar.sprite, new Vector2((x+300)*dspcnvfactor.X, (720-(y))*dspcnvfactor.Y), null, Color.White, -((float)Math.PI / 2.0f), new Vector2(0, 0), new Vector2(dspcnvfactor.Y, dspcnvfactor.X) * new Vector2(2.0f, 1.0f), SpriteEffects.None, 0);
            // The red bar to the right of the board fills as the overflow timer runs; e.g. 85 of
            // 255 gives 100 of 300 pixels.
            int newlength = (overtimer[s] * 300) / overstart;
			barviewpointRect.Width = newlength;
			spriteBatch.Draw(redbar.sprite, new Vector2((x+300)*dspcnvfactor.X, (720-(y))*dspcnvfactor.Y), barviewpointRect, Color.White, -((float)Math.PI / 2.0f), new Vector2(0, 0), new Vector2(dspcnvfactor.Y, dspcnvfactor.X) * new Vector2(2.0f,1.0f), SpriteEffects.None, 0);


        }

        /// <summary>
        /// Shows a board's wins as a row of notes: a large white note per 25, a large red note per
        /// 5 and a small yellow note per single win. Example: 32 wins draw white, red, yellow,
        /// yellow. In solo play the score is written beside them.
        /// </summary>
        private void wdisplay(int x, int y, int s)
        {
			int tw, i;
			
			// display wins in a string of note sprites
			if(wins[s]>0)
			{
				tw = wins[s];
				i = 0;

                while (tw > 0)
                {
                    if (tw > 24)
                    {
                        spriteBatch.Draw(note2Texture, new Vector2((posx[s] + 25 * i + 50) * dspcnvfactor.X, (95 - posy[s]) * dspcnvfactor.Y), null, Color.White, 0, new Vector2(150, 50), dspcnvfactor * 0.4f, SpriteEffects.None, 0.0f);
                        tw -= 25;
                    }
                    else if (tw > 4)
                    {
                        spriteBatch.Draw(note2Texture, new Vector2((posx[s] + 25 * i + 50) * dspcnvfactor.X, (95 - posy[s]) * dspcnvfactor.Y), null, Color.Red, 0, new Vector2(150, 50), dspcnvfactor * 0.4f, SpriteEffects.None, 0.0f);
                        tw -= 5;
                    }
                    else
                    {
                        spriteBatch.Draw(noteTexture, new Vector2((posx[s] + 25 * i + 50) * dspcnvfactor.X, (95 - posy[s]) * dspcnvfactor.Y), null, Color.Yellow, 0, new Vector2(150, 50), dspcnvfactor * 0.4f, SpriteEffects.None, 0.0f);
                                tw--;
					}

					i++;
				}
			}		
			
			string sc;
			if(numplayers==1)
			{
				sc = "Score "+score[s];
				spriteBatch.DrawString(gameFont, sc, new Vector2((posx[s]+100)*dspcnvfactor.X, (90-posy[s])*dspcnvfactor.Y), Color.Yellow, 0f, new Vector2(0.0f, 0.0f), 0.75f, SpriteEffects.None, 0);
			}
        }

		//displays a string at a position scaled to the screen
        private void strdisplay(string s1, int x, int y)
        {
            // Uses screendspcnvfactor, so text keeps its layout position even when the boards are
            // narrowed for four players.
            spriteBatch.DrawString(gameFont, s1, new Vector2(x*(screendspcnvfactor.X), y*(screendspcnvfactor.Y)), Color.Yellow, 0f, new Vector2(0.0f, 0.0f), 0.75f, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Lists the current per-level tuning values as zero-padded numbers, with '=' marking the
        /// row chosen by parmselect, 40 pixels per row.
        /// </summary>
        private void prmdisplay()
        {
            string strsel;
            strsel = movestart.ToString("000") + " - How fast blocks move up";
            strdisplay(strsel, 620, 140);
            strsel = matchhaltstart.ToString("000") + " - How fast blue bar disappears";
            strdisplay(strsel, 620, 180);
            strsel = falling_init.ToString("000") + " - How fast blocks fall";
            strdisplay(strsel, 620, 220);
            strsel = speedstart.ToString("000") + " - How fast AI moves";
            strdisplay(strsel, 620, 260);
            strsel = thawcountinit.ToString("000") + " - How fast blocks thaw";
            strdisplay(strsel, 620, 300);
            strsel = flash_base.ToString("000") + " - How fast first block explodes";
            strdisplay(strsel, 620, 340);
            strsel = "=";
            strdisplay(strsel, 600, 140 + parmselect * 40);
        }

        /// <summary>
        /// Shows whole seconds of play time, e.g. 65400 ms as Time 65.
        /// </summary>
        private void tdisplay()
        {
            string t;
            t = "Time " + ((int)((playtime/1000.0f))).ToString();
            spriteBatch.DrawString(gameFont, t,new Vector2(590*screendspcnvfactor.X, 20*screendspcnvfactor.Y),Color.Yellow, 0, new Vector2(0.0f, 0.0f),0.75f, SpriteEffects.None, 0);
            
        }

		// displays the puzzle board
        private void pdisplay(int x, int y, int s)
        {
			// Draws rows 0–12 of board s. lockoffset is how far the board has scrolled toward its
			// next rise, 0–50 pixels: 50 × (movecountinit - movecount) / movecountinit, e.g. 25 at
			// 200 of 400. Rows 0–11 are lifted by it, row 0 shows only a strip lockoffset high,
			// and row 12 is cropped instead.
			int k,j,bflash;
			int lockoffset;
			SpriteEffects spritemods = SpriteEffects.None;
			
			//lower right shows current settings
			int dpar=0;
			
			lockoffset = (50*(movecountinit[s]-movecount[s]))/movecountinit[s];
			Color bcolor;
			
			// The hex overlays draw only when dpar is 1.
			if(dpar==1)
			{
                string strsel = thawcount[s].ToString("X");
				spriteBatch.DrawString(gameFont, strsel,new Vector2((x-50)*dspcnvfactor.X, (720-(y+650)-lockoffset)*dspcnvfactor.Y),Color.Yellow, 0, new Vector2(0.0f, 0.0f),0.75f, SpriteEffects.None, 0);
			}
			
			float partalpha = 0.5f;
			Color partmode = new Color(new Vector4(1.0f, 1.0f, 1.0f, partalpha));
			Color blockmode = Color.White;
			
			if(changewildcardblock == 0) {
				wildcardblock = (wildcardblock%5)+1;
			}
			
			for(j=0; j<13; j++)
			{
				
				//display current parameter options
				if(dpar==1)
				{
                    string strsel = j.ToString("X");
					spriteBatch.DrawString(gameFont, strsel, new Vector2((x-50)*dspcnvfactor.X, (720-(y+j*50)-lockoffset)*dspcnvfactor.Y),Color.Yellow, 0, new Vector2(0.0f, 0.0f),0.75f, SpriteEffects.None, 0);
				}	
				
				for(k=0; k<6; k++)
				{
					blockviewpointRect.Height = 50;
                    int bval = p[s,k,j];
					// Empty cells use the half-transparent tint.
					if((bval & 15) == 0)
					{
						blockmode = partmode;
					}
					else
					{
						blockmode = Color.White;
					}
					
					// Wildcards are drawn in the cycling colour, keeping flag bits 0x10–0x80.
					if( (bval & 15) == 12) {
                        bval &= 0xf0;
                        bval |= wildcardblock;
					}
					
					int flipvert=0;
					// A clearing cell still waiting to explode (delay byte nonzero) is drawn
					// solid; once it has exploded it is drawn see-through until its hold ends.
					if((bval & 0x10) != 0)
					{
                        if ((bval & 0xff0000) != 0)
						{
							flipvert = 1;
						}
						else
						{
							flipvert = 2;
						}
					}
					
					if(flipvert==1) // drop
					{
						spritemods = SpriteEffects.None;
						bcolor = Color.White;
					}
					else if(flipvert==2) // blank
					{
						spritemods = SpriteEffects.None;
						bcolor = partmode;
					}
					else  // normal block
					{
						spritemods = SpriteEffects.None;
						bcolor = blockmode;
					}
					
					// mask out the drop/blank bit
                    bval &= 0x0f;
					//select correct color block from image
                    blockviewpointRect.Y = bval * (51);
					// Sprite rows are 51 pixels apart and chosen by colour; the rows at Y 510 and
					// Y 561 are drawn as overlays over the incoming row, thawing cells and
					// clearing cells.
					if(j==0)
					{
						blockviewpointRect.Height = lockoffset;	
                        spriteBatch.Draw(blocks, new Vector2((x + k * 50) * dspcnvfactor.X, (720 - (y + j * 50) - lockoffset) * dspcnvfactor.Y), blockviewpointRect, bcolor, 0, new Vector2(0, 0), dspcnvfactor, spritemods, 0);
						// The overlay at Y 510 covers the incoming row.
						blockviewpointRect.Y = 510; 
                        spriteBatch.Draw(blocks, new Vector2((x + k * 50) * dspcnvfactor.X, (720 - (y + j * 50) - lockoffset) * dspcnvfactor.Y), blockviewpointRect, Color.White, 0, new Vector2(0, 0), dspcnvfactor, spritemods, 0);
                    }
                    else if (j == 12)
					{
						// Top row: lockoffset pixels are cropped off the sprite's top and the row
						// is drawn without the lift, so nothing is drawn above row 12.
						if(lockoffset!=0)
						{
							blockviewpointRect.Height = 50-lockoffset;
							blockviewpointRect.Y = (bval * (51)) + lockoffset; 
						}
						spriteBatch.Draw(blocks, new Vector2((x+k*50)*dspcnvfactor.X, (720-(y+j*50))*dspcnvfactor.Y), blockviewpointRect, bcolor, 0, new Vector2(0, 0),dspcnvfactor, spritemods, 0);
					}
					else
					{
                        spriteBatch.Draw(blocks, new Vector2((x + k * 50) * dspcnvfactor.X, (720 - (y + j * 50) - lockoffset) * dspcnvfactor.Y), blockviewpointRect, bcolor, 0, new Vector2(0, 0), dspcnvfactor, spritemods, 0);

                        // Thawing cells get the same overlay at Y 510.
                        if ((p[s, k, j] & 96) == 96)
						{
							// show thawing blocks as shadow of itself
							blockviewpointRect.Y = 510;	
                            spriteBatch.Draw(blocks, new Vector2((x + k * 50) * dspcnvfactor.X, (720 - (y + j * 50) - lockoffset) * dspcnvfactor.Y), blockviewpointRect, Color.White, 0, new Vector2(0, 0), dspcnvfactor, spritemods, 0);
						}
						// Clearing cells get the overlay at Y 561 with a random flip each frame,
						// which makes it flicker.
						if((p[s,k,j] & 0x10)==0x10)
						{
							bflash = random.Next()%3;
							if(bflash==0)
							{
								spritemods = SpriteEffects.None;
							}
							if(bflash==1)
							{
								spritemods = SpriteEffects.FlipVertically;
							}
							if(bflash==2)
							{
								spritemods = SpriteEffects.FlipHorizontally;
							}
							bcolor = Color.White;
							
							blockviewpointRect.Y = 561;		
                            spriteBatch.Draw(blocks, new Vector2((x + k * 50) * dspcnvfactor.X, (720 - (y + j * 50) - lockoffset) * dspcnvfactor.Y), blockviewpointRect, Color.White, 0, new Vector2(0, 0), dspcnvfactor, spritemods, 0);
						}
					}
					
					if(dpar==1)
					{
                        string strsel = p[s, k, j].ToString("X");
						spriteBatch.DrawString(gameFont, strsel, new Vector2((x + k * 50) * dspcnvfactor.X, (720 - (y + j * 50) - lockoffset) * dspcnvfactor.Y),Color.Yellow, 0, new Vector2(0.0f, 0.0f),0.75f, SpriteEffects.None, 0);
					}
				}
			}
            // The counter runs 10 down to 0, and the wildcard colour changes when a pdisplay call
            // starts with it at 0.
            changewildcardblock--;
            if (changewildcardblock < 0)
            { changewildcardblock = 10; }
		}
		
		/// <summary>
		/// Draws the cursor at its cell, lifted by the same scroll offset as the blocks so it stays
		/// aligned while the board rises.
		/// </summary>
		protected void csdisplay(int x, int y, int cx, int cy, int s)
		{
			//draw an cursor - one on the top of each other
			// off set roughly corresponds with bar on bottom
            int offset = (50 * (movecountinit[s] - movecount[s])) / movecountinit[s];
            spriteBatch.Draw(cursor.sprite, new Vector2((x + cx * 50) * dspcnvfactor.X, (720 - (y + cy * 50) - offset) * dspcnvfactor.Y), null, Color.White, 0, new Vector2(0, 0), dspcnvfactor, SpriteEffects.None, 0);
        }
        #endregion
        #region Draw

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // This game has a dark gray background
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, new Color(0.1f,0.1f,0.1f), 0, 0);

            // Drawing uses three batches: the stretched background, then the particle background
            // sorted BackToFront so layer depth orders the particles, then boards, bars, clock and
            // labels in call order.
            spriteBatch = ScreenManager.SpriteBatch;

            //draw background image if you want, or some colors
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(backgroundTexture, viewpointRect, Color.White);
            spriteBatch.End();

            //draw particles before the other draws
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.SaveState);
            vdisplay();
            spriteBatch.End();

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            for (int i = 0; i < numplayers; i++)
            {
                pdisplay(posx[i], posy[i], i);
                csdisplay(posx[i], posy[i], cursorx[i], cursory[i], i);
                mhdisplay(posx[i], posy[i], i);
                otdisplay(posx[i], posy[i], i);
                wdisplay(posx[i], posy[i], i);
            }

            tdisplay();

            Texture2D tmpsprite;
            // Join phase: each slot shows the ready sprite once joined, otherwise the press-B
            // prompt.
            if (gamepadsel == 0)
            {
                for (int i = 0; i < numplayers; i++)
                {
                    if (gameplayerassign[i] != -1)
                    { tmpsprite = readyTexture; }
                    else
                    { tmpsprite = pressbTexture; }
                    spriteBatch.Draw(tmpsprite, new Vector2((posx[i] + 150) * dspcnvfactor.X, 590 * dspcnvfactor.Y), null, Color.White, 0, new Vector2(150, 50), 0.5f * dspcnvfactor, SpriteEffects.None, 0.0f);
                }
            }
            for (int i = 0; i < numplayers; i++)
            {
            if (gameover[i] == 1)
            {
                double totalseconds = gameTime.TotalGameTime.TotalSeconds;
                // Scale 1 + 0.1 × (sin(6t) + 1) pulses between 1.0 and 1.2.
                float wave = (float)Math.Sin(totalseconds * 6) + 1.0f;
                float pulse = 1.0f + (wave * 0.1f);

                spriteBatch.Draw(loser.sprite, new Vector2((posx[i] + 150) * dspcnvfactor.X, 300 * dspcnvfactor.Y), null, Color.White, 0, new Vector2(150, 50), dspcnvfactor*pulse, SpriteEffects.None, 0.0f);
                if (gameready[i] == 1)
                { tmpsprite = readyTexture; }
                else
                { tmpsprite = pressbTexture; }
                spriteBatch.Draw(tmpsprite, new Vector2((posx[i] + 150) * dspcnvfactor.X, 590 * dspcnvfactor.Y), null, Color.White, 0, new Vector2(150, 50), dspcnvfactor * 0.5f, SpriteEffects.None, 0.0f);

            }
            }

                // Exactly one board left in a multiplayer match gets the winner banner, and a
                // computer winner is marked ready here.
                if (((gameover[0] + gameover[1] + gameover[2] + gameover[3]) == (numplayers - 1)) && (numplayers != 1))
                {
                    for (int i = 0; i < numplayers; i++)
                    {
                        if (gameover[i] == 0)
                        {
                            if (computerplayer[i] == 1)
                            {
                                gameready[i] = 1;
                            }
                            double totalseconds = gameTime.TotalGameTime.TotalSeconds;
                            float wave = (float)Math.Sin(totalseconds * 6) + 1.0f;
                            float pulse = 1.0f + (wave * 0.1f);

                            spriteBatch.Draw(winner.sprite, new Vector2((posx[i] + 150) * dspcnvfactor.X, 300 * dspcnvfactor.Y), null, Color.White, 0, new Vector2(150, 50), dspcnvfactor*pulse, SpriteEffects.None, 0.0f);
                            if (gameready[i] == 1)
                            { tmpsprite = readyTexture; }
                            else
                            { tmpsprite = pressbTexture; }
                            spriteBatch.Draw(tmpsprite, new Vector2((posx[i] + 150) * dspcnvfactor.X, 590 * dspcnvfactor.Y), null, Color.White, 0, new Vector2(150, 50), dspcnvfactor * 0.5f, SpriteEffects.None, 0.0f);
                        }
                    }

                }

                spriteBatch.End();
            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);

        }
        #endregion
    }
}
