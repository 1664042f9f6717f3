// Stand-in for Unity's RectTransform and the UnityEngine.UI components the game uses (Unity is not part of this program): they
// keep the values the game sets.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; }
    }

    public class Scrollbar : Behaviour
    {
        public float size { get; set; } = 1f;
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content { get; set; }
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
    }
}
