using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Vector.VTP.ControlPlugin.Services.Models
{
    /// <summary>
    /// A headed group of details in the details view of the channel mapping.
    /// </summary>
    public class Topic
    {
        /// <summary>
        /// The details collection is shared with the caller.
        /// </summary>
        public Topic(string header, BitmapImage image, ref ObservableCollection<Detail> details)
        {
            this.Header = header;
            this.TopicImage = image;
            this.Details = details;
        }

        public string Header { get; private set; }

        public BitmapImage TopicImage { get; private set; }

        public ObservableCollection<Detail> Details { get; private set; }
    }
}
