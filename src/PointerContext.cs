using System.ComponentModel;
using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents the data context of a pointer's visuals, which bind to its <see cref="Brush"/>.
    /// </summary>
    public class PointerContext : INotifyPropertyChanged
    {
        private Brush brush;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the brush with which the pointer is painted.
        /// </summary>
        public Brush Brush
        {
            get { return brush; }
            set
            {
                brush = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("Brush"));
                }
            }
        }
    }
}
