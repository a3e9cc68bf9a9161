/*
 * A particle system whose particles stay in place and fade and grow over one to two and a half
 * seconds. Each particle shows one 100-pixel square cell of the texture, picked by a row number.
 * The base class supplies the pool, timing and texture; this class sets constants, spawns with a
 * row, and draws back to front.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Puzzle_Pandemonium
{
    
	public class ChainParticleSystem : ParticleSystem
	{
        public ChainParticleSystem(Game1 game, int howManyEffects)
			: base(game, howManyEffects)
		{
		}


		protected override void InitializeConstants()
		{
			textureFilename = "Sprites\\xchain";

			minInitialSpeed = 0f;
			maxInitialSpeed = 0f;

			minAcceleration = 0f;
			maxAcceleration = 0f ;

			minLifetime = 1.0f;
			maxLifetime = 2.5f;

			minScale = 1f;
			maxScale = 1f;

            minNumParticles = 1;
            maxNumParticles = 1;

			minRotationSpeed = -MathHelper.PiOver4;
			maxRotationSpeed = MathHelper.PiOver4;

			spriteBlendMode = SpriteBlendMode.AlphaBlend;
           
            DrawOrder = 100;

        }

        public void AddParticles2(Vector2 where, int sy)
        {
            
            // With both bounds at 1, Next(1, 1) returns 1, so each call spawns one particle; the
            // request is dropped when the free queue is empty.
            int numParticles =   Game1.Random.Next(minNumParticles, maxNumParticles);

            for (int i = 0; i < numParticles && freeParticles.Count > 0; ++i)
            {
                Particle p = freeParticles.Dequeue();
                InitializeParticle2(p, where,sy);
               
            }

        }

        protected void InitializeParticle2(Particle p, Vector2 where, int sy)
        {
            base.InitializeParticle(p, where);
            p.Acceleration = -p.Velocity / p.Lifetime;
 
            // Row sy picks the cell at y = sy * 100, so row 2 starts at y 200. Rotation and its
            // speed are then zeroed, overriding whatever the base set.
            p.SpriteSelect = new Rectangle(0, sy * 100, 100, 100);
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

                // Alpha 2 * (1 - cc) stays above 1 for the first half of life, so the particle
                // holds full opacity before fading. Layer depth cc makes older particles draw
                // behind newer ones under back-to-front sorting.
                float cc = p.TimeSinceStart / p.Lifetime;
                float alpha = (2 ) * (1 - cc);

                Color color = new Color(
                                new Vector4(1, 1, 1, alpha));

                float size = p.Scale * (.25f + (1) * cc);

                game.SpriteBatch.Draw(texture, p.Position, p.SpriteSelect, color, p.Rotation, new Vector2(50, 50), size, SpriteEffects.None, cc);
            }
  
            game.SpriteBatch.End();
           
        }

    }



}
