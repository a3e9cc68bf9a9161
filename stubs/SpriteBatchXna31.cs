// Stand-in for XNA 3.1 members that MonoGame (XNA 4.0) lacks: SpriteBlendMode, SaveStateMode
// and the SpriteBatch.Begin forms that take them. Each hands on to MonoGame's Begin.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        /// <summary>
        /// XNA 3.1's blend of colours that are not premultiplied by their alpha.
        /// </summary>
        AlphaBlend,
        Additive,
    }

    public enum SaveStateMode
    {
        None,
        SaveState,
    }

    public static class SpriteBatchXna31
    {
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode)
        {
            Begin(spriteBatch, blendMode, SpriteSortMode.Deferred, SaveStateMode.None);
        }

        /// <summary>
        /// MonoGame sets its own states at every Begin, so there is nothing to save.
        /// </summary>
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            spriteBatch.Begin(sortMode, ToBlendState(blendMode));
        }

        static BlendState ToBlendState(SpriteBlendMode blendMode)
        {
            switch (blendMode)
            {
                case SpriteBlendMode.Additive:
                    return BlendState.Additive;
                case SpriteBlendMode.None:
                    return BlendState.Opaque;
                default:
                    return BlendState.NonPremultiplied;
            }
        }
    }
}
