using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a list of <see cref="ColorStop"/> objects that give the colors of a gauge's
    /// parts along its scale.
    /// </summary>
    public class ColorStopCollection : ObservableCollection<ColorStop>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorStopCollection"/> class.
        /// </summary>
        public ColorStopCollection()
        {
            MappingMode = ColorStopMappingMode.Relative;
        }

        /// <summary>
        /// Gets or sets how the offsets of the color stops are mapped: Relative offsets are
        /// ratios of the scale from 0 to 1, Absolute offsets are values of the scale.
        /// </summary>
        public ColorStopMappingMode MappingMode { get; set; }

        /// <summary>
        /// Gets or sets how colors change between neighboring color stops.
        /// </summary>
        public ColorStopTransition Transition { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates whether the collection is a default that the theme
        /// supplies, which a gauge's own color stops replace.
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Gets the color at an offset, according to the <see cref="Transition"/>.
        /// </summary>
        /// <param name="offset">The offset, in the units of the <see cref="MappingMode"/>.</param>
        /// <returns>The color at the offset.</returns>
        public Color GetColor(double offset)
        {
            return GetColor(ToSortedArray(), offset, Transition);
        }

        /// <summary>
        /// Gets the color stops sorted by their offsets.
        /// </summary>
        /// <returns>The sorted color stops.</returns>
        public ColorStop[] ToSortedArray()
        {
            return this.OrderBy(stop => stop.Offset).ToArray();
        }

        /// <summary>
        /// Gets colors evenly spread over the offsets from 0 to 1.
        /// </summary>
        /// <param name="count">The number of colors.</param>
        /// <param name="transition">How colors change between neighboring color stops.</param>
        /// <returns>The colors.</returns>
        public Color[] GetColorRange(int count, ColorStopTransition transition)
        {
            return GetColorRange(0, 1, count, transition);
        }

        /// <summary>
        /// Gets colors evenly spread over the offsets from a minimum to a maximum.
        /// </summary>
        /// <param name="minimum">The offset of the first color.</param>
        /// <param name="maximum">The offset of the last color.</param>
        /// <param name="count">The number of colors.</param>
        /// <param name="transition">How colors change between neighboring color stops.</param>
        /// <returns>The colors.</returns>
        public Color[] GetColorRange(double minimum, double maximum, int count, ColorStopTransition transition)
        {
            ColorStop[] stops = ToSortedArray();
            Color[] colors = new Color[count];
            for (int i = 0; i < count; i++)
            {
                double ratio = count > 1 ? (double)i / (count - 1) : 0;
                colors[i] = GetColor(stops, minimum + ratio * (maximum - minimum), transition);
            }
            return colors;
        }

        /// <summary>
        /// Gets the color stops as gradient stops, with their offsets as they are.
        /// </summary>
        /// <returns>The gradient stops.</returns>
        public GradientStopCollection ToGradientStopCollection()
        {
            return ToGradientStopCollection(0, 1);
        }

        /// <summary>
        /// Gets the color stops as gradient stops, with their offsets moved to ratios from 0 to 1
        /// of the range from a minimum to a maximum.
        /// </summary>
        /// <param name="minimum">The offset that becomes 0.</param>
        /// <param name="maximum">The offset that becomes 1.</param>
        /// <returns>The gradient stops.</returns>
        public GradientStopCollection ToGradientStopCollection(double minimum, double maximum)
        {
            GradientStopCollection gradientStops = new GradientStopCollection();
            foreach (ColorStop stop in ToSortedArray())
            {
                gradientStops.Add(new GradientStop(stop.Color, maximum == minimum ? 0 : (stop.Offset - minimum) / (maximum - minimum)));
            }
            return gradientStops;
        }

        /// <summary>
        /// Gets a value that indicates whether a value of the scale stands at one of the color stops.
        /// </summary>
        /// <param name="value">The value of the scale.</param>
        /// <param name="minimum">The minimum of the scale.</param>
        /// <param name="maximum">The maximum of the scale.</param>
        /// <returns>true if a color stop stands at the value; otherwise false.</returns>
        public bool IsValueAtColorStop(double value, double minimum, double maximum)
        {
            return this.Any(stop => GetValue(stop, minimum, maximum) == value);
        }

        /// <summary>
        /// Gets the value of the scale at which a color stop stands.
        /// </summary>
        internal double GetValue(ColorStop stop, double minimum, double maximum)
        {
            return MappingMode == ColorStopMappingMode.Absolute ? stop.Offset : minimum + stop.Offset * (maximum - minimum);
        }

        private static Color GetColor(ColorStop[] stops, double offset, ColorStopTransition transition)
        {
            if (stops.Length == 0)
            {
                return Colors.Transparent;
            }

            // Before the first stop and from the last stop on, the color is that stop's.
            int next = Array.FindIndex(stops, stop => stop.Offset > offset);
            if (next == 0)
            {
                return stops[0].Color;
            }
            if (next < 0)
            {
                return stops[stops.Length - 1].Color;
            }

            ColorStop previousStop = stops[next - 1];
            ColorStop nextStop = stops[next];
            if (transition == ColorStopTransition.Solid)
            {
                return previousStop.Color;
            }

            double ratio = (offset - previousStop.Offset) / (nextStop.Offset - previousStop.Offset);
            return Color.FromArgb(
                Blend(previousStop.Color.A, nextStop.Color.A, ratio),
                Blend(previousStop.Color.R, nextStop.Color.R, ratio),
                Blend(previousStop.Color.G, nextStop.Color.G, ratio),
                Blend(previousStop.Color.B, nextStop.Color.B, ratio));
        }

        private static byte Blend(byte from, byte to, double ratio)
        {
            return (byte)Math.Round(from + (to - from) * ratio);
        }
    }
}
