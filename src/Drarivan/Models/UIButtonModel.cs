using UnityEngine;

namespace Drarivan.Models
{
    /// <summary>
    /// How a server-driven UI button looks: icon texture, background colour and icon scale.
    /// </summary>
    public class UIButtonModel
    {
        public string fileName;
        public Color bgColor = Color.white;
        public Vector2 scale = Vector2.one;
    }
}
