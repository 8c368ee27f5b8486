// Stand-in for Xamarin.Forms (not the real library): Binding, RelativeBindingSource, AppThemeBinding, value converters and Command.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource,
        OneTime
    }

    public enum RelativeBindingSourceMode
    {
        TemplatedParent,
        Self,
        FindAncestor,
        FindAncestorBindingContext
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        internal BindingBase()
        {
        }

        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }

        internal abstract BindingExpressionBase CreateExpression(BindableObject target, BindableProperty property);
    }

    public sealed class Binding : BindingBase
    {
        public static readonly object DoNothing = new object();
        string _path;

        public Binding()
        {
        }

        /// <summary>
        /// A null path is accepted here and binds to the source itself. Xamarin.Forms'
        /// Binding(string path, ...) constructor throws an ArgumentNullException for a null path
        /// and an ArgumentException for an empty or whitespace one.
        /// </summary>
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path
        {
            get => _path;
            set { _path = value; Parts = Parse(value); }
        }

        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
        internal string[] Parts { get; private set; } = new string[0];

        static string[] Parse(string path)
        {
            var parts = new List<string>();
            foreach (var raw in (path ?? "").Split('.'))
            {
                var p = raw.Trim();
                while (p.Length > 0)
                {
                    var i = p.IndexOf('[');
                    if (i < 0)
                    {
                        parts.Add(p);
                        break;
                    }
                    if (i > 0)
                    {
                        parts.Add(p.Substring(0, i));
                    }
                    var j = p.IndexOf(']', i);
                    parts.Add(p.Substring(i, j - i + 1));
                    p = p.Substring(j + 1);
                }
            }
            return parts.ToArray();
        }

        internal override BindingExpressionBase CreateExpression(BindableObject target, BindableProperty property) => new BindingExpression(this, target, property);
    }

    public sealed class RelativeBindingSource
    {
        /// <summary>
        /// A null ancestorType is accepted here with the FindAncestor modes and only fails later,
        /// with a NullReferenceException when an ancestor is tested against it. Xamarin.Forms
        /// throws an InvalidOperationException from this constructor instead.
        /// </summary>
        public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType = null, int ancestorLevel = 1)
        {
            Mode = mode;
            AncestorType = ancestorType;
            AncestorLevel = ancestorLevel;
        }

        public RelativeBindingSourceMode Mode { get; }
        public Type AncestorType { get; }
        public int AncestorLevel { get; }
    }

    internal abstract class BindingExpressionBase
    {
        internal readonly BindableObject Target;
        internal readonly BindableProperty Property;
        internal readonly BindingBase BindingBase;

        protected BindingExpressionBase(BindingBase binding, BindableObject target, BindableProperty property)
        {
            BindingBase = binding;
            Target = target;
            Property = property;
        }

        internal BindingMode Mode => BindingBase.Mode == BindingMode.Default ? Property.DefaultBindingMode : BindingBase.Mode;
        internal virtual bool UsesContext => false;
        internal abstract void Apply();

        internal virtual void Unapply()
        {
        }

        internal virtual void PushToSource(object value)
        {
        }

        protected void SetTarget(object value)
        {
            if (value == null && BindingBase.TargetNullValue != null)
            {
                value = BindingBase.TargetNullValue;
            }
            if (BindingBase.StringFormat != null && value != null)
            {
                value = string.Format(BindingBase.StringFormat, value);
            }
            if (BindableProperty.TryConvert(ref value, Property.ReturnType))
            {
                Target.SetValueFromBinding(Property, value);
            }
        }
    }

    internal sealed class BindingExpression : BindingExpressionBase
    {
        static readonly Dictionary<(Type, string), PropertyInfo> Props = new Dictionary<(Type, string), PropertyInfo>();
        readonly Binding _binding;
        readonly List<Action> _detach = new List<Action>();

        internal BindingExpression(Binding binding, BindableObject target, BindableProperty property) : base(binding, target, property)
        {
            _binding = binding;
        }

        internal override bool UsesContext => _binding.Source == null;

        internal override void Unapply() => Detach();

        void Detach()
        {
            foreach (var d in _detach.ToArray())
            {
                d();
            }
            _detach.Clear();
        }

        internal override void Apply()
        {
            Detach();
            var mode = Mode;
            var src = ResolveSource(mode != BindingMode.OneTime, out var ok);
            if (!ok)
            {
                return;
            }
            if (mode == BindingMode.OneWayToSource)
            {
                PushToSource(Target.GetValue(Property));
                return;
            }
            if (Walk(src, _binding.Parts.Length, mode != BindingMode.OneTime, out var value))
            {
                if (_binding.Converter != null)
                {
                    value = _binding.Converter.Convert(value, Property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
                    if (value == Binding.DoNothing)
                    {
                        return;
                    }
                }
                SetTarget(value);
            }
            else
            {
                var fallback = _binding.FallbackValue ?? Property.DefaultValue;
                if (BindableProperty.TryConvert(ref fallback, Property.ReturnType))
                {
                    Target.SetValueFromBinding(Property, fallback);
                }
            }
        }

        void SourceChanged()
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(Apply);
            }
            else
            {
                Apply();
            }
        }

        object ResolveSource(bool listen, out bool ok)
        {
            ok = true;
            var source = _binding.Source;
            if (source == null)
            {
                return Property == BindableObject.BindingContextProperty ? Target.InheritedContext : Target.BindingContext;
            }
            if (!(source is RelativeBindingSource r))
            {
                return source;
            }
            if (r.Mode == RelativeBindingSourceMode.Self)
            {
                return Target;
            }
            ok = false;
            // TemplatedParent is never resolved in this stub: Apply returns without touching the
            // target, not even to set FallbackValue. Xamarin.Forms binds to the control that owns
            // the applied ControlTemplate.
            if (!(Target is Element el) || r.Mode == RelativeBindingSourceMode.TemplatedParent)
            {
                return null;
            }
            if (listen)
            {
                for (var e = el; e != null; e = e.Parent)
                {
                    var cur = e;
                    EventHandler h = (s, a) => SourceChanged();
                    cur.ParentChangedInternal += h;
                    _detach.Add(() => cur.ParentChangedInternal -= h);
                    if (cur != el)
                    {
                        cur.BindingContextChanged += h;
                        _detach.Add(() => cur.BindingContextChanged -= h);
                    }
                }
            }
            var byContext = r.Mode == RelativeBindingSourceMode.FindAncestorBindingContext;
            var level = r.AncestorLevel < 1 ? 1 : r.AncestorLevel;
            object last = null;
            for (var e = el.Parent; e != null; e = e.Parent)
            {
                if (!byContext)
                {
                    if (r.AncestorType.IsInstanceOfType(e) && --level == 0)
                    {
                        ok = true;
                        return e;
                    }
                }
                else
                {
                    var bc = e.BindingContext;
                    if (bc != null && r.AncestorType.IsInstanceOfType(bc) && !ReferenceEquals(bc, last))
                    {
                        last = bc;
                        if (--level == 0)
                        {
                            ok = true;
                            return bc;
                        }
                    }
                }
            }
            return null;
        }

        bool Walk(object current, int count, bool listen, out object value)
        {
            value = current;
            for (var i = 0; i < count; i++)
            {
                if (value == null)
                {
                    return false;
                }
                var part = _binding.Parts[i];
                if (listen && value is INotifyPropertyChanged npc)
                {
                    var w = new WeakListener(this, npc, part);
                    _detach.Add(w.Unsubscribe);
                }
                if (!TryGetPart(value, part, out value))
                {
                    return false;
                }
            }
            return true;
        }

        internal static PropertyInfo FindProperty(Type type, string name)
        {
            lock (Props)
            {
                if (Props.TryGetValue((type, name), out var pi))
                {
                    return pi;
                }
                for (var t = type; t != null && pi == null; t = t.GetTypeInfo().BaseType)
                {
                    foreach (var p in t.GetTypeInfo().DeclaredProperties)
                    {
                        if (p.Name == name && p.GetIndexParameters().Length == 0 && !(p.GetMethod ?? p.SetMethod).IsStatic)
                        {
                            pi = p;
                            break;
                        }
                    }
                }
                if (pi == null)
                {
                    foreach (var itf in type.GetTypeInfo().ImplementedInterfaces)
                    {
                        pi = itf.GetRuntimeProperty(name);
                        if (pi != null)
                        {
                            break;
                        }
                    }
                }
                Props[(type, name)] = pi;
                return pi;
            }
        }

        static PropertyInfo FindIndexer(Type type, out Type argType)
        {
            argType = null;
            foreach (var p in type.GetRuntimeProperties())
            {
                var ps = p.GetIndexParameters();
                if (ps.Length == 1)
                {
                    argType = ps[0].ParameterType;
                    return p;
                }
            }
            return null;
        }

        internal static bool TryGetPart(object obj, string part, out object value)
        {
            value = null;
            try
            {
                if (part.StartsWith("["))
                {
                    var key = part.Substring(1, part.Length - 2).Trim();
                    if (obj is IList list && int.TryParse(key, out var idx))
                    {
                        if (idx < 0 || idx >= list.Count)
                        {
                            return false;
                        }
                        value = list[idx];
                        return true;
                    }
                    var ix = FindIndexer(obj.GetType(), out var at);
                    object k = key;
                    if (ix == null || !BindableProperty.TryConvert(ref k, at))
                    {
                        return false;
                    }
                    value = ix.GetValue(obj, new[] { k });
                    return true;
                }
                var pi = FindProperty(obj.GetType(), part);
                if (pi?.GetMethod == null)
                {
                    return false;
                }
                value = pi.GetValue(obj);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal override void PushToSource(object value)
        {
            var mode = Mode;
            var parts = _binding.Parts;
            if (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource || parts.Length == 0)
            {
                return;
            }
            var src = ResolveSource(false, out var ok);
            if (!ok || !Walk(src, parts.Length - 1, false, out var obj) || obj == null)
            {
                return;
            }
            var last = parts[parts.Length - 1];
            try
            {
                if (last.StartsWith("["))
                {
                    var key = last.Substring(1, last.Length - 2).Trim();
                    if (obj is IList list && int.TryParse(key, out var idx))
                    {
                        list[idx] = Back(value, typeof(object));
                        return;
                    }
                    var ix = FindIndexer(obj.GetType(), out var at);
                    object k = key;
                    if (ix?.SetMethod != null && BindableProperty.TryConvert(ref k, at))
                    {
                        var v = Back(value, ix.PropertyType);
                        if (v != Binding.DoNothing && BindableProperty.TryConvert(ref v, ix.PropertyType))
                        {
                            ix.SetValue(obj, v, new[] { k });
                        }
                    }
                    return;
                }
                var pi = FindProperty(obj.GetType(), last);
                if (pi?.SetMethod == null || !pi.SetMethod.IsPublic)
                {
                    return;
                }
                var nv = Back(value, pi.PropertyType);
                if (nv != Binding.DoNothing && BindableProperty.TryConvert(ref nv, pi.PropertyType))
                {
                    pi.SetValue(obj, nv);
                }
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        object Back(object value, Type type) => _binding.Converter == null ? value : _binding.Converter.ConvertBack(value, type, _binding.ConverterParameter, CultureInfo.CurrentUICulture);

        sealed class WeakListener
        {
            readonly WeakReference<BindingExpression> _expression;
            readonly INotifyPropertyChanged _source;
            readonly string _name;

            public WeakListener(BindingExpression expression, INotifyPropertyChanged source, string name)
            {
                _expression = new WeakReference<BindingExpression>(expression);
                _source = source;
                _name = name;
                source.PropertyChanged += OnChanged;
            }

            public void Unsubscribe() => _source.PropertyChanged -= OnChanged;

            void OnChanged(object sender, PropertyChangedEventArgs e)
            {
                if (!_expression.TryGetTarget(out var x))
                {
                    Unsubscribe();
                    return;
                }
                var n = e.PropertyName;
                if (string.IsNullOrEmpty(n) || n == _name || _name.StartsWith("[") && (n == "Item" || n.StartsWith("Item[")))
                {
                    x.SourceChanged();
                }
            }
        }
    }

    internal class AppThemeBinding : BindingBase
    {
        static readonly List<WeakReference<Expression>> Applied = new List<WeakReference<Expression>>();
        object _light, _dark, _default;
        bool _hasLight, _hasDark;

        public object Light
        {
            get => _light;
            set { _light = value; _hasLight = true; }
        }

        public object Dark
        {
            get => _dark;
            set { _dark = value; _hasDark = true; }
        }

        public object Default
        {
            get => _default;
            set => _default = value;
        }

        internal object GetValue()
        {
            var theme = Application.Current?.RequestedTheme ?? OSAppTheme.Light;
            if (theme == OSAppTheme.Dark)
            {
                return _hasDark ? _dark : _default;
            }
            return _hasLight ? _light : _default;
        }

        internal override BindingExpressionBase CreateExpression(BindableObject target, BindableProperty property) => new Expression(this, target, property);

        internal static void RefreshAll()
        {
            var list = new List<Expression>();
            lock (Applied)
            {
                Applied.RemoveAll(w => !w.TryGetTarget(out var x) || !x.Active);
                foreach (var w in Applied)
                {
                    if (w.TryGetTarget(out var x))
                    {
                        list.Add(x);
                    }
                }
            }
            foreach (var x in list)
            {
                x.Apply();
            }
        }

        sealed class Expression : BindingExpressionBase
        {
            internal bool Active;

            public Expression(AppThemeBinding binding, BindableObject target, BindableProperty property) : base(binding, target, property)
            {
            }

            internal override void Apply()
            {
                if (!Active)
                {
                    Active = true;
                    lock (Applied)
                    {
                        Applied.Add(new WeakReference<Expression>(this));
                    }
                }
                SetTarget(((AppThemeBinding)BindingBase).GetValue());
            }

            internal override void Unapply() => Active = false;
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action execute) : this(o => execute())
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute)
        {
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute())
        {
            if (execute == null || canExecute == null)
            {
                throw new ArgumentNullException(execute == null ? nameof(execute) : nameof(canExecute));
            }
        }

        /// <summary>
        /// Nothing in this stub raises CanExecuteChanged. Xamarin.Forms' Command raises it from
        /// ChangeCanExecute, which this class does not have.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => { if (IsValidParameter(o)) execute((T)o); })
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => { if (IsValidParameter(o)) execute((T)o); }, o => IsValidParameter(o) && canExecute((T)o))
        {
            if (execute == null || canExecute == null)
            {
                throw new ArgumentNullException(execute == null ? nameof(execute) : nameof(canExecute));
            }
        }

        static bool IsValidParameter(object o)
        {
            if (o != null)
            {
                return o is T;
            }
            var t = typeof(T);
            return Nullable.GetUnderlyingType(t) != null || !t.GetTypeInfo().IsValueType;
        }
    }
}
