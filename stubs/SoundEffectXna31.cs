// Stand-in for XNA 3.1's SoundEffect.Play(volume, pitch, pan, loop), which MonoGame (XNA 4.0)
// lacks: it hands on to a MonoGame SoundEffectInstance.
namespace Microsoft.Xna.Framework.Audio
{
    public static class SoundEffectXna31
    {
        /// <summary>
        /// The options step volumes by 0.1f and can leave them one float step outside 0..1,
        /// which MonoGame refuses, so the volume is clamped here.
        /// </summary>
        public static SoundEffectInstance Play(this SoundEffect soundEffect, float volume, float pitch, float pan, bool loop)
        {
            SoundEffectInstance instance = soundEffect.CreateInstance();
            instance.Volume = MathHelper.Clamp(volume, 0, 1);
            instance.Pitch = pitch;
            instance.Pan = pan;
            instance.IsLooped = loop;
            instance.Play();
            return instance;
        }
    }
}
