using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// Pieces of a block flying apart: a cleared cell bursting in its own colour, and the
    /// winner's fireworks. Each piece is a corner of one colour row of the block sheet.
    /// </summary>
    public class ExplosionParticleSystem : ParticleSystem
    {
        public ExplosionParticleSystem(Game1 game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            textureFilename = "Sprites\\blocks3";

            minInitialSpeed = 40;
            maxInitialSpeed = 200;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = .5f;
            maxLifetime = 1.0f;

            minScale = .5f;
            maxScale = 1.0f;

            minNumParticles = 6;
            maxNumParticles = 12;

            minRotationSpeed = -MathHelper.Pi;
            maxRotationSpeed = MathHelper.Pi;

            spriteBlendMode = SpriteBlendMode.AlphaBlend;
            DrawOrder = 100;
        }

        /// <summary>
        /// A cleared cell of colour bursting into pieces.
        /// </summary>
        public void AddParticles3(Vector2 where, int colour)
        {
            AddParticles(where, colour, 1);
        }

        /// <summary>
        /// One firework of the winner's, in colour 1 to 5, flying twice as far.
        /// </summary>
        public void AddParticles2(Vector2 where, int colour)
        {
            AddParticles(where, colour, 2);
        }

        void AddParticles(Vector2 where, int colour, float speed)
        {
            int numParticles = Game1.Random.Next(minNumParticles, maxNumParticles);

            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                Particle p = freeParticles.Dequeue();
                InitializeParticle(p, where);
                p.Velocity *= speed;
                // A 16 px corner of the colour's row, as pdisplay reads the sheet.
                p.SpriteSelect = new Rectangle(Game1.Random.Next(3) * 17, colour * 51 + Game1.Random.Next(3) * 17, 16, 16);
            }
        }
    }
}
