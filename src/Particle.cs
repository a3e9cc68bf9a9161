using Microsoft.Xna.Framework;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// One particle of a ParticleSystem: where it is, how it moves, and how long it lives.
    /// </summary>
    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;

        public float Lifetime;
        public float TimeSinceStart;

        public float Scale;
        public float Rotation;
        public float RotationSpeed;

        /// <summary>
        /// The part of the sheet that the particle shows.
        /// </summary>
        public Rectangle SpriteSelect;
        /// <summary>
        /// A value of the system's own; the puzzle rows keep their texture choice in it.
        /// </summary>
        public float MiscParm;
        public Color ColorParm;

        public bool Active
        {
            get { return TimeSinceStart < Lifetime; }
        }

        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration,
            float lifetime, float scale, float rotationSpeed)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;

            TimeSinceStart = 0.0f;
            Rotation = Game1.Random.NextSingle() * MathHelper.TwoPi;
        }

        public void Update(float dt)
        {
            Velocity += Acceleration * dt;
            Position += Velocity * dt;

            Rotation += RotationSpeed * dt;

            TimeSinceStart += dt;
        }
    }
}
