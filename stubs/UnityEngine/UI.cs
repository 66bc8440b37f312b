// A plain stand-in for the Unity engine's UI: a text and an image, with no drawing.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        RectTransform rect;

        public RectTransform rectTransform => rect ??= new RectTransform { gameObject = gameObject };
    }
}
