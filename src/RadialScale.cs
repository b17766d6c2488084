using System;
using System.Windows;
using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization.Gauges
{
	/// <summary>
	/// Represents a Scale using radially mapped values.
	/// </summary>
	public class RadialScale : Scale
	{
		/// <summary>
		/// Identifies the Radius dependency property.
		/// </summary>
		public static readonly DependencyProperty RadiusProperty;
		/// <summary>
		/// Identifies the StartAngle dependency property.
		/// </summary>
		public static readonly DependencyProperty StartAngleProperty;
		/// <summary>
		/// Identifies the RotationAngle dependency property.
		/// </summary>
		public static readonly DependencyProperty RotationAngleProperty;
		/// <summary>
		/// Identifies the SweepDirection dependency property.
		/// </summary>
		public static readonly DependencyProperty SweepDirectionProperty;

		static RadialScale()
		{
			RadiusProperty = DependencyProperty.Register("Radius", typeof(double), typeof(RadialScale),
				new PropertyMetadata(1.0, OnRadiusChanged));
			StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(RadialScale),
				new PropertyMetadata(0.0, OnStartAngleChanged));
			RotationAngleProperty = DependencyProperty.Register("RotationAngle", typeof(double), typeof(RadialScale),
				new PropertyMetadata(360.0, OnRotationAngleChanged));
			SweepDirectionProperty = DependencyProperty.Register("SweepDirection", typeof(SweepDirection), typeof(RadialScale),
				new PropertyMetadata(SweepDirection.Clockwise, OnSweepDirectionChanged));
		}

		/// <summary>
		/// Initializes a new instance of the RadialScale class.
		/// </summary>
		public RadialScale()
			: base()
		{
		}

		/// <summary>
		/// Gets or sets the relative size of the Scale with respect to its container.
		/// </summary>
		public double Radius
		{
			get { return (double)GetValue(RadiusProperty); }
			set { SetValue(RadiusProperty, value); }
		}

		private static void OnRadiusChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RadialScale source = (RadialScale)o;
			source.OnRadiusChanged((double)e.OldValue, (double)e.NewValue);
		}

		private void OnRadiusChanged(double oldValue, double newValue)
		{
			// All four geometric properties funnel into OnScaleChanged so that dependents redraw.
			// RadialRange listens through ScaleChanged.
			this.OnScaleChanged();
		}

		/// <summary>
		/// Gets or sets the angle of the starting point of the Scale's normal travel,
		/// where 0 is at the right of the object, 180 degrees at the left, and positive
		/// angles are rotated counterclockwise.
		/// </summary>
		public double StartAngle
		{
			get { return (double)GetValue(StartAngleProperty); }
			set { SetValue(StartAngleProperty, value); }
		}

		private static void OnStartAngleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RadialScale source = (RadialScale)o;
			source.OnStartAngleChanged((double)e.OldValue, (double)e.NewValue);
		}

		private void OnStartAngleChanged(double oldValue, double newValue)
		{
			this.OnScaleChanged();
		}

		/// <summary>
		/// Gets or sets the angle of the entire sweep of the Scale's travel, in the direction
		/// given by SweepDirection.
		/// </summary>
		public double RotationAngle
		{
			get { return (double)GetValue(RotationAngleProperty); }
			set { SetValue(RotationAngleProperty, value); }
		}

		private static void OnRotationAngleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RadialScale source = (RadialScale)o;
			source.OnRotationAngleChanged((double)e.OldValue, (double)e.NewValue);
		}

		private void OnRotationAngleChanged(double oldValue, double newValue)
		{
			this.OnScaleChanged();
		}

		/// <summary>
		/// Gets or sets which direction ticks, labels, and ranges traverse the scale.  Clockwise by default.
		/// </summary>
		public SweepDirection SweepDirection
		{
			get { return (SweepDirection)GetValue(SweepDirectionProperty); }
			set { SetValue(SweepDirectionProperty, value); }
		}

		private static void OnSweepDirectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RadialScale source = (RadialScale)o;
			source.OnSweepDirectionChanged((SweepDirection)e.OldValue, (SweepDirection)e.NewValue);
		}

		private void OnSweepDirectionChanged(SweepDirection oldValue, SweepDirection newValue)
		{
			this.OnScaleChanged();
		}

		/// <summary>
		/// Gets the radius of the scale relative to a particular UI element, as expressed by the
		/// MappingMode property.
		/// </summary>
		/// <param name="relativeTo">The UI element whose ActualWidth and ActualHeight are used
		/// to determine the radius relative to a single dimension.</param>
		/// <returns>The actual radius of the scale.</returns>
		public double GetActualRadius(FrameworkElement relativeTo)
		{
			if (relativeTo == null)
			{
				throw new ArgumentNullException("relativeTo");
			}

			if (this.MappingMode == ScaleMappingMode.Absolute)
			{
				return this.Radius;
			}

			// Relative mode treats Radius as a fraction of the element's smaller dimension. 0.4 on
			// a 300 x 200 element gives 80, and the default of 1.0 uses the whole smaller side.
			return this.Radius * Math.Min(relativeTo.ActualWidth, relativeTo.ActualHeight);
		}

		/// <summary>
		/// Gets the radial position for a specified value.
		/// </summary>
		/// <param name="value">The value to convert to an angle.  Translation between extreme
		/// values varies depending on the value of the RotationAngle.</param>
		/// <returns>The angle at which a specified value resides.</returns>
		public double GetAngle(double value)
		{
			double rotation = this.RotationAngle;
			// With no rotation every value maps to StartAngle.
			if (rotation == 0)
			{
				return this.StartAngle;
			}

			double sweepDirection = this.SweepDirection == SweepDirection.Clockwise ? -1 : 1;
			// Clockwise travel subtracts. With StartAngle 225, RotationAngle 270 and ratio 0.5 the
			// result is 225 - 135 = 90. C#'s % keeps the dividend's sign, so StartAngle 0 with a
			// clockwise half of 180 gives -90, not 270.
			return (this.StartAngle + (rotation * sweepDirection * GetValueRatio(value))) % 360;
		}

		/// <summary>
		/// Gets the maximum possible gradient step count, based on a specified width and scale factor.
		/// </summary>
		/// <param name="relativeTo">The element used to determine the dimensions of the gradient.</param>
		/// <param name="scaleFactor">The divisor applied to the step count.</param>
		/// <returns>The number of steps in the gradient.</returns>
		protected override int GetMaximumStepCount(FrameworkElement relativeTo, double scaleFactor)
		{
			// Sweep in radians times radius, divided by 100 * scaleFactor. A 270 degree sweep
			// (4.71) at radius 100 with factor 1 gives Round(4.71) = 5 steps.
			return (int)Math.Round(Math.Abs(RadialExtensions.ToRadians(this.RotationAngle, true)) * this.GetActualRadius(relativeTo) / (100 * scaleFactor));
		}

		/// <summary>
		/// Copies only the listed properties through their getters, so current effective values are
		/// taken. Everything else on the copy keeps its default.
		/// </summary>
		internal RadialScale Clone()
		{
			return new RadialScale
			{
				CenterPoint = this.CenterPoint,
				IsLogarithmic = this.IsLogarithmic,
				LogBase = this.LogBase,
				MappingMode = this.MappingMode,
				Maximum = this.Maximum,
				Minimum = this.Minimum,
				Radius = this.Radius,
				RotationAngle = this.RotationAngle,
				StartAngle = this.StartAngle,
				SweepDirection = this.SweepDirection
			};
		}
	}
}
