/*
 * A particle system whose particles glide from a start point to a target over exactly one second
 * while fading. Each particle shows one 300x50 strip of the texture, picked by a row number. The
 * base class supplies pooling, timing and the texture; this class sets constants, spawns from both
 * points and a row, and draws each particle at a fixed fifth of full size.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Puzzle_Pandemonium
{
    

	public class DropParticleSystem : ParticleSystem
	{
        public DropParticleSystem(Game1 game, int howManyEffects)
			: base(game, howManyEffects)
		{

		}


		protected override void InitializeConstants()
		{
			textureFilename = "Sprites\\drops";

			minInitialSpeed = 0f;
			maxInitialSpeed = 0f;

			minAcceleration = 0f;
			maxAcceleration = 0f ;

			minLifetime = 1.0f;
			maxLifetime = 1f;

            minScale = 0.2f;
            maxScale = 0.2f;

            minNumParticles = 1;
            maxNumParticles = 1;

			minRotationSpeed = -MathHelper.PiOver4;
			maxRotationSpeed = MathHelper.PiOver4;

			spriteBlendMode = SpriteBlendMode.AlphaBlend;
            DrawOrder = 100;

			}

        public void AddParticles2(Vector2 where, Vector2 where2, int sy)
        {
            
            int numParticles =   Game1.Random.Next(minNumParticles, maxNumParticles);

            for (int i = 0; i < numParticles && freeParticles.Count > 0; ++i)
            {
                Particle p = freeParticles.Dequeue();
                InitializeParticle2(p, where, where2, sy);
               
            }

        }

        protected void InitializeParticle2(Particle p, Vector2 where, Vector2 where2, int sy)
        {
            base.InitializeParticle(p, where);

            // Velocity is the whole offset divided by the lifetime, so at constant speed the
            // particle reaches where2 as its life ends. For example, (100,100) to (400,100) with
            // lifetime 1 gives (300,0) per second.
            p.Velocity = (where2 - where) / p.Lifetime;
 
            p.SpriteSelect = new Rectangle(0, sy * 50, 300, 50);
            p.Rotation = 0;
            p.RotationSpeed = 0f;

        }

        public override void Draw(GameTime gameTime)
        {
            game.SpriteBatch.Begin(spriteBlendMode, SpriteSortMode.BackToFront, SaveStateMode.SaveState);

            foreach (Particle p in particles)
            {
                if (!p.Active)
                    continue;

                float cc = p.TimeSinceStart / p.Lifetime;
                // Alpha 4 * (1 - cc) keeps full opacity for the first three quarters of life.
                // Origin (150, 25) centres the 300x50 strip, and the fixed scale 0.2 ignores
                // p.Scale.
                float alpha = (4) * (1 - cc);

                Color color = new Color(
                                new Vector4(1, 1, 1, alpha));

                game.SpriteBatch.Draw(texture, p.Position, p.SpriteSelect, color, p.Rotation, new Vector2(150, 25), .2f, SpriteEffects.None, cc);
            }
            game.SpriteBatch.End();
        }

    }



}
