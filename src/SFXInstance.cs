using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// A pool of instances of one sound effect, so that up to count plays of it overlap (the
    /// pops of a long clear). A play with every instance busy is dropped.
    /// </summary>
    class SFXInstance
    {
        SoundEffectInstance[] instances;

        public SFXInstance(SoundEffect effect, int count)
        {
            instances = new SoundEffectInstance[count];
            for (int i = 0; i < count; i++)
            {
                instances[i] = effect.CreateInstance();
            }
        }

        public void Play(float volume, float pitch)
        {
            foreach (SoundEffectInstance instance in instances)
            {
                if (instance.State == SoundState.Stopped)
                {
                    instance.Volume = MathHelper.Clamp(volume, 0, 1);
                    instance.Pitch = pitch;
                    instance.Play();
                    return;
                }
            }
        }
    }
}
