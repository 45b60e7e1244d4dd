// Stand-in for the Unity engine: UI graphics (Graphic, Text, Image). Nothing is drawn; the console shows the texts.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        Color graphicColor = Color.white;

        public virtual Color color
        {
            get { return graphicColor; }
            set { graphicColor = value; }
        }
    }

    public class Text : Graphic
    {
        string content = "";

        public virtual string text
        {
            get { return content; }
            set { content = value; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }
}
