using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// A pool of particles that one effect draws from. A subclass sets the texture and the
    /// ranges in InitializeConstants; AddParticles starts a burst of them at a point, and the
    /// expired ones go back to the free queue.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        protected Game1 game;

        protected Texture2D texture;
        protected string textureFilename;

        int howManyEffects;

        public Particle[] particles;
        protected Queue<Particle> freeParticles;

        protected int minNumParticles;
        protected int maxNumParticles;

        protected float minInitialSpeed;
        protected float maxInitialSpeed;

        protected float minAcceleration;
        protected float maxAcceleration;

        protected float minRotationSpeed;
        protected float maxRotationSpeed;

        protected float minLifetime;
        protected float maxLifetime;

        protected float minScale;
        protected float maxScale;

        protected SpriteBlendMode spriteBlendMode;

        /// <summary>
        /// howManyEffects is how many bursts of maxNumParticles can be alive at once.
        /// </summary>
        protected ParticleSystem(Game1 game, int howManyEffects)
            : base(game)
        {
            this.game = game;
            this.howManyEffects = howManyEffects;
        }

        public override void Initialize()
        {
            InitializeConstants();

            particles = new Particle[howManyEffects * maxNumParticles];
            freeParticles = new Queue<Particle>(howManyEffects * maxNumParticles);
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle();
                freeParticles.Enqueue(particles[i]);
            }
            base.Initialize();
        }

        /// <summary>
        /// Sets textureFilename and the min/max ranges.
        /// </summary>
        protected abstract void InitializeConstants();

        protected override void LoadContent()
        {
            texture = game.Content.Load<Texture2D>(textureFilename);

            base.LoadContent();
        }

        /// <summary>
        /// Starts between minNumParticles and maxNumParticles at where, as many as the free queue
        /// holds.
        /// </summary>
        public void AddParticles(Vector2 where)
        {
            int numParticles = Game1.Random.Next(minNumParticles, maxNumParticles);

            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                Particle p = freeParticles.Dequeue();
                InitializeParticle(p, where);
            }
        }

        /// <summary>
        /// A random direction, and a speed, acceleration, lifetime, scale and rotation speed each
        /// within its range.
        /// </summary>
        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            float angle = RandomBetween(0, MathHelper.TwoPi);
            Vector2 direction = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));

            float velocity = RandomBetween(minInitialSpeed, maxInitialSpeed);
            float acceleration = RandomBetween(minAcceleration, maxAcceleration);
            float lifetime = RandomBetween(minLifetime, maxLifetime);
            float scale = RandomBetween(minScale, maxScale);
            float rotationSpeed = RandomBetween(minRotationSpeed, maxRotationSpeed);

            p.Initialize(where, velocity * direction, acceleration * direction, lifetime, scale, rotationSpeed);
        }

        static float RandomBetween(float min, float max)
        {
            return min + Game1.Random.NextSingle() * (max - min);
        }

        public override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (Particle p in particles)
            {
                if (p.Active)
                {
                    p.Update(dt);
                    if (!p.Active)
                    {
                        freeParticles.Enqueue(p);
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws each live particle's SpriteSelect about its centre, fading out with age.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            game.SpriteBatch.Begin(spriteBlendMode);

            foreach (Particle p in particles)
            {
                if (!p.Active)
                    continue;

                float normalizedLifetime = p.TimeSinceStart / p.Lifetime;
                Color color = new Color(new Vector4(1, 1, 1, 1 - normalizedLifetime));
                Vector2 origin = new Vector2(p.SpriteSelect.Width / 2, p.SpriteSelect.Height / 2);

                game.SpriteBatch.Draw(texture, p.Position, p.SpriteSelect, color, p.Rotation, origin, p.Scale, SpriteEffects.None, 0.0f);
            }

            game.SpriteBatch.End();
        }
    }
}
