// Stand-in for Unity's Rect (UnityEngine is not part of this program): only the members the game calls.
namespace UnityEngine
{
    /// <summary>2D rectangle given by its corner (x, y) and size.</summary>
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
