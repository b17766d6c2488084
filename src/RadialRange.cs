using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ComponentArt.Win.DataVisualization.Gauges
{
	/// <summary>
	/// Paints a range within a RadialScale.
	/// </summary>
	public class RadialRange : Range, IColorStopComponent
	{
		// Constants
		private const double TwoPI = Math.PI * 2;
		private const double OneDegree = Math.PI / 180;

		// Fields
		private static readonly Point UnsetPoint = new Point(double.NaN, double.NaN);
		private bool templateApplied;
		private Grid layoutRoot;
		private Canvas rangeContainer;
		private Canvas tempContainer;

		/// <summary>
		/// Identifies the Scale dependency property.
		/// </summary>
		public static readonly DependencyProperty ScaleProperty;
		
		/// <summary>
		/// Identifies the Alignment dependency property.
		/// </summary>
		public static readonly DependencyProperty AlignmentProperty;

		static RadialRange()
		{
			ScaleProperty = DependencyProperty.Register("Scale", typeof(RadialScale), typeof(RadialRange),
				new PropertyMetadata(null, OnScaleChanged));
			AlignmentProperty = DependencyProperty.Register("Alignment", typeof(RadialRangeAlignment), typeof(RadialRange),
				new PropertyMetadata(RadialRangeAlignment.Inside, OnAlignmentChanged));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadialRange), new FrameworkPropertyMetadata(typeof(RadialRange)));
		}

		/// <summary>
		/// Initializes a new instance of the RadialRange class.
		/// </summary>
		public RadialRange()
			: base()
		{
		}

		/// <summary>
		/// Gets or sets the Scale object associated with the range.
		/// </summary>
		public RadialScale Scale
		{
			get { return (RadialScale)GetValue(ScaleProperty); }
			set { SetValue(ScaleProperty, value); }
		}

		private static void OnScaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RadialRange source = (RadialRange)o;
			source.OnScaleChanged((RadialScale)e.OldValue, (RadialScale)e.NewValue);
		}

		/// <summary>
		/// Moves the ScaleChanged subscription from the old scale to the new one, so a detached
		/// scale no longer triggers redraws. Then it redraws once.
		/// </summary>
		private void OnScaleChanged(RadialScale oldValue, RadialScale newValue)
		{
			if (oldValue != null)
			{
				oldValue.ScaleChanged -= this.OnScaleChanged;
			}
			if (newValue != null)
			{
				newValue.ScaleChanged += this.OnScaleChanged;
			}
			this.OnScaleChanged();
		}

		private void OnScaleChanged(object sender, EventArgs e)
		{
			this.OnScaleChanged();
		}

		private void OnScaleChanged()
		{
			UpdateVisual();
		}

		/// <summary>
		/// Gets or sets a value describing how the range is aligned relative to its StartSize and
		/// EndSize.
		/// </summary>
		public RadialRangeAlignment Alignment
		{
			get { return (RadialRangeAlignment)GetValue(AlignmentProperty); }
			set { SetValue(AlignmentProperty, value); }
		}

		private static void OnAlignmentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RadialRange source = (RadialRange)o;
			source.OnAlignmentChanged((RadialRangeAlignment)e.OldValue, (RadialRangeAlignment)e.NewValue);
		}

		private void OnAlignmentChanged(RadialRangeAlignment oldValue, RadialRangeAlignment newValue)
		{
			UpdateVisual();
		}
		
		/// <summary>
		/// Gets the actual minimum value of the range, using the Scale's minimum value if the
		/// range's Minimum property is not set.
		/// </summary>
		public double ActualMinimum
		{
			get
			{
				Scale scale = this.Scale;
				double value = this.Minimum;

				// NaN marks an unset Minimum, which falls back to the scale's minimum.
				return scale != null && double.IsNaN(value) ? scale.Minimum : value;
			}
		}

		/// <summary>
		/// Gets the actual maximum value of the range, using the Scale's maximum value if the
		/// range's Maximum property is not set.
		/// </summary>
		public double ActualMaximum
		{
			get
			{
				Scale scale = this.Scale;
				double value = this.Maximum;

				return scale != null && double.IsNaN(value) ? scale.Maximum : value;
			}
		}

		/// <summary>
		/// Gets the actual width of the range at its minimum value.  This value uses the MappingMode
		/// to determine whether the units are pixels or a radius ratio.
		/// </summary>
		public double ActualStartSize
		{
			get { return GetActualValue(this.StartSize); }
		}

		/// <summary>
		/// Gets the actual width of the range at its maximum value.  This value uses the MappingMode
		/// to determine whether the units are pixels or a radius ratio.
		/// </summary>
		public double ActualEndSize
		{
			get { return GetActualValue(this.EndSize); }
		}

		/// <summary>
		/// Gets the actual offset of the range.  This value uses the MappingMode
		/// to determine whether the units are pixels or a radius ratio.
		/// </summary>
		public double ActualOffset
		{
			get { return GetActualValue(this.Offset); }
		}

		/// <summary>
		/// Gets the actual spacing separating segments of the range.  This value uses the
		/// MappingMode to determine whether the units are pixels or a radius ratio.
		/// </summary>
		public double ActualSpacing
		{
			get { return GetActualValue(this.Spacing); }
		}

		/// <summary>
		/// Called after the template's visual tree is generated.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// Cleared first so that UpdateVisual calls made during base.OnApplyTemplate return
			// before the containers exist.
			templateApplied = false;

			base.OnApplyTemplate();

			// The template must supply a Grid named LayoutRoot; otherwise adding the containers
			// throws.
			layoutRoot = (Grid)GetTemplateChild("LayoutRoot");
			rangeContainer = new Canvas();
			layoutRoot.Children.Add(rangeContainer);
			tempContainer = new Canvas();
			layoutRoot.Children.Add(tempContainer);

			templateApplied = true;

			UpdateVisual();
		}

		/// <summary>
		/// Called when the range is updated in response to a change to one of its properties,
		/// or to a change to the properties of its Scale.
		/// </summary>
		protected override void UpdateVisual()
		{
			if (!templateApplied)
			{
				return;
			}

			RadialScale scale = this.Scale;
			ColorStopCollection colorStops = this.ColorStops;
			double width = this.ActualWidth;
			double height = this.ActualHeight;
			double minimum = this.ActualMinimum;
			double maximum = this.ActualMaximum;

			// Abort layout if no range is currently defined.
			if (scale == null || colorStops == null || colorStops.Count == 0 ||
				width == 0 || height == 0 || maximum == minimum)
			{
				// Removes every segment so that nothing stale stays drawn when there is nothing to
				// draw.
				TrimRangeSegments(0);
				return;
			}

			// Determine the number of iterations needed to cover the range width.
			bool isContinuousGradient = colorStops.Transition == ColorStopTransition.Gradient &&
				colorStops.Count > 1;
			ColorStop[] colorStopArray;
			int segmentCount;
			if (isContinuousGradient)
			{
				colorStopArray = new ColorStop[0];
				segmentCount = 1;
			}
			else
			{
				colorStopArray = colorStops.ToSortedArray();
				segmentCount = colorStopArray.Length;
			}

			// Determine whether angles increase along the scale's travel.
			double rotationAngle = scale.RotationAngle;
			// forwardSweep is true when angles grow with value. That holds for counterclockwise
			// travel with non-negative RotationAngle, or clockwise travel with non-positive
			// RotationAngle, matching GetAngle's sign rule. sweepFactor lets the comparisons below
			// mean "before" and "after" in either direction.
			bool forwardSweep = (scale.SweepDirection == SweepDirection.Counterclockwise) ? 0 <= rotationAngle :
				rotationAngle <= 0;
			double sweepFactor = forwardSweep ? -1 : 1;

			// Range setup.
			double radius = scale.GetActualRadius(this) + this.ActualOffset;
			RadialRangeAlignment alignment = this.Alignment;
			Point center = scale.GetActualCenterPoint(this);
			Point rangeTopLeft = new Point(double.MaxValue, double.MaxValue);
			Point rangeBottomRight = new Point(double.MinValue, double.MinValue);

			tempContainer.Children.Clear();

			// Draw each segment of the range.
			for (int i = 0; i < segmentCount; i++)
			{
				// Determine the values represented by the start and
				// end of the range.
				Brush brush;
				double rangeMinimum, rangeMaximum;
				if (isContinuousGradient)
				{
					brush = null;
					rangeMinimum = minimum;
					rangeMaximum = maximum;
				}
				else
				{
					ColorStop colorStop = colorStopArray[i];
					brush = new SolidColorBrush(colorStops.GetColor(colorStop.Offset));

					if (colorStops.MappingMode == ColorStopMappingMode.Absolute)
					{
						// Stop offsets are values here. The first segment always starts at minimum
						// and the last always ends at maximum. Interior boundaries are clamped
						// into [minimum, maximum].
						rangeMinimum = (i == 0) ? minimum : Math.Min(maximum, Math.Max(minimum, colorStop.Offset));
						rangeMaximum = (i == segmentCount - 1) ? maximum : Math.Min(maximum, Math.Max(minimum, colorStopArray[i + 1].Offset));
					}
					else
					{
						double factor = maximum - minimum;
						// Stop offsets are ratios of the span. With minimum 0, maximum 200 and
						// offset 0.25, the boundary is at 50.
						rangeMinimum = (i == 0) ? minimum : Math.Min(maximum, Math.Max(minimum, minimum + (colorStop.Offset * factor)));
						rangeMaximum = (i == segmentCount - 1) ? maximum : Math.Min(maximum, Math.Max(minimum, minimum + (colorStopArray[i + 1].Offset * factor)));
					}
				}
				// Determine the starting angle and ending angle of the range.
				double startAngle = RadialExtensions.ToRadians(scale.GetAngle(scale.GetBoundedValue(rangeMinimum)));
				double endAngle = RadialExtensions.ToRadians(scale.GetAngle(scale.GetBoundedValue(rangeMaximum)));

				// GetAngle wraps with % 360, so a forward range from 350 to 10 degrees gives end <
				// start. Adding 2pi turns the end into 370 degrees, so interpolation runs through
				// 360 rather than backwards across the whole circle.
				if (forwardSweep && endAngle < startAngle)
				{
					endAngle += TwoPI;
				}

				// Determine the actual size of the range's width at the starting
				// and ending values.
				double startRadiusDiff = GetActualSize(rangeMinimum);
				double endRadiusDiff = GetActualSize(rangeMaximum);

				// Determine the point associated with the aligned spacing start.
				double spacing = isContinuousGradient ? 0 : this.ActualSpacing;
				
				double startSpacingOuterAngle = double.NaN;
				double startSpacingInnerAngle = double.NaN;
				// Gaps appear only at interior boundaries: never before the first segment and
				// never after the last.
				if (spacing > 0 && i > 0)
				{
					double startAngleSpacingStartX = center.X + (radius * Math.Cos(startAngle));
					double startAngleSpacingStartY = center.Y - (radius * Math.Sin(startAngle));
					double startAngleSpacingM = (startAngleSpacingStartY - center.Y) / (startAngleSpacingStartX - center.X);

					switch (alignment)
					{
						case RadialRangeAlignment.Inside:
							// Edge radii by alignment: Inside spans radius - size to radius,
							// Outside spans radius to radius + size, and Center straddles radius
							// by half the size on each side.
							startSpacingInnerAngle = FindAngleOfIntersection(spacing * sweepFactor, startAngleSpacingM, startAngle, startAngle, endAngle - startAngle, radius - startRadiusDiff, startRadiusDiff - endRadiusDiff);
							startSpacingOuterAngle = FindAngleOfIntersection(spacing * sweepFactor, startAngleSpacingM, startAngle, startAngle, endAngle - startAngle, radius, 0);
							break;
						case RadialRangeAlignment.Outside:
							startSpacingInnerAngle = FindAngleOfIntersection(spacing * sweepFactor, startAngleSpacingM, startAngle, startAngle, endAngle - startAngle, radius, 0);
							startSpacingOuterAngle = FindAngleOfIntersection(spacing * sweepFactor, startAngleSpacingM, startAngle, startAngle, endAngle - startAngle, radius + startRadiusDiff, endRadiusDiff - startRadiusDiff);
							break;
						case RadialRangeAlignment.Center:
							startSpacingInnerAngle = FindAngleOfIntersection(spacing * sweepFactor, startAngleSpacingM, startAngle, startAngle, endAngle - startAngle, radius - (0.5 * startRadiusDiff), 0.5 * (startRadiusDiff - endRadiusDiff));
							startSpacingOuterAngle = FindAngleOfIntersection(spacing * sweepFactor, startAngleSpacingM, startAngle, startAngle, endAngle - startAngle, radius + (0.5 * startRadiusDiff), 0.5 * (endRadiusDiff - startRadiusDiff));
							break;
					}
				}

				//Determine the point associated with the aligned spacing end.
				double endSpacingInnerAngle = double.NaN;
				double endSpacingOuterAngle = double.NaN;
				if (spacing > 0 && i < segmentCount - 1)
				{
					double endAngleSpacingStartX = center.X + (radius * Math.Cos(endAngle));
					double endAngleSpacingStartY = center.Y - (radius * Math.Sin(endAngle));
					double endAngleSpacingM = (endAngleSpacingStartY - center.Y) / (endAngleSpacingStartX - center.X);

					switch (alignment)
					{
						case RadialRangeAlignment.Inside:
							endSpacingInnerAngle = FindAngleOfIntersection(-1 * spacing * sweepFactor, endAngleSpacingM, endAngle, endAngle, startAngle - endAngle, radius - endRadiusDiff, endRadiusDiff - startRadiusDiff);
							endSpacingOuterAngle = FindAngleOfIntersection(-1 * spacing * sweepFactor, endAngleSpacingM, endAngle, endAngle, startAngle - endAngle, radius, 0);
							break;
						case RadialRangeAlignment.Outside:
							endSpacingInnerAngle = FindAngleOfIntersection(-1 * spacing * sweepFactor, endAngleSpacingM, endAngle, endAngle, startAngle - endAngle, radius, 0);
							endSpacingOuterAngle = FindAngleOfIntersection(-1 * spacing * sweepFactor, endAngleSpacingM, endAngle, endAngle, startAngle - endAngle, radius + endRadiusDiff, startRadiusDiff - endRadiusDiff);
							break;
						case RadialRangeAlignment.Center:
							endSpacingInnerAngle = FindAngleOfIntersection(-1 * spacing * sweepFactor, endAngleSpacingM, endAngle, endAngle, startAngle - endAngle, radius - (0.5 * endRadiusDiff), 0.5 * (endRadiusDiff - startRadiusDiff));
							endSpacingOuterAngle = FindAngleOfIntersection(-1 * spacing * sweepFactor, endAngleSpacingM, endAngle, endAngle, startAngle - endAngle, radius + (0.5 * endRadiusDiff), 0.5 * (startRadiusDiff - endRadiusDiff));
							break;
					}
				}

				// Precision control: The number of points required for the path is based
				// on the angle traveled by the range.
				int points = (int)Math.Max(6, Math.Abs(endAngle - startAngle) * radius / 3);

				// Generate the path.
				PathFigure figure = new PathFigure();
				// The figure holds 2 * points segments. The first half walks the outer edge from
				// start to end, and the second half stores the inner edge in reverse at points * 2
				// - j - 1. This lets one figure trace a closed band.
				for (int n = points * 2, j = 0; j < n; j++)
				{
					figure.Segments.Add(new LineSegment());
				}

				for (int j = 0; j < points; j++)
				{
					// Determine the offset for this particular arc as a ratio of the total sweep.
					double ratio = (double)j / (points - 1);

					// Determine the unmodified angle of the arc, its width, and its center offset.
					double angle = startAngle + ((endAngle - startAngle) * ratio);
					double radiusDiff = startRadiusDiff + ((endRadiusDiff - startRadiusDiff) * ratio);
					double radiusOffset = 0;
					switch (alignment)
					{
						case RadialRangeAlignment.Inside:
							radiusOffset = -1 * radiusDiff;
							break;
						case RadialRangeAlignment.Center:
							radiusOffset = -0.5 * radiusDiff;
							break;
					}
					double arcRadius = radius + radiusOffset;

					// Possibly adjust the angle of both points of this arc to account for
					// any gaps represented by spacing.
					double outerAngle = angle;
					// Angles that fall inside a spacing gap are pulled to the gap's edge angle.
					// This squeezes the outer and inner edges separately so the gap has parallel
					// sides.
					if (!double.IsNaN(startSpacingOuterAngle) &&
						startSpacingOuterAngle * sweepFactor < angle * sweepFactor)
					{
						outerAngle = startSpacingOuterAngle;
					}
					else if (!double.IsNaN(endSpacingOuterAngle) &&
						endSpacingOuterAngle * sweepFactor > angle * sweepFactor)
					{
						outerAngle = endSpacingOuterAngle;
					}

					Point outerPoint = new Point
					{
						X = center.X + ((arcRadius + radiusDiff) * Math.Cos(outerAngle)),
						Y = center.Y - ((arcRadius + radiusDiff) * Math.Sin(outerAngle))
					};
					LineSegment outerSegment = (LineSegment)figure.Segments[j];
					outerSegment.Point = outerPoint;

					double innerAngle = angle;
					if (!double.IsNaN(startSpacingInnerAngle) &&
						startSpacingInnerAngle * sweepFactor < angle * sweepFactor)
					{
						innerAngle = startSpacingInnerAngle;
					}
					else if (!double.IsNaN(endSpacingInnerAngle) &&
						endSpacingInnerAngle * sweepFactor > angle * sweepFactor)
					{
						innerAngle = endSpacingInnerAngle;
					}

					Point innerPoint = new Point
					{
						X = center.X + (arcRadius * Math.Cos(innerAngle)),
						Y = center.Y - (arcRadius * Math.Sin(innerAngle))
					};
					LineSegment innerSegment = (LineSegment)figure.Segments[points * 2 - j - 1];
					innerSegment.Point = innerPoint;

					// Bounds are tracked only here because only the gradient bitmap needs them.
					// They start at MaxValue and MinValue so the first point sets them.
					if (isContinuousGradient)
					{
						rangeTopLeft.X = Math.Min(rangeTopLeft.X, Math.Min(outerPoint.X, innerPoint.X));
						rangeTopLeft.Y = Math.Min(rangeTopLeft.Y, Math.Min(outerPoint.Y, innerPoint.Y));
						rangeBottomRight.X = Math.Max(rangeBottomRight.X, Math.Max(outerPoint.X, innerPoint.X));
						rangeBottomRight.Y = Math.Max(rangeBottomRight.Y, Math.Max(outerPoint.Y, innerPoint.Y));
					}
				}
				// StartPoint repeats the first outer point, so the first LineSegment has zero
				// length.
				figure.StartPoint = ((LineSegment)figure.Segments[0]).Point;

				// A continuous gradient is painted with a bitmap of the range's bounds
				// that maps angles to colors.
				if (isContinuousGradient)
				{
					Rect rangeRect = new Rect(rangeTopLeft, rangeBottomRight);
					// Origin is the scale centre relative to the bitmap's top-left corner, so each
					// pixel's angle is measured around the real centre. Stretch.None keeps pixels
					// at 1:1.
					Point rangeOrigin = new Point(center.X - rangeTopLeft.X, center.Y - rangeTopLeft.Y);
					brush = new ImageBrush
					{
						ImageSource = GetGradientBitmap((int)Math.Round(rangeRect.Width), (int)Math.Round(rangeRect.Height), rangeOrigin),
						Stretch = Stretch.None
					};
				}

				// Draw the arc.
				PathGeometry arcGeometry = new PathGeometry();
				arcGeometry.Figures.Add(figure);
				// Path children are reused by index. TrimRangeSegments removes any left over from
				// an earlier update with more segments.
				Path shape = GetOrCreateRangeSegment(i);
				shape.Data = arcGeometry;
				shape.Fill = brush;
			}

			// Remove any previously defined segments that are no longer used.
			TrimRangeSegments(segmentCount);
		}

		/// <summary>
		/// Finds the angle where a band edge meets a straight spacing line drawn parallel to the
		/// boundary's radial line. It starts at angle and steps one degree toward angleDiff. Each
		/// time the edge crosses the line, the step is halved and reversed. It stops within 0.2 px,
		/// and after 360 steps it returns angle unchanged.
		/// </summary>
		private double FindAngleOfIntersection(double spacing, double m, double angle, double startAngle, double angleDiff, double radiusStart, double radiusDiff)
		{
			// Special case: If the angle difference is 0, the angle that must be
			// returned is the angle itself.
			if (angleDiff == 0)
			{
				return angle;
			}

			// Determine the slope of the spacing line, which is perpendicular to the
			// aligned end of the gradient segment, and the slope of the gradient
			// segment itself.
			double gradientAngle = Math.Atan(1 / m);
			// Radius change per radian along the edge. An edge going from 80 to 60 px over -0.5
			// rad gives 40 px per radian.
			double gradientSlope = radiusDiff / angleDiff;
			// Atan only returns normals in (-pi/2, pi/2), which point the opposite way for
			// boundaries in the lower half-plane (sin <= 0). Flipping the sign there keeps the
			// line on the intended side.
			double spacingSign = spacing * (Math.Sin(angle) <= 0 ? -1 : 1);

			// Prepare to iterate to the closest angle for the intersection of the
			// gradient segment and the spacing line.
			double angle1 = angle;
			double angle2 = angle;
			double angleIncrement = ((angleDiff < 0) ? -1 : 1) * OneDegree;
			double currentRadius = radiusStart + gradientSlope * (angle1 - startAngle);
			double currentSpacing = spacingSign / Math.Cos(angle1 - gradientAngle);

			// Note on which side of the spacing line the segment starts.
			double polarity = currentRadius - currentSpacing < 0 ? -1 : 1;

			// Iterate.
			double radius2, spacing2;
			double polarity2;
			int loopBreaker = 0;
			while (Math.Abs(currentRadius - currentSpacing) > .2)
			{
				// Determine the spacing relative to the current angle.
				angle2 += angleIncrement;
				radius2 = radiusStart + gradientSlope * (angle2 - startAngle);
				spacing2 = spacingSign / Math.Cos(angle2 - gradientAngle);

				// Reverse and halve the increment if the lines cross.
				polarity2 = radius2 - spacing2 < 0 ? -1 : 1;
				// Requiring both distances to be positive keeps a jump across the asymptote of
				// 1/cos, where the polar distance changes sign, from counting as a crossing.
				if (polarity != polarity2 && currentSpacing > 0 && spacing2 > 0)
				{
					angleIncrement /= -2;
				}

				polarity = polarity2;
				currentRadius = radius2;
				currentSpacing = spacing2;
				angle1 = angle2;

				if (++loopBreaker >= 360)
				{
					return angle;
				}
			}

			// Return the current angle, which is the closest intersecting point of
			// aligned spacing and the gradient segment.
			return angle1;
		}

		/// <summary>
		/// In Absolute mode values are pixels. Otherwise they are ratios of the scale radius, so
		/// 0.1 at radius 150 gives 15. Without a scale the result is 0.
		/// </summary>
		private double GetActualValue(double value)
		{
			if (this.MappingMode == RangeMappingMode.Absolute)
			{
				return value;
			}

			RadialScale scale = this.Scale;
			if (scale == null)
			{
				return 0;
			}

			double radius = scale.GetActualRadius(this);
			return radius * value;
		}

		private double GetActualSize(double value)
		{
			double startSize = this.ActualStartSize;
			double endSize = this.ActualEndSize;
			double max = this.ActualMaximum;
			double min = this.ActualMinimum;
			double diff = max - min;

			if (diff == 0)
			{
				return 0;
			}

			// Size is interpolated linearly over the range. With StartSize 10, EndSize 30, minimum
			// 0 and maximum 100, a value of 25 gives 15.
			return startSize + ((endSize - startSize) * (value - min) / (max - min));
		}

		private Path GetOrCreateRangeSegment(int index)
		{
			UIElementCollection segments = rangeContainer.Children;
			while (segments.Count < index + 1)
			{
				segments.Add(new Path());
			}

			return (Path)segments[index];
		}

		private void TrimRangeSegments(int index)
		{
			UIElementCollection segments = rangeContainer.Children;
			while (segments.Count > index)
			{
				segments.RemoveAt(segments.Count - 1);
			}
		}

		private BitmapSource GetGradientBitmap(int width, int height, Point origin)
		{
			RadialScale scale = this.Scale;
			ColorStopCollection colorStops = this.ColorStops;
			double minimum = this.ActualMinimum;
			double maximum = this.ActualMaximum;

			// When RotationAngle is a multiple of 360, including 0, or the span is empty, no
			// bitmap is returned and the gradient path gets no image.
			if ((scale.RotationAngle % 360) == 0 || maximum == minimum)
			{
				return null;
			}

			// Set up bits.
			int scanline = width * 4;
			byte[] pixelBits = new byte[scanline * height];
			double originX = -1 * origin.X;
			double originY = origin.Y;

			// Set up angle parameters.
			double ratio = scale.GetValueRatio(minimum);
			double endRatio = scale.GetValueRatio(maximum);
			double positionAngle = RadialExtensions.ToRadians(scale.GetAngle(minimum));
			double sweepSizeRadians = RadialExtensions.ToRadians(scale.RotationAngle, true) * (endRatio - ratio);

			// Set up colors.
			Color[] colors = colorStops.MappingMode == ColorStopMappingMode.Absolute
				? colorStops.GetColorRange(minimum, maximum, (width + height) * 2, ColorStopTransition.Gradient)
				: colorStops.GetColorRange((width + height) * 2, ColorStopTransition.Gradient);
			int colorsMax = colors.Length - 1;

			bool sweepCCW = scale.SweepDirection == SweepDirection.Counterclockwise;

			if (sweepCCW)
			{
				sweepSizeRadians *= -1;
			}

			double endPositionAngle = positionAngle + TwoPI;

			double x, y;
			double hypotenuse;
			double a;
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					int index = Math.Min(pixelBits.Length, i * scanline + j * 4);
					// Converts a pixel to coordinates around the centre with y pointing up. For
					// example, pixel (0, 0) with origin (50, 40) becomes (-50, 40).
					x = j + originX;
					y = originY - i;
					hypotenuse = Math.Sqrt(x * x + y * y);

					a = 0;
					if (hypotenuse != 0)
					{
						// Asin yields -pi/2..pi/2, and mirroring x < 0 to pi - a extends this to
						// the full circle. The centre pixel gets angle 0.
						a = Math.Asin(y / hypotenuse);
					}

					if (x < 0)
					{
						a = Math.PI - a;
					}

					double position;
					if (sweepCCW ? a <= positionAngle : a > positionAngle)
					{
						position = (endPositionAngle - a) % TwoPI / sweepSizeRadians;
					}
					else
					{
						position = (positionAngle - a) % TwoPI / sweepSizeRadians;
					}

					// Pixels outside the sweep take the colour of whichever end of the sweep is
					// nearer.
					if (position < 0 || position > 1)
					{
						position = Math.Abs(a - positionAngle) % TwoPI < Math.Abs(a - (positionAngle + sweepSizeRadians)) % TwoPI ? 0 : 1;
					}

					Color color = colors[(int)Math.Round(position * colorsMax)];
					pixelBits[index] = color.B;
					pixelBits[index + 1] = color.G;
					pixelBits[index + 2] = color.R;
					pixelBits[index + 3] = color.A;
				}
			}

			return BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, pixelBits, scanline);
		}
	}
}
