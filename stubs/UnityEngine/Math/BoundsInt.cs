// Stand-in for Unity's API: BoundsInt (only the members the game's scripts call).
namespace UnityEngine
{
    public struct BoundsInt
    {
        public int xMin { get; set; }
        public int xMax { get; set; }
        public int yMin { get; set; }
        public int yMax { get; set; }
    }
}
