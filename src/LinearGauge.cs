/*
 * Shows a linear gauge and keeps its ranges, tick mark groups, annotation groups and pointers tied
 * to the gauge's own settings. Each of the four collection properties follows the same path.
 * Assigning a collection unhooks the old one's CollectionChanged handler, hooks the new one and
 * binds its items. Items added later are bound from the CollectionChanged handler. Binding links
 * Scale, ColorStops and, for pointers, Value and the animation flags one way to the gauge, unless
 * the item already has its own value. Pointer size changes share one last-seen size that decides
 * when actuals and color stops are rebuilt.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Specialized;
using System.Windows.Media.Animation;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// Represents a linear gauge.
    /// </summary>
    public class LinearGauge : LinearGaugeBase
    {
        /// <summary>
        /// Set to false at the start of OnApplyTemplate and to true only after the base template
        /// and licensing steps, just before UpdateVisual runs.
        /// </summary>
        private bool templateApplied;
        /// <summary>
        /// One size shared by every pointer: a SizeChanged event triggers a rebuild only when its
        /// new size differs from the last size seen from any pointer.
        /// </summary>
        private Size lastInternalElementSize;

        private ColorStopCollection defaultColorStops;
        /// <summary>
        /// Empty collections made in the constructor. OnApplyTemplate compares the current property
        /// values with these references, so the same instances must be kept for the gauge's
        /// lifetime.
        /// </summary>
        private LinearRangeCollection defaultRanges;
        private LinearTickMarkCollection defaultTickMarks;
        private LinearAnnotationCollection defaultAnnotations;
        private LinearPointerCollection defaultPointers;

        #region Dependency Properties

        #region Orientation Dependency Property

        /// <summary>
        /// Defaults to Horizontal. Each change reapplies the matching orientation style through
        /// SetStyle.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation",
            typeof(Orientation),
            typeof(LinearGauge),
            new PropertyMetadata(Orientation.Horizontal, OnOrientationChanged));

        private static void OnOrientationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearGauge g = (LinearGauge)o;
            g.OnOrientationChanged((Orientation)e.OldValue, (Orientation)e.NewValue);
        }

        #endregion

        #region Ranges Dependency Property

        /// <summary>
        /// The metadata default is null. The constructor assigns a default collection, and
        /// OnApplyTemplate may briefly clear the value back to null before assigning it again.
        /// </summary>
        public static readonly DependencyProperty RangesProperty = DependencyProperty.Register(
            "Ranges",
            typeof(LinearRangeCollection),
            typeof(LinearGauge),
            new PropertyMetadata(null, OnRangesChanged));

        private static void OnRangesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearGauge g = (LinearGauge)o;
            g.OnRangesChanged((LinearRangeCollection)e.OldValue, (LinearRangeCollection)e.NewValue);
        }

        #endregion

        #region TickMarks Dependency Property

        public static readonly DependencyProperty TickMarksProperty = DependencyProperty.Register(
            "TickMarks",
            typeof(LinearTickMarkCollection),
            typeof(LinearGauge),
            new PropertyMetadata(null, OnTickMarksChanged));

        private static void OnTickMarksChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearGauge g = (LinearGauge)o;
            g.OnTickMarksChanged((LinearTickMarkCollection)e.OldValue, (LinearTickMarkCollection)e.NewValue);
        }

        #endregion

        #region Annotations Dependency Property

        public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register(
            "Annotations",
            typeof(LinearAnnotationCollection),
            typeof(LinearGauge),
            new PropertyMetadata(null, OnAnnotationsChanged));

        private static void OnAnnotationsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearGauge g = (LinearGauge)o;
            g.OnAnnotationsChanged((LinearAnnotationCollection)e.OldValue, (LinearAnnotationCollection)e.NewValue);
        }

        #endregion

        #region Pointers Dependency Property

        public static readonly DependencyProperty PointersProperty = DependencyProperty.Register(
            "Pointers",
            typeof(LinearPointerCollection),
            typeof(LinearGauge),
            new PropertyMetadata(null, OnPointersChanged));

        private static void OnPointersChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LinearGauge g = (LinearGauge)o;
            g.OnPointersChanged((LinearPointerCollection)e.OldValue, (LinearPointerCollection)e.NewValue);
        }

        #endregion

        #endregion
        
        #region Constructor

        /// <summary>
        /// Makes WPF look up the default theme style keyed by the LinearGauge type rather than by
        /// the base class.
        /// </summary>
        static LinearGauge()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LinearGauge),
                new FrameworkPropertyMetadata(typeof(LinearGauge)));
        }

        /// <summary>
        /// Initializes a new instance of the LinearGauge class.
        /// </summary>
        public LinearGauge()
        {
            // Each assignment below runs the matching property-changed handler, so every default
            // collection has its CollectionChanged handler attached from construction.
            defaultRanges = new LinearRangeCollection();
            defaultTickMarks = new LinearTickMarkCollection();
            defaultAnnotations = new LinearAnnotationCollection();
            defaultPointers = new LinearPointerCollection();
            
            Ranges = defaultRanges;
            TickMarks = defaultTickMarks;
            Annotations = defaultAnnotations;
            Pointers = defaultPointers;
        }

        #endregion
        
        #region Public Properties
        #region Orientation Property

        /// <summary>
        /// Gets or sets the gauge orientation.
        /// </summary>
        /// <value>
        /// An Orientation enumeration. The default value is Horizontal.
        /// </value>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Performs additional processing when the orientation changes.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        void OnOrientationChanged(Orientation oldValue, Orientation newValue)
        {
           
            SetStyle(newValue);
        }
        #endregion

        #region Ranges Property

        /// <summary>
        /// Gets or sets the collection of LinearRanges in the gauge.
        /// </summary>
        /// <value>
        /// A collection of LinearRanges. The default is an empty collection.
        /// </value>
        public LinearRangeCollection Ranges
        {
            get { return (LinearRangeCollection)GetValue(RangesProperty); }
            set { SetValue(RangesProperty, value); }
        }

        /// <summary>
        /// Performs additional processing when the ranges change.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        void OnRangesChanged(LinearRangeCollection oldValue, LinearRangeCollection newValue)
        {
            // Detaching the old collection stops its later adds and removes from reaching this
            // gauge. Attaching the new one binds any items it already holds, so a collection
            // filled before assignment is wired the same way as one filled afterwards.
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnRangesChanged);
            }

            if (newValue != null)
            {
                newValue.CollectionChanged += new NotifyCollectionChangedEventHandler(OnRangesChanged);
                BindRanges(newValue);
            }
        }

        void OnRangesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Force a "refresh" of the collection
            Ranges = Ranges;
            
            // Removal events carry no NewItems, so only additions reach the binding step, using
            // the item in NewItems[0].
            if (e.NewItems != null)
            {
                BindRange((LinearRange)e.NewItems[0]);
            }
        }

        void BindRanges(LinearRangeCollection ranges)
        {
            foreach (LinearRange range in ranges)
            {
                BindRange(range);
            }
        }

        /// <summary>
        /// Fills in a range's scale and color stops from the gauge. A value the range already has
        /// set or bound is left in place.
        /// </summary>
        void BindRange(LinearRange range)
        {
            if (range.IsPropertySetOrHasBinding(LinearRange.ScaleProperty) == false)
            {
                range.CreateBinding(LinearRange.ScaleProperty, this, "Scale", BindingMode.OneWay);
            }

            // ColorStops is rebound in two cases: when the range has none set, or when it holds a
            // collection flagged IsDefault. So a default collection on the range gives way to the
            // gauge's ColorStops, while any other explicit collection is kept.
            if (range.IsPropertySetOrHasBinding(Range.ColorStopsProperty) == false || (range.ColorStops != null && range.ColorStops.IsDefault))
            {
                range.CreateBinding(Range.ColorStopsProperty, this, "ColorStops", BindingMode.OneWay);
            }            
        }

        #endregion
                
        #region TickMarks Property

        /// <summary>
        /// Gets or sets the collection of LinearTickMarkGroups in the gauge.
        /// </summary>
        /// <value>
        /// A collection of LinearTickMarkGroups. The default is an empty collection.
        /// </value>
        public LinearTickMarkCollection TickMarks
        {
            get { return (LinearTickMarkCollection)GetValue(TickMarksProperty); }
            set { SetValue(TickMarksProperty, value); }
        }

        /// <summary>
        /// Performs additional processing when the tick marks change.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        void OnTickMarksChanged(LinearTickMarkCollection oldValue, LinearTickMarkCollection newValue)
        {
            // Follows the same detach, attach and bind sequence as the ranges, applied to tick
            // mark groups.
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnTickMarksChanged);
            }

            if (newValue != null)
            {
                newValue.CollectionChanged += new NotifyCollectionChangedEventHandler(OnTickMarksChanged);
                BindTickMarks(newValue);
            }
        }

        void OnTickMarksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Force a "refresh" of the collection
            TickMarks = TickMarks;

            if (e.NewItems != null)
            {
                BindTickMarkGroup((LinearTickMarkGroup)e.NewItems[0]);
            }
        }

        void BindTickMarks(LinearTickMarkCollection tickmarks)
        {
            foreach (LinearTickMarkGroup tickmarkGroup in tickmarks)
            {
                BindTickMarkGroup(tickmarkGroup);
            }
        }

        /// <summary>
        /// Follows the same rules as BindRange: Scale is bound only when unset, and ColorStops is
        /// bound when unset or when it holds an IsDefault collection.
        /// </summary>
        void BindTickMarkGroup(LinearTickMarkGroup tickmarkGroup)
        {
            if (tickmarkGroup.IsPropertySetOrHasBinding(LinearTickMarkGroup.ScaleProperty) == false)
            {
                tickmarkGroup.CreateBinding(LinearTickMarkGroup.ScaleProperty, this, "Scale", BindingMode.OneWay);
            }

            if (tickmarkGroup.IsPropertySetOrHasBinding(TickMarkGroup.ColorStopsProperty) == false || (tickmarkGroup.ColorStops != null && tickmarkGroup.ColorStops.IsDefault))
            {
                tickmarkGroup.CreateBinding(TickMarkGroup.ColorStopsProperty, this, "ColorStops", BindingMode.OneWay);
            }
        }

        #endregion
                
        #region Annotations Property

        /// <summary>
        /// Gets or sets the collection of LinearAnnotationGroups in the gauge.
        /// </summary>
        /// <value>
        /// A collection of LinearAnnotationGroups. The default is an empty collection.
        /// </value>
        public LinearAnnotationCollection Annotations
        {
            get { return (LinearAnnotationCollection)GetValue(AnnotationsProperty); }
            set { SetValue(AnnotationsProperty, value); }
        }

        /// <summary>
        /// Performs additional processing when the annotations change.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        void OnAnnotationsChanged(LinearAnnotationCollection oldValue, LinearAnnotationCollection newValue)
        {
            // Follows the same detach, attach and bind sequence as the ranges, applied to
            // annotation groups.
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnAnnotationsChanged);
            }

            if (newValue != null)
            {
                newValue.CollectionChanged += new NotifyCollectionChangedEventHandler(OnAnnotationsChanged);
                BindAnnotations(newValue);
            }
        }

        void OnAnnotationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Force a "refresh" of the collection
            Annotations = Annotations;

            if (e.NewItems != null)
            {
                BindAnnotationGroup((LinearAnnotationGroup)e.NewItems[0]);
            }
        }

        void BindAnnotations(LinearAnnotationCollection annotations)
        {
            foreach (LinearAnnotationGroup annotationGroup in annotations)
            {
                BindAnnotationGroup(annotationGroup);
            }
        }

        /// <summary>
        /// Follows the same Scale and ColorStops rules as BindRange, using the AnnotationGroup
        /// property identifiers.
        /// </summary>
        void BindAnnotationGroup(LinearAnnotationGroup annotationGroup)
        {
            if (annotationGroup.IsPropertySetOrHasBinding(LinearAnnotationGroup.ScaleProperty) == false)
            {
                annotationGroup.CreateBinding(LinearAnnotationGroup.ScaleProperty, this, "Scale", BindingMode.OneWay);
            }

            if (annotationGroup.IsPropertySetOrHasBinding(AnnotationGroup.ColorStopsProperty) == false || (annotationGroup.ColorStops != null && annotationGroup.ColorStops.IsDefault))
            {
                annotationGroup.CreateBinding(AnnotationGroup.ColorStopsProperty, this, "ColorStops", BindingMode.OneWay);
            }
        }

        #endregion
                
        #region Pointers Property

        /// <summary>
        /// Gets or sets the collection of LinearPointers in the gauge.
        /// </summary>
        /// <value>
        /// A collection of LinearPointers. The default is an empty collection.
        /// </value>
        public LinearPointerCollection Pointers
        {
            get { return (LinearPointerCollection)GetValue(PointersProperty); }
            set { SetValue(PointersProperty, value); }
        }

        /// <summary>
        /// Performs additional processing when the pointers change.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        void OnPointersChanged(LinearPointerCollection oldValue, LinearPointerCollection newValue)
        {
            // Besides the CollectionChanged handler, every pointer in the old collection also
            // drops its SizeChanged subscription, so pointers that are no longer shown stop
            // triggering rebuilds.
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnPointersChanged);

                foreach (LinearPointer pointer in oldValue)
                {
                    pointer.SizeChanged -= new SizeChangedEventHandler(FrameworkElement_SizeChanged);
                }
            }

            if (newValue != null)
            {
                newValue.CollectionChanged += new NotifyCollectionChangedEventHandler(OnPointersChanged);
                BindPointers(newValue);
            }
        }

        void OnPointersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            
            // Force a "refresh" of the collection
            Pointers = Pointers;

            // A removed pointer's SizeChanged handler is detached here. Pointers in a collection
            // replaced wholesale are handled by the other OnPointersChanged overload instead.
            if (e.OldItems != null)
            {
                ((LinearPointer)e.OldItems[0]).SizeChanged -= new SizeChangedEventHandler(FrameworkElement_SizeChanged);
            }

            if (e.NewItems != null)
            {
                BindPointer((LinearPointer)e.NewItems[0]);
            }
        }

        void BindPointers(LinearPointerCollection pointers)
        {
            foreach (LinearPointer pointer in pointers)
            {
                BindPointer(pointer);
            }
        }

        /// <summary>
        /// Binds Scale, EnableAnimation, EnableAnimationOnLoad and Value one way to the gauge when
        /// the pointer has no value of its own. ColorStops uses the same IsDefault exception as the
        /// ranges. The pointer's SizeChanged event is then subscribed.
        /// </summary>
        void BindPointer(LinearPointer pointer)
        {
            if (pointer.IsPropertySetOrHasBinding(LinearPointer.ScaleProperty) == false)
            {
                pointer.CreateBinding(LinearPointer.ScaleProperty, this, "Scale", BindingMode.OneWay);
            }

            if (pointer.IsPropertySetOrHasBinding(Pointer.EnableAnimationProperty) == false)
            {
                pointer.CreateBinding(Pointer.EnableAnimationProperty, this, "EnableAnimation", BindingMode.OneWay);
            }

            if (pointer.IsPropertySetOrHasBinding(Pointer.EnableAnimationOnLoadProperty) == false)
            {
                pointer.CreateBinding(Pointer.EnableAnimationOnLoadProperty, this, "EnableAnimationOnLoad", BindingMode.OneWay);
            }

            if (pointer.IsPropertySetOrHasBinding(Pointer.ValueProperty) == false)
            {
                pointer.CreateBinding(Pointer.ValueProperty, this, "Value", BindingMode.OneWay);
            }

            if (pointer.IsPropertySetOrHasBinding(Pointer.ColorStopsProperty) == false || (pointer.ColorStops != null && pointer.ColorStops.IsDefault))
            {
                pointer.CreateBinding(Pointer.ColorStopsProperty, this, "ColorStops", BindingMode.OneWay);
            }
            
            // Removing before adding keeps exactly one subscription when a pointer is bound more
            // than once, for example when OnApplyTemplate reassigns the default collection.
            pointer.SizeChanged -= new SizeChangedEventHandler(FrameworkElement_SizeChanged);
            pointer.SizeChanged += new SizeChangedEventHandler(FrameworkElement_SizeChanged);
        }
        #endregion
        #endregion

        #region Public Methods
        /// <summary>
        /// Applies the control template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            templateApplied = false;

            // When Ranges still holds the empty default, ClearValue sets it back to null. That
            // fires OnRangesChanged(default, null), which unhooks the handler, and the check below
            // reassigns the default, which hooks it again and rebinds. A user-supplied collection,
            // or a default that already has items, passes through unchanged. An explicit null is
            // replaced by the default.
            if (Ranges == defaultRanges && defaultRanges.Count == 0)
            {
                ClearValue(RangesProperty);
            }
            if (Ranges == null)
            {
                Ranges = defaultRanges;
            }

            if (TickMarks == defaultTickMarks && defaultTickMarks.Count == 0)
            {
                ClearValue(TickMarksProperty);
            }
            if (TickMarks == null)
            {
                TickMarks = defaultTickMarks;
            }

            if (Annotations == defaultAnnotations && defaultAnnotations.Count == 0)
            {
                ClearValue(AnnotationsProperty);
            }
            if (Annotations == null)
            {
                Annotations = defaultAnnotations;
            }

            if (Pointers == defaultPointers && defaultPointers.Count == 0)
            {
                ClearValue(PointersProperty);
            }
            if (Pointers == null)
            {
                Pointers = defaultPointers;
            }

            // Runs after all four collections are set to non-null values, so work done by the base
            // template sees populated properties.
            base.OnApplyTemplate();

            Licensing.VerifyLicense(this);
            
            templateApplied = true;

            // UpdateVisual is called only after templateApplied is true, so it draws against the
            // applied template.
            UpdateVisual();
        }

        public override void OnThemeUpdated()
        {
            base.OnThemeUpdated();

            // Reapplies the orientation style after a theme change. Without this step, the style
            // resources for the current orientation would not be merged again.
            SetStyle(Orientation);
        }

        /// <summary>
        /// Returns the first nonzero step size that the scale reports for any pointer, in
        /// collection order. For example, if pointer A gives 0 and pointer B gives 0.5, the result
        /// is 0.5. With no scale, no pointers, or all results zero, the base class decides.
        /// </summary>
        protected override double GetDefaultStepSize(double minimum, double maximum)
        {
            LinearScale scale = this.Scale;
            LinearPointerCollection pointers = Pointers;
            if (scale != null && pointers != null)
            {
                foreach (LinearPointer pointer in pointers)
                {
                    double stepSize = scale.GetStepSize(pointer, minimum, maximum, 1.0);
                    if (stepSize != 0) return stepSize;
                }
            }

            return base.GetDefaultStepSize(minimum, maximum);
        }

        #endregion

        #region Private Methods

        private void SetStyle(Orientation orientation)
        {
            // Builds the resource key from the enum name, for example
            // "ComponentArt_LinearGauge_Horizontal" or "ComponentArt_LinearGauge_Vertical".
            // Nothing happens if the key is missing or its value is not a ResourceDictionary.
            String styleName = "ComponentArt_LinearGauge_" + orientation.ToString();
            if (Resources.Contains(styleName))
            {
                ResourceDictionary styleDictionary = Resources[styleName] as ResourceDictionary;
                if (styleDictionary != null)
                {
                    ResourceDictionary resourcesDictionary = new ResourceDictionary();
                    foreach (Object key in styleDictionary.Keys)
                    {
                        resourcesDictionary.Add(key, styleDictionary[key]);
                    }
                    // Adds the entries, copied into a new dictionary, as a merged dictionary. WPF
                    // searches merged dictionaries from the last added to the first, so these
                    // entries override any with the same key merged earlier.
                    Resources.MergedDictionaries.Add(resourcesDictionary);
                    // Reapplying the template lets template parts pick up the newly merged
                    // resources.
                    ApplyTemplate();
                }
            }
        }

        #endregion

        #region Event Forwarders

        /// <summary>
        /// Moves the SizeChanged subscription from NewItems[0] and OldItems[0] of a collection
        /// change. The items are treated as plain FrameworkElements.
        /// </summary>
        private void FrameworkElement_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                ((FrameworkElement)e.OldItems[0]).SizeChanged -= FrameworkElement_SizeChanged;
            }
            if (e.NewItems != null)
            {
                ((FrameworkElement)e.NewItems[0]).SizeChanged += FrameworkElement_SizeChanged;
            }
        }

        private void FrameworkElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size newSize = e.NewSize;
            // Both the comparison and the update of the shared size happen here. For example, if
            // two pointers both report 20x40 in turn, only the first one causes
            // RebuildActualsAndColorStops.
            if (newSize != lastInternalElementSize)
            {
                lastInternalElementSize = newSize;
                RebuildActualsAndColorStops();
            }
        }
        #endregion
    }
}
