// Stand-in for Xamarin.Forms (not the real library): BindableProperty, BindableObject (values, bindings, dynamic resources, binding context).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);

        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode, ValidateValueDelegate validateValue,
            BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging, CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator, bool isReadOnly)
        {
            PropertyName = propertyName;
            ReturnType = returnType;
            DeclaringType = declaringType;
            if (defaultValue == null && returnType.GetTypeInfo().IsValueType && Nullable.GetUnderlyingType(returnType) == null)
            {
                defaultValue = Activator.CreateInstance(returnType);
            }
            else if (defaultValue != null && !TryConvert(ref defaultValue, returnType))
            {
                throw new ArgumentException($"Default value of {propertyName} does not match {returnType}");
            }
            DefaultValue = defaultValue;
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            ValidateValue = validateValue;
            PropertyChanged = propertyChanged;
            PropertyChanging = propertyChanging;
            CoerceValue = coerceValue;
            DefaultValueCreator = defaultValueCreator;
            IsReadOnly = isReadOnly;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; }
        internal ValidateValueDelegate ValidateValue { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }
        internal BindingPropertyChangingDelegate PropertyChanging { get; }
        internal CoerceValueDelegate CoerceValue { get; }
        internal CreateDefaultValueDelegate DefaultValueCreator { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false);

        public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode = BindingMode.OneWayToSource,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true));

        public override string ToString() => DeclaringType?.Name + "." + PropertyName;

        internal static bool TryConvert(ref object value, Type type)
        {
            if (type == null || type == typeof(object))
            {
                return true;
            }
            var u = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                return !u.GetTypeInfo().IsValueType || u != type;
            }
            if (u.IsInstanceOfType(value))
            {
                return true;
            }
            try
            {
                if (u == typeof(string))
                {
                    value = value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
                    return true;
                }
                // Strings are parsed here into enums, colours, brushes, thicknesses, grid lengths,
                // layout options and other types, so SetValue with "Red" on a Color property
                // succeeds in this stub. In Xamarin.Forms that parsing belongs to the XAML type
                // converters, and SetValue with such a string throws an ArgumentException.
                if (value is string s)
                {
                    return TryParse(s.Trim(), u, ref value);
                }
                if (u.GetTypeInfo().IsEnum)
                {
                    value = Enum.ToObject(u, value);
                    return true;
                }
                if (value is Color c && typeof(Brush).IsAssignableFrom(u) && u.IsAssignableFrom(typeof(SolidColorBrush)))
                {
                    value = new SolidColorBrush(c);
                    return true;
                }
                var op = FindImplicit(value.GetType(), u);
                if (op != null)
                {
                    value = op.Invoke(null, new[] { value });
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(u))
                {
                    value = Convert.ChangeType(value, u, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        static MethodInfo FindImplicit(Type from, Type to)
        {
            foreach (var t in new[] { to, from })
            {
                foreach (var m in t.GetRuntimeMethods())
                {
                    if (m.IsStatic && m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType))
                    {
                        var p = m.GetParameters();
                        if (p.Length == 1 && p[0].ParameterType.IsAssignableFrom(from))
                        {
                            return m;
                        }
                    }
                }
            }
            return null;
        }

        static double[] Numbers(string s) => s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();

        static bool TryParse(string s, Type u, ref object value)
        {
            object r = null;
            if (u.GetTypeInfo().IsEnum)
            {
                r = Enum.Parse(u, s.Replace("|", ","), true);
            }
            else if (u == typeof(bool))
            {
                r = bool.Parse(s);
            }
            else if (u == typeof(double) && Enum.TryParse(s, out NamedSize ns))
            {
                r = Device.GetNamedSize(ns, typeof(Label));
            }
            else if (u == typeof(Color))
            {
                r = s.StartsWith("#") ? Color.FromHex(s) : typeof(Color).GetRuntimeField(s)?.GetValue(null) ?? Color.Default;
            }
            else if (typeof(Brush).IsAssignableFrom(u))
            {
                object c = s;
                if (!TryParse(s, typeof(Color), ref c))
                {
                    return false;
                }
                r = new SolidColorBrush((Color)c);
            }
            else if (u == typeof(Thickness))
            {
                var n = Numbers(s);
                r = n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            else if (u == typeof(CornerRadius))
            {
                var n = Numbers(s);
                r = n.Length == 1 ? new CornerRadius(n[0]) : new CornerRadius(n[0], n[1], n[2], n[3]);
            }
            else if (u == typeof(GridLength))
            {
                if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase))
                {
                    r = GridLength.Auto;
                }
                else if (s.EndsWith("*"))
                {
                    r = new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                }
                else
                {
                    r = new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
                }
            }
            else if (u == typeof(LayoutOptions))
            {
                r = typeof(LayoutOptions).GetRuntimeField(s.Replace("LayoutOptions.", ""))?.GetValue(null);
            }
            else if (u == typeof(Rectangle))
            {
                var n = Numbers(s);
                r = new Rectangle(n[0], n[1], n[2], n[3]);
            }
            else if (u == typeof(Point))
            {
                var n = Numbers(s);
                r = new Point(n[0], n[1]);
            }
            else if (u == typeof(Size))
            {
                var n = Numbers(s);
                r = new Size(n[0], n[1]);
            }
            else if (u == typeof(Keyboard))
            {
                r = typeof(Keyboard).GetRuntimeProperty(s)?.GetValue(null);
            }
            else if (u == typeof(Easing))
            {
                r = typeof(Easing).GetRuntimeField(s.Replace("Easing.", ""))?.GetValue(null);
            }
            else if (u == typeof(IItemsLayout))
            {
                var p = s.Split(',');
                var span = p.Length > 1 ? int.Parse(p[1].Trim()) : 1;
                r = p[0] == "HorizontalList" ? LinearItemsLayout.Horizontal : p[0] == "VerticalList" ? LinearItemsLayout.Vertical
                    : p[0] == "HorizontalGrid" ? new GridItemsLayout(span, ItemsLayoutOrientation.Horizontal)
                    : p[0] == "VerticalGrid" ? new GridItemsLayout(span, ItemsLayoutOrientation.Vertical) : null;
            }
            else if (u == typeof(TimeSpan))
            {
                r = TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            }
            else if (u == typeof(Type))
            {
                r = Type.GetType(s);
            }
            else if (typeof(IConvertible).IsAssignableFrom(u))
            {
                r = Convert.ChangeType(s, u, CultureInfo.InvariantCulture);
            }
            else
            {
                var op = FindImplicit(typeof(string), u);
                r = op?.Invoke(null, new object[] { s });
            }
            if (r == null)
            {
                return false;
            }
            value = r;
            return true;
        }
    }

    public sealed class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty property)
        {
            BindableProperty = property;
        }

        public BindableProperty BindableProperty { get; }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        internal sealed class Slot
        {
            public object Value;
            public bool IsSet;
            public bool FromStyle;
            public BindingExpressionBase Binding;
            public string DynamicKey;
        }

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        internal object InheritedContext;

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null);

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        Slot GetSlot(BindableProperty p, bool create)
        {
            if (!_slots.TryGetValue(p, out var s) && create)
            {
                s = new Slot { Value = p.DefaultValueCreator != null ? p.DefaultValueCreator(this) : p.DefaultValue };
                _slots[p] = s;
            }
            return s;
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }
            var s = GetSlot(property, property.DefaultValueCreator != null);
            if (property == BindingContextProperty && (s == null || !s.IsSet))
            {
                return InheritedContext;
            }
            return s == null ? property.DefaultValue : s.Value;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (property.IsReadOnly)
            {
                throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            }
            SetLocal(property, value);
        }

        public void SetValue(BindablePropertyKey propertyKey, object value) => SetLocal(propertyKey.BindableProperty, value);

        void SetLocal(BindableProperty property, object value)
        {
            var s = GetSlot(property, true);
            if (s.Binding != null)
            {
                var mode = s.Binding.Mode;
                if (mode == BindingMode.OneWay || mode == BindingMode.OneTime)
                {
                    RemoveBinding(property);
                }
            }
            s.DynamicKey = null;
            s.FromStyle = false;
            SetValueCore(property, value, true, false);
        }

        /// <summary>
        /// A read-only property is cleared here like any other, whereas Xamarin.Forms throws an
        /// InvalidOperationException when ClearValue is given a read-only property.
        /// </summary>
        public void ClearValue(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s == null)
            {
                return;
            }
            RemoveBinding(property);
            s.DynamicKey = null;
            SetValueCore(property, property.DefaultValueCreator != null ? property.DefaultValueCreator(this) : property.DefaultValue, false, false);
        }

        internal void SetValueFromBinding(BindableProperty property, object value) => SetValueCore(property, value, true, true);

        internal void SetValueFromStyle(BindableProperty property, object value)
        {
            var s = GetSlot(property, true);
            if (s.IsSet && !s.FromStyle)
            {
                return;
            }
            ApplySetterValue(property, value);
            s.FromStyle = true;
        }

        internal void ApplySetterValue(BindableProperty property, object value)
        {
            if (value is BindingBase b)
            {
                SetBinding(property, b);
            }
            else if (value is Internals.DynamicResource d)
            {
                SetDynamicResource(property, d.Key);
            }
            else
            {
                RemoveBinding(property);
                GetSlot(property, true).DynamicKey = null;
                SetValueCore(property, value, true, false);
            }
        }

        internal void ClearStyleValue(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s != null && s.FromStyle)
            {
                RemoveBinding(property);
                s.DynamicKey = null;
                s.FromStyle = false;
                SetValueCore(property, property.DefaultValue, false, false);
            }
        }

        internal void SetValueCore(BindableProperty property, object value, bool isSet, bool fromBinding)
        {
            if (!BindableProperty.TryConvert(ref value, property.ReturnType))
            {
                throw new ArgumentException($"Value of type {value?.GetType()} cannot be converted to {property.ReturnType} ({property})");
            }
            if (property.ValidateValue != null && !property.ValidateValue(this, value))
            {
                throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            }
            if (property.CoerceValue != null)
            {
                value = property.CoerceValue(this, value);
            }
            var s = GetSlot(property, true);
            var old = GetValue(property);
            var wasSet = s.IsSet;
            var same = property == BindingContextProperty ? ReferenceEquals(old, value) : Equals(old, value);
            if (!same)
            {
                property.PropertyChanging?.Invoke(this, old, value);
                OnPropertyChanging(property.PropertyName);
            }
            s.Value = value;
            s.IsSet = isSet || s.Binding != null;
            if (property == BindingContextProperty)
            {
                if (!same || wasSet != s.IsSet)
                {
                    ContextChanged();
                }
                return;
            }
            if (!same)
            {
                property.PropertyChanged?.Invoke(this, old, value);
                OnPropertyChanged(property.PropertyName);
                if (!fromBinding && s.Binding != null)
                {
                    s.Binding.PushToSource(value);
                }
            }
        }

        void ContextChanged()
        {
            ApplyBindings(false);
            OnPropertyChanged(nameof(BindingContext));
            OnBindingContextChanged();
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (ReferenceEquals(bindable.InheritedContext, value))
            {
                return;
            }
            bindable.InheritedContext = value;
            var s = bindable.GetSlot(BindingContextProperty, false);
            if (s != null && s.IsSet)
            {
                s.Binding?.Apply();
                return;
            }
            bindable.ContextChanged();
        }

        protected void ApplyBindings() => ApplyBindings(false);

        void ApplyBindings(bool contextOnly)
        {
            foreach (var kv in _slots.ToArray())
            {
                if (kv.Key != BindingContextProperty && kv.Value.Binding != null && kv.Value.Binding.UsesContext)
                {
                    kv.Value.Binding.Apply();
                }
            }
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null || binding == null)
            {
                throw new ArgumentNullException(binding == null ? nameof(binding) : nameof(targetProperty));
            }
            RemoveBinding(targetProperty);
            var s = GetSlot(targetProperty, true);
            s.DynamicKey = null;
            s.FromStyle = false;
            if (targetProperty == BindingContextProperty && !s.IsSet)
            {
                s.Value = InheritedContext;
            }
            s.IsSet = true;
            s.Binding = binding.CreateExpression(this, targetProperty);
            s.Binding.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s?.Binding != null)
            {
                var b = s.Binding;
                s.Binding = null;
                b.Unapply();
            }
        }

        internal Slot Snapshot(BindableProperty p)
        {
            var s = GetSlot(p, false);
            return s == null ? null : new Slot { Value = s.Value, IsSet = s.IsSet, FromStyle = s.FromStyle, Binding = s.Binding, DynamicKey = s.DynamicKey };
        }

        internal void Restore(BindableProperty p, Slot snap)
        {
            RemoveBinding(p);
            var s = GetSlot(p, true);
            s.DynamicKey = null;
            if (snap == null)
            {
                ClearValue(p);
                return;
            }
            if (snap.Binding != null)
            {
                SetBinding(p, snap.Binding.BindingBase);
            }
            else if (snap.DynamicKey != null)
            {
                SetDynamicResource(p, snap.DynamicKey);
            }
            else
            {
                SetValueCore(p, snap.Value, snap.IsSet, false);
                s.FromStyle = snap.FromStyle;
            }
        }

        /// <summary>
        /// A null or empty key is accepted here, whereas Xamarin.Forms throws an
        /// ArgumentNullException for it.
        /// </summary>
        public void SetDynamicResource(BindableProperty property, string key)
        {
            RemoveBinding(property);
            var s = GetSlot(property, true);
            s.DynamicKey = key;
            s.FromStyle = false;
            s.IsSet = true;
            lock (DynamicTargets)
            {
                DynamicTargets.Add(new WeakReference<BindableObject>(this));
            }
            ResolveDynamic(property, s);
        }

        void ResolveDynamic(BindableProperty p, Slot s)
        {
            if (s.DynamicKey != null && ResourceDictionary.TryFind(this, s.DynamicKey, out var v))
            {
                var key = s.DynamicKey;
                SetValueCore(p, v, true, false);
                s.DynamicKey = key;
            }
        }

        internal bool HasDynamicResources => _slots.Values.Any(s => s.DynamicKey != null);

        internal void ReapplyDynamicResources()
        {
            foreach (var kv in _slots.ToArray())
            {
                ResolveDynamic(kv.Key, kv.Value);
            }
        }

        static readonly List<WeakReference<BindableObject>> DynamicTargets = new List<WeakReference<BindableObject>>();

        internal static void RefreshAllDynamicResources()
        {
            List<BindableObject> alive = new List<BindableObject>();
            lock (DynamicTargets)
            {
                DynamicTargets.RemoveAll(w => !w.TryGetTarget(out var t) || !t.HasDynamicResources);
                foreach (var w in DynamicTargets)
                {
                    if (w.TryGetTarget(out var t) && !alive.Contains(t))
                    {
                        alive.Add(t);
                    }
                }
            }
            foreach (var t in alive)
            {
                t.ReapplyDynamicResources();
            }
        }

        protected void UnapplyBindings()
        {
            foreach (var kv in _slots.ToArray())
            {
                kv.Value.Binding?.Unapply();
            }
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));

        public static void SetAppThemeColor(this BindableObject self, BindableProperty targetProperty, Color light, Color dark)
            => self.SetBinding(targetProperty, new AppThemeBinding { Light = light, Dark = dark });

        public static void SetOnAppTheme<T>(this BindableObject self, BindableProperty targetProperty, T light, T dark)
            => self.SetBinding(targetProperty, new AppThemeBinding { Light = light, Dark = dark });
    }
}
