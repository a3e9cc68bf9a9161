using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// The Receding Blocks background: rows of blocks rising from the bottom centre and slowing
    /// to a stop. MiscParm picks the row's texture (onerow2, onerow3 or onerow4) for
    /// GameplayScreen.vdisplay, which draws them.
    /// </summary>
    public class PuzzleParticleSystem : ParticleSystem
    {
        public PuzzleParticleSystem(Game1 game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            textureFilename = "Sprites\\onerow2";

            minInitialSpeed = 150;
            maxInitialSpeed = 250;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = 5.0f;
            maxLifetime = 6.0f;

            minScale = 1;
            maxScale = 1;

            minNumParticles = 1;
            maxNumParticles = 1;

            minRotationSpeed = 0;
            maxRotationSpeed = 0;

            spriteBlendMode = SpriteBlendMode.AlphaBlend;
        }

        /// <summary>
        /// sy is taken as in ChainParticleSystem.AddParticles2 and left unused: vdisplay draws
        /// the whole row texture.
        /// </summary>
        public void AddParticles2(Vector2 where, int sy)
        {
            int numParticles = Game1.Random.Next(minNumParticles, maxNumParticles);

            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                Particle p = freeParticles.Dequeue();
                InitializeParticle(p, where);

                // Straight up, slowing to a stop at the end of the lifetime.
                p.Velocity = new Vector2(0, -p.Velocity.Length());
                p.Acceleration = -p.Velocity / p.Lifetime;
                p.Rotation = 0;
                p.MiscParm = Game1.Random.Next(3);
            }
        }
    }
}
