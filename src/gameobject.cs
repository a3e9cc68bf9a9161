using Microsoft.Xna.Framework.Graphics;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// A sprite that GameplayScreen draws: the cursor, the bars and the banners.
    /// </summary>
    class gameobject
    {
        public Texture2D sprite;

        public gameobject(Texture2D loadedTexture)
        {
            sprite = loadedTexture;
        }
    }
}
