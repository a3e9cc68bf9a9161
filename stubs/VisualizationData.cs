// Stand-in for XNA's VisualizationData (not rebuilt): MonoGame cannot measure the song it
// plays and no served package does, so the frequencies stay zero. Only the member the game
// reads is here.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Media
{
    public class VisualizationData
    {
        public ReadOnlyCollection<float> Frequencies { get; } = new ReadOnlyCollection<float>(new float[256]);
    }
}
