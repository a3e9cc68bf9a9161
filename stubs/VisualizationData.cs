// Stand-in for XNA's VisualizationData (not rebuilt): MonoGame cannot measure the song it
// plays and no served package does, so the frequencies and samples stay zero.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Media
{
    public class VisualizationData
    {
        public ReadOnlyCollection<float> Frequencies { get; } = new ReadOnlyCollection<float>(new float[256]);

        public ReadOnlyCollection<float> Samples { get; } = new ReadOnlyCollection<float>(new float[256]);
    }
}
