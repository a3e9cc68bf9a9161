using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// The Notes background: notes flying outward from the screen centre, coloured by the music
    /// level (game.ap) at the moment each starts. GameplayScreen.vdisplay draws them.
    /// </summary>
    public class NoteParticleSystem : ParticleSystem
    {
        public NoteParticleSystem(Game1 game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            textureFilename = "Sprites\\note5";

            minInitialSpeed = 100;
            maxInitialSpeed = 300;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = 2.0f;
            maxLifetime = 3.0f;

            minScale = .3f;
            maxScale = .6f;

            minNumParticles = 1;
            maxNumParticles = 1;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = SpriteBlendMode.AlphaBlend;
        }

        /// <summary>
        /// Quiet music gives blue notes, loud music red ones.
        /// </summary>
        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);
            p.ColorParm = Color.Lerp(Color.Blue, Color.Red, MathHelper.Clamp(game.ap, 0, 1));
        }
    }
}
