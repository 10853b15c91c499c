using System.Windows.Media.Imaging;

namespace Vector.VTP.ControlPlugin.Services.Models
{
    /// <summary>
    /// One line of a topic in the details view: a name and a value or an image. A clickable
    /// detail opens what its value names.
    /// </summary>
    public class Detail
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public BitmapImage DetailImage { get; set; }

        public bool Clickable { get; set; }
    }
}
