// Plain stand-in for Unity's UI (UnityEngine.UI), not the real one: the overlay's components hold
// what the plug-in sets on them, and nothing is drawn.
namespace UnityEngine.UI
{
    public class CanvasScaler : Component
    {
        public enum ScaleMode { ScaleWithScreenSize }

        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution;
    }

    public class GraphicRaycaster : Component { }

    public abstract class Graphic : Component
    {
        public Color color;
    }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
        public bool supportRichText;
        public string text;
    }

    public class Shadow : Component
    {
        public Color effectColor;
        public Vector2 effectDistance;
    }
}
