using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// The game: a 1280x720 window, the screen manager with the background and main menu, and
    /// the particle systems that the screens share.
    /// </summary>
    public class Game1 : Game
    {
        static Game1 game;

        public static Random Random = new Random();

        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        public SpriteBatch SpriteBatch { get; private set; }

        /// <summary>
        /// The music level from 0 to 1, which GameplayScreen.vdisplay computes and the notes'
        /// colour follows.
        /// </summary>
        public float ap;

        public ChainParticleSystem chain;
        public ChainParticleSystem block;
        public DropParticleSystem drop;
        public ExplosionParticleSystem explosion;
        public NoteParticleSystem note;
        public PuzzleParticleSystem puzzle;

        public Game1()
        {
            game = this;
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";

            screenManager = new ScreenManager(this);
            Components.Add(screenManager);

            chain = new ChainParticleSystem(this, 10);
            block = new ChainParticleSystem(this, 10);
            drop = new DropParticleSystem(this, 50);
            explosion = new ExplosionParticleSystem(this, 100);
            note = new NoteParticleSystem(this, 200);
            puzzle = new PuzzleParticleSystem(this, 10);

            // block, note and puzzle are drawn by the screens with their own textures.
            block.Visible = false;
            note.Visible = false;
            puzzle.Visible = false;

            Components.Add(chain);
            Components.Add(block);
            Components.Add(drop);
            Components.Add(explosion);
            Components.Add(note);
            Components.Add(puzzle);

            screenManager.AddScreen(new BackgroundScreen(), null);
            screenManager.AddScreen(new MainMenuScreen(), null);
        }

        public static Game1 returngame()
        {
            return game;
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}
