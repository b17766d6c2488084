using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization.Gauges
{
	/// <summary>
	/// Represents a custom pointer rendered radially, which is controlled by two templates - 
	/// the PointerTemplate and the HubTemplate.
	/// </summary>
	[TemplatePart(Name="LayoutRoot", Type=typeof(Grid))]
	public class RadialNeedlePointer : RadialPointer
	{
		// Fields
		private bool templateApplied;
		private Grid layoutRoot;
		private Canvas pointerContainer;
		private FrameworkElement pointer;
		private FrameworkElement shadow;
		private FrameworkElement hub;

		/// <summary>
		/// Identifies the PointerTemplate dependency property.
		/// </summary>
		public static readonly DependencyProperty PointerTemplateProperty;
		/// <summary>
		/// Identifies the HubTemplate dependency property.
		/// </summary>
		public static readonly DependencyProperty HubTemplateProperty;
		/// <summary>
		/// Identifies the Stretch dependency property.
		/// </summary>
		public static readonly DependencyProperty StretchProperty;

		static RadialNeedlePointer()
		{
			PointerTemplateProperty = DependencyProperty.Register("PointerTemplate", typeof(DataTemplate), typeof(RadialNeedlePointer),
				new PropertyMetadata(null, OnPointerTemplateChanged));
			HubTemplateProperty = DependencyProperty.Register("HubTemplate", typeof(DataTemplate), typeof(RadialNeedlePointer),
				new PropertyMetadata(null, OnHubTemplateChanged));
			StretchProperty = DependencyProperty.Register("Stretch", typeof(PointerStretch), typeof(RadialNeedlePointer),
				new PropertyMetadata(PointerStretch.Uniform, OnStretchChanged));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadialNeedlePointer), new FrameworkPropertyMetadata(typeof(RadialNeedlePointer)));
		}

		/// <summary>
		/// Initializes a new instance of the RadialNeedlePointer class.
		/// </summary>
		public RadialNeedlePointer()
			: base()
		{
		}

		/// <summary>
		/// Gets or sets the template used to display the needle.
		/// </summary>
		public DataTemplate PointerTemplate
		{
			get { return (DataTemplate)GetValue(PointerTemplateProperty); }
			set { SetValue(PointerTemplateProperty, value); }
		}

		private static void OnPointerTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RadialNeedlePointer source = (RadialNeedlePointer)o;
			source.OnPointerTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
		}

		private void OnPointerTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
		{
			if (pointerContainer != null)
			{
				// Clearing removes both children, but only the needle is discarded. The cached hub
				// is re-added on the next update.
				pointerContainer.Children.Clear();
			}
			pointer = null;
			UpdateVisual();
		}

		/// <summary>
		/// Gets or sets the template used to display the hub, which anchors the needle
		/// to the center of the Scale.
		/// </summary>
		public DataTemplate HubTemplate
		{
			get { return (DataTemplate)GetValue(HubTemplateProperty); }
			set { SetValue(HubTemplateProperty, value); }
		}

		private static void OnHubTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RadialNeedlePointer source = (RadialNeedlePointer)o;
			source.OnHubTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
		}

		private void OnHubTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
		{
			if (pointerContainer != null)
			{
				pointerContainer.Children.Clear();
			}
			hub = null;
			UpdateVisual();
		}

		/// <summary>
		/// Gets or sets the value describing how the pointer is stretched.
		/// </summary>
		public PointerStretch Stretch
		{
			get { return (PointerStretch)GetValue(StretchProperty); }
			set { SetValue(StretchProperty, value); }
		}

		private static void OnStretchChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			RadialNeedlePointer source = (RadialNeedlePointer)o;
			source.OnStretchChanged((PointerStretch)e.OldValue, (PointerStretch)e.NewValue);
		}

		private void OnStretchChanged(PointerStretch oldValue, PointerStretch newValue)
		{
			UpdateVisual();
		}

		private FrameworkElement Pointer
		{
			get
			{
				if (pointer == null)
				{
					DataTemplate template = this.PointerTemplate;
					if (template != null)
					{
						pointer = template.LoadContent() as FrameworkElement;
					}
					if (pointer != null)
					{
						// Template bindings resolve against Context.
						pointer.DataContext = this.Context;
					}
				}
				return pointer;
			}
		}

		private FrameworkElement Hub
		{
			get
			{
				if (hub == null)
				{
					DataTemplate template = this.HubTemplate;
					if (template != null)
					{
						hub = template.LoadContent() as FrameworkElement;
					}
					if (hub != null)
					{
						hub.DataContext = this.Context;
					}
				}
				return hub;
			}
		}

		/// <summary>
		/// Called after the template's visual tree is generated.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// Drops the cached needle and hub so the new template gets fresh elements. It also
			// makes UpdateVisual return early while base.OnApplyTemplate runs.
			templateApplied = false;
			pointer = null;
			hub = null;

			base.OnApplyTemplate();

			// The template must supply a Grid named LayoutRoot; otherwise the Add below throws.
			layoutRoot = (Grid)GetTemplateChild("LayoutRoot");
			pointerContainer = new Canvas();
			layoutRoot.Children.Add(pointerContainer);

			templateApplied = true;

			UpdateVisual();
		}

		/// <summary>
		/// Called when the pointer is updated in response to a change to one of its properties,
		/// or to a change to the properties of its Scale.
		/// </summary>
		protected override void UpdateVisual()
		{
			RadialScale scale = this.Scale;
			// The getters build the needle and hub from their templates on first access and cache
			// them. They run before the guard, so the elements exist even when layout is skipped.
			FrameworkElement pointer = this.Pointer;
			FrameworkElement hub = this.Hub;

			if (!templateApplied || scale == null)
			{
				return;
			}

			base.UpdateVisual();

			// The container is refilled only when it is empty. Template changes clear it, so both
			// elements are re-added together, needle first so the hub draws on top.
			if (pointerContainer.Children.Count == 0)
			{
				if (pointer != null)
				{
					pointerContainer.Children.Add(pointer);
				}

				if (hub != null)
				{
					pointerContainer.Children.Add(hub);
				}
			}

			// Determine angle and radius of the pointer's needle.
			double value = scale.GetBoundedValue(this.ActualValue);
			double angle = RadialExtensions.ToRadians(scale.GetAngle(value));
			double radius = scale.GetActualRadius(this) + this.ActualOffset;
			Point center = scale.GetActualCenterPoint(this);

			if (pointer != null)
			{
				// Stretch and rotate the needle.
				PointerStretch stretch = this.Stretch;
				// ActualWidth and ActualHeight are 0 until the needle's first layout pass. Until
				// then it is placed by its top-left corner with no stretch beyond the Max(1, ...)
				// floor.
				Point pointerCenter = new Point(pointer.ActualWidth / 2, pointer.ActualHeight / 2);
				Point pointerPosition = new Point
				{
					X = center.X - pointerCenter.X,
					Y = center.Y - pointerCenter.Y
				};

				// Stretches half the needle's width to the radius. A needle 40 px wide (centre 20)
				// on a radius of 100 gets factor 5. Max(1, ...) avoids dividing by zero before the
				// needle has been measured.
				double stretchFactor = radius / Math.Max(1, pointerCenter.X);
				RotateTransform rotateTransform = new RotateTransform
				{
					CenterX = pointerCenter.X,
					CenterY = pointerCenter.Y,
					Angle = -1 * RadialExtensions.ToDegrees(angle)
				};
				ScaleTransform scaleTransform = new ScaleTransform
				{
					CenterX = pointerCenter.X,
					CenterY = pointerCenter.Y,
					ScaleX = stretch != PointerStretch.None ? stretchFactor : 1,
					ScaleY = stretch == PointerStretch.Uniform ? stretchFactor : 1
				};
				// Scaling comes before rotation so the stretch runs along the needle's own length.
				// Reversing the order would stretch along the screen axes.
				TransformGroup transform = new TransformGroup();
				transform.Children.Add(scaleTransform);
				transform.Children.Add(rotateTransform);

				pointer.RenderTransform = transform;

				Canvas.SetLeft(pointer, pointerPosition.X);
				Canvas.SetTop(pointer, pointerPosition.Y);
			}

			// Position the hub.
			if (hub != null)
			{
				Point hubCenter = new Point(hub.ActualWidth / 2, hub.ActualHeight / 2);
				Point hubPosition = new Point
				{
					X = center.X - hubCenter.X,
					Y = center.Y - hubCenter.Y
				};

				Canvas.SetLeft(hub, hubPosition.X);
				Canvas.SetTop(hub, hubPosition.Y);
			}
		}
	}
}
