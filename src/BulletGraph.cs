/*
 * Draws a bullet-graph style linear gauge with two pointers: one follows the gauge's Value and one
 * follows its Target. When either pointer property changes, the old pointer's size handler is
 * removed and the new one's is added. A pointer template is swapped for the instance it creates.
 * When the template is applied, each pointer is bound one-way to the gauge's Scale, animation
 * flags, ColorStops and Value or Target, but only where the pointer has not set or bound that
 * property itself. Orientation changes and theme updates merge an orientation-specific resource
 * dictionary and reapply the template. Pointer resizes that change the remembered size call
 * RebuildActualsAndColorStops.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    public class BulletGraph : LinearGaugeBase
    {
        /// <summary>
        /// False while OnApplyTemplate is wiring up the pointers, and true once it has finished.
        /// </summary>
        bool templateApplied = false;
        /// <summary>
        /// One size shared by both pointers, so a resize is ignored when it matches the size last
        /// reported by either pointer; for example, if the value pointer becomes 20x10 and then the
        /// target pointer also becomes 20x10, only the first triggers a rebuild.
        /// </summary>
        Size lastInternalElementSize;

        /// <summary>
        /// Orientation defaults to Horizontal, both pointers default to null and Target defaults to
        /// 0.0. Target has no change callback, so it reaches the screen only through the target
        /// pointer's Value binding created in OnApplyTemplate.
        /// </summary>
        static BulletGraph()
        {
            OrientationProperty = DependencyProperty.Register(
                "Orientation", typeof(Orientation), typeof(BulletGraph),
                new PropertyMetadata(Orientation.Horizontal, OnOrientationChanged));
            
            ValuePointerProperty = DependencyProperty.Register(
                "ValuePointer", typeof(ILinearPointer), typeof(BulletGraph),
                new PropertyMetadata(null, OnValuePointerChanged));

            TargetPointerProperty = DependencyProperty.Register(
                "TargetPointer", typeof(ILinearPointer), typeof(BulletGraph),
                new PropertyMetadata(null, OnTargetPointerChanged));

            TargetProperty = DependencyProperty.Register(
                "Target", typeof(double), typeof(BulletGraph),
                new PropertyMetadata(0.0));

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(BulletGraph),
                new FrameworkPropertyMetadata(typeof(BulletGraph)));
        }

        public static readonly DependencyProperty OrientationProperty;
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        static void OnOrientationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((BulletGraph)o).OnOrientationChanged(
                (Orientation)e.OldValue, (Orientation)e.NewValue);
        }
        /// <summary>
        /// Switching orientation swaps in the style resources for the new orientation; see
        /// SetStyle.
        /// </summary>
        void OnOrientationChanged(Orientation oldValue, Orientation newValue)
        {
            SetStyle(newValue);
        }

        public static readonly DependencyProperty ValuePointerProperty;
        public ILinearPointer ValuePointer
        {
            get { return (ILinearPointer)GetValue(ValuePointerProperty); }
            set { SetValue(ValuePointerProperty, value); }
        }
        static void OnValuePointerChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((BulletGraph)o).OnValuePointerChanged(
                (ILinearPointer)e.OldValue, (ILinearPointer)e.NewValue);
        }
        /// <summary>
        /// The old pointer is detached first so that it can no longer trigger rebuilds. A template
        /// value is replaced by its created instance, and setting the property again re-enters this
        /// method with that instance. The return then stops the outer call from calling
        /// UpdateVisual a second time. A plain FrameworkElement pointer is subscribed to
        /// SizeChanged before the gauge redraws.
        /// </summary>
        void OnValuePointerChanged(ILinearPointer oldValue, ILinearPointer newValue)
        {
            if (oldValue != null && oldValue is FrameworkElement)
            {
                ((FrameworkElement)oldValue).SizeChanged -= new SizeChangedEventHandler(FrameworkElement_SizeChanged);
            }
            if (newValue is ILinearPointerTemplate)
            {
                // Promote instance to allow visual tree and dynamic animation
                ValuePointer = (ILinearPointer)((ILinearPointerTemplate)newValue).CreateInstance();
                return;
            }
            else if (newValue != null && newValue is FrameworkElement)
            {
                ((FrameworkElement)newValue).SizeChanged += new SizeChangedEventHandler(FrameworkElement_SizeChanged);
            }
            UpdateVisual();
        }
        
        public static readonly DependencyProperty TargetPointerProperty;
        public ILinearPointer TargetPointer
        {
            get { return (ILinearPointer)GetValue(TargetPointerProperty); }
            set { SetValue(TargetPointerProperty, value); }
        }
        static void OnTargetPointerChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((BulletGraph)o).OnTargetPointerChanged(
                (ILinearPointer)e.OldValue, (ILinearPointer)e.NewValue);
        }
        /// <summary>
        /// Mirrors OnValuePointerChanged for the target pointer: it detaches the old pointer,
        /// promotes a template to an instance through a re-entrant set, subscribes a
        /// FrameworkElement to SizeChanged, then redraws.
        /// </summary>
        void OnTargetPointerChanged(ILinearPointer oldValue, ILinearPointer newValue)
        {
            if (oldValue != null && oldValue is FrameworkElement)
            {
                ((FrameworkElement)oldValue).SizeChanged -= new SizeChangedEventHandler(FrameworkElement_SizeChanged);
            }
            if (newValue is ILinearPointerTemplate)
            {
                // Promote instance to allow visual tree and dynamic animation
                TargetPointer = (ILinearPointer)((ILinearPointerTemplate)newValue).CreateInstance();
                return;
            }
            else if (newValue != null && newValue is FrameworkElement)
            {
                ((FrameworkElement)newValue).SizeChanged += new SizeChangedEventHandler(FrameworkElement_SizeChanged);
            }
            UpdateVisual();
        }

        public static readonly DependencyProperty TargetProperty;
        public double Target
        {
            get { return (double)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        /// <summary>
        /// Both pointers are cast directly to LinearPointer, so a non-null pointer that is not a
        /// LinearPointer makes this throw InvalidCastException.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.templateApplied = false;

            // Update the scale of the pointers when they are not explicitly set
            LinearPointer valuePointer = (LinearPointer)ValuePointer;
            if (valuePointer != null)
            {
                // Each binding is created only when the pointer has neither a local value nor a
                // binding for that property, so settings made on the pointer itself win over the
                // gauge's.
                if (!valuePointer.IsPropertySetOrHasBinding(LinearPointer.ScaleProperty))
                    valuePointer.CreateBinding(LinearPointer.ScaleProperty, this, "Scale", BindingMode.OneWay);
                if (!valuePointer.IsPropertySetOrHasBinding(Pointer.EnableAnimationProperty))
                    valuePointer.CreateBinding(Pointer.EnableAnimationProperty, this, "EnableAnimation", BindingMode.OneWay);
                if (!valuePointer.IsPropertySetOrHasBinding(Pointer.EnableAnimationOnLoadProperty))
                    valuePointer.CreateBinding(Pointer.EnableAnimationOnLoadProperty, this, "EnableAnimationOnLoad", BindingMode.OneWay);
                if (!valuePointer.IsPropertySetOrHasBinding(Pointer.ColorStopsProperty))
                    valuePointer.CreateBinding(Pointer.ColorStopsProperty, this, "ColorStops", BindingMode.OneWay);
                if (!valuePointer.IsPropertySetOrHasBinding(Pointer.ValueProperty))
                    valuePointer.CreateBinding(Pointer.ValueProperty, this, "Value", BindingMode.OneWay);

                // Removing the handler before adding it keeps exactly one subscription, even
                // though OnValuePointerChanged may already have subscribed and the template can be
                // applied more than once.
                valuePointer.SizeChanged -= FrameworkElement_SizeChanged;
                valuePointer.SizeChanged += FrameworkElement_SizeChanged;
            }

            // Update the scale of the pointers when they are not explicitly set
            LinearPointer targetPointer = (LinearPointer)TargetPointer;
            if (targetPointer != null)
            {
                if (!targetPointer.IsPropertySetOrHasBinding(LinearPointer.ScaleProperty))
                    targetPointer.CreateBinding(LinearPointer.ScaleProperty, this, "Scale", BindingMode.OneWay);
                if (!targetPointer.IsPropertySetOrHasBinding(Pointer.EnableAnimationProperty))
                    targetPointer.CreateBinding(Pointer.EnableAnimationProperty, this, "EnableAnimation", BindingMode.OneWay);
                if (!targetPointer.IsPropertySetOrHasBinding(Pointer.EnableAnimationOnLoadProperty))
                    targetPointer.CreateBinding(Pointer.EnableAnimationOnLoadProperty, this, "EnableAnimationOnLoad", BindingMode.OneWay);
                if (!targetPointer.IsPropertySetOrHasBinding(Pointer.ColorStopsProperty))
                    targetPointer.CreateBinding(Pointer.ColorStopsProperty, this, "ColorStops", BindingMode.OneWay);
                // Unlike the value pointer, this pointer's Value is bound to the gauge's Target
                // property.
                if (!targetPointer.IsPropertySetOrHasBinding(Pointer.ValueProperty))
                    targetPointer.CreateBinding(Pointer.ValueProperty, this, "Target", BindingMode.OneWay);

                targetPointer.SizeChanged -= FrameworkElement_SizeChanged;
                targetPointer.SizeChanged += FrameworkElement_SizeChanged;
            }

            // The base template is applied only after the bindings exist, and the flag is set
            // before the final redraw so that the visuals are computed from the bound values.
            base.OnApplyTemplate();
            Licensing.VerifyLicense(this);

            this.templateApplied = true;
            this.UpdateVisual();
        }

        /// <summary>
        /// A theme change can replace resources, so the orientation style is merged again after the
        /// base has handled the theme.
        /// </summary>
        public override void OnThemeUpdated()
        {
            base.OnThemeUpdated();
            SetStyle(this.Orientation);
        }

        ColorStopCollection defaultColorStops;

        /// <summary>
        /// The scale is asked for a step size for the value pointer first and then for the target
        /// pointer, and the first non-zero result is used. If there is no scale, or both results
        /// are zero, the base default is used. Each pointer is cast to FrameworkElement by the
        /// foreach, and null entries pass through unchanged.
        /// </summary>
        protected override double GetDefaultStepSize(double minimum, double maximum)
        {
            LinearScale scale = this.Scale;
            if (scale != null)
            {
                foreach (FrameworkElement pointer in new[] { ValuePointer, TargetPointer })
                {
                    double stepSize = scale.GetStepSize(pointer, minimum, maximum, 1.0);
                    if (stepSize != 0)
                        return stepSize;
                }
            }
            return base.GetDefaultStepSize(minimum, maximum);
        }

        /// <summary>
        /// Looks up a resource keyed by "ComponentArt_BulletGraph_" plus the orientation name, for
        /// example ComponentArt_BulletGraph_Horizontal. If that resource is a ResourceDictionary,
        /// its entries are copied into a new dictionary that is appended to MergedDictionaries, and
        /// the template is reapplied. Earlier merged copies stay in place, but in WPF a dictionary
        /// merged later takes precedence. A missing key or a resource that is not a dictionary
        /// leaves everything unchanged.
        /// </summary>
        void SetStyle(Orientation orientation)
        {
            string styleName = "ComponentArt_BulletGraph_" + orientation.ToString();
            if (this.Resources.Contains(styleName))
            {
                var dict = this.Resources[styleName] as ResourceDictionary;
                if (dict != null)
                {
                    var mergedDictionary = new ResourceDictionary();
                    foreach (var key in dict.Keys)
                        mergedDictionary.Add(key, dict[key]);
                    this.Resources.MergedDictionaries.Add(mergedDictionary);
                    this.ApplyTemplate();
                }
            }
        }

        /// <summary>
        /// Only the item at index 0 of OldItems and of NewItems is unsubscribed or subscribed.
        /// </summary>
        void FrameworkElement_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null) ((FrameworkElement)e.OldItems[0]).SizeChanged -= new SizeChangedEventHandler(FrameworkElement_SizeChanged);
            if (e.NewItems != null) ((FrameworkElement)e.NewItems[0]).SizeChanged += new SizeChangedEventHandler(FrameworkElement_SizeChanged);
        }

        /// <summary>
        /// Shared by both pointers. A rebuild happens only when the reported size differs from
        /// lastInternalElementSize, which prevents repeated rebuilds when SizeChanged fires with an
        /// unchanged size.
        /// </summary>
        void FrameworkElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size newSize = e.NewSize;
            if (newSize != lastInternalElementSize)
            {
                lastInternalElementSize = newSize;
                RebuildActualsAndColorStops();
            }
        }
    }
}
