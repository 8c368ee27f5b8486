// Stand-in for Xamarin.Forms (not the real library): ResourceDictionary, Style/Setter, triggers, behaviors, DataTemplate(Selector).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> _inner = new Dictionary<string, object>();
        ObservedCollection<ResourceDictionary> _merged;

        public ICollection<ResourceDictionary> MergedDictionaries => _merged ?? (_merged = new ObservedCollection<ResourceDictionary>(d => Changed(), d => Changed()));

        /// <summary>
        /// Source is a plain stored property here, and setting it loads nothing. In Xamarin.Forms
        /// the setter throws an InvalidOperationException because Source can only be set from XAML,
        /// where it loads the referenced dictionary.
        /// </summary>
        public Uri Source { get; set; }

        static void Changed() => BindableObject.RefreshAllDynamicResources();

        public void Add(string key, object value)
        {
            if (_inner.ContainsKey(key))
            {
                throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            }
            _inner.Add(key, value);
            Changed();
        }

        /// <summary>
        /// A style is stored through the indexer under its Class, or under its target type's full
        /// name when Class is null. A second style with the same key therefore replaces the first.
        /// Xamarin.Forms adds an implicit style under the type's full name with Add, which throws
        /// on a duplicate key. It keeps class styles in a separate list rather than under the bare
        /// class name.
        /// </summary>
        public void Add(Style style) => this[style.Class ?? style.TargetType.FullName] = style;

        public void Add(ResourceDictionary mergedResourceDictionary) => MergedDictionaries.Add(mergedResourceDictionary);

        public object this[string key]
        {
            get
            {
                if (TryGetValue(key, out var value))
                {
                    return value;
                }
                throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            }
            set
            {
                _inner[key] = value;
                Changed();
            }
        }

        public bool TryGetValue(string key, out object value)
        {
            if (_inner.TryGetValue(key, out value))
            {
                return true;
            }
            if (_merged != null)
            {
                for (var i = _merged.Count - 1; i >= 0; i--)
                {
                    if (_merged[i] != null && _merged[i].TryGetValue(key, out value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ContainsKey(string key) => _inner.ContainsKey(key);

        public bool Remove(string key)
        {
            var r = _inner.Remove(key);
            Changed();
            return r;
        }

        public void Clear()
        {
            _inner.Clear();
            Changed();
        }

        public ICollection<string> Keys => _inner.Keys;
        public ICollection<object> Values => _inner.Values;
        public int Count => _inner.Count;
        bool ICollection<KeyValuePair<string, object>>.IsReadOnly => false;
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_inner).Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)_inner).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal static bool TryFind(BindableObject start, string key, out object value)
        {
            for (var e = start as Element; e != null; e = e.Parent)
            {
                if (e is IResourcesProvider rp && rp.IsResourcesCreated && rp.Resources.TryGetValue(key, out value))
                {
                    return true;
                }
            }
            value = null;
            var app = Application.Current;
            return app != null && ((IResourcesProvider)app).IsResourcesCreated && app.Resources.TryGetValue(key, out value);
        }
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    public interface IAttachedObject
    {
        void AttachTo(BindableObject bindable);
        void DetachFrom(BindableObject bindable);
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        public string Class { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();
        public IList<Behavior> Behaviors { get; } = new List<Behavior>();

        internal void Apply(BindableObject bindable)
        {
            BasedOn?.Apply(bindable);
            foreach (var s in Setters)
            {
                bindable.SetValueFromStyle(s.Property, s.Value);
            }
            foreach (IAttachedObject a in Triggers.Cast<IAttachedObject>().Concat(Behaviors))
            {
                a.AttachTo(bindable);
            }
        }

        internal void Unapply(BindableObject bindable)
        {
            foreach (IAttachedObject a in Triggers.Cast<IAttachedObject>().Concat(Behaviors))
            {
                a.DetachFrom(bindable);
            }
            foreach (var s in Setters)
            {
                bindable.ClearStyleValue(s.Property);
            }
            BasedOn?.Unapply(bindable);
        }
    }

    public abstract class TriggerBase : BindableObject, IAttachedObject
    {
        sealed class Layer
        {
            public BindableObject.Slot Base;
            public readonly List<KeyValuePair<TriggerBase, object>> Stack = new List<KeyValuePair<TriggerBase, object>>();
        }

        static readonly ConditionalWeakTable<BindableObject, Dictionary<BindableProperty, Layer>> Layers = new ConditionalWeakTable<BindableObject, Dictionary<BindableProperty, Layer>>();
        readonly ConditionalWeakTable<BindableObject, object> _active = new ConditionalWeakTable<BindableObject, object>();

        internal TriggerBase(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public bool IsSealed { get; internal set; }

        void IAttachedObject.AttachTo(BindableObject bindable)
        {
            IsSealed = true;
            OnAttachedTo(bindable);
            Evaluate(bindable);
        }

        void IAttachedObject.DetachFrom(BindableObject bindable)
        {
            OnDetachingFrom(bindable);
            SetActive(bindable, false);
        }

        internal abstract void OnAttachedTo(BindableObject bindable);
        internal abstract void OnDetachingFrom(BindableObject bindable);
        internal abstract bool IsMatch(BindableObject bindable);

        internal void Evaluate(BindableObject bindable) => SetActive(bindable, IsMatch(bindable));

        void SetActive(BindableObject b, bool on)
        {
            var was = _active.TryGetValue(b, out _);
            if (on == was)
            {
                return;
            }
            if (on)
            {
                _active.Add(b, null);
            }
            else
            {
                _active.Remove(b);
            }
            var layers = Layers.GetOrCreateValue(b);
            foreach (var s in Setters)
            {
                if (!layers.TryGetValue(s.Property, out var l))
                {
                    layers[s.Property] = l = new Layer();
                }
                var removed = l.Stack.RemoveAll(x => x.Key == this);
                if (on)
                {
                    if (l.Stack.Count == 0)
                    {
                        l.Base = b.Snapshot(s.Property);
                    }
                    l.Stack.Add(new KeyValuePair<TriggerBase, object>(this, s.Value));
                    b.ApplySetterValue(s.Property, s.Value);
                }
                else if (removed > 0)
                {
                    if (l.Stack.Count > 0)
                    {
                        b.ApplySetterValue(s.Property, l.Stack[l.Stack.Count - 1].Value);
                    }
                    else
                    {
                        b.Restore(s.Property, l.Base);
                    }
                }
            }
        }

        internal static bool Matches(object bound, object value)
        {
            if (Equals(bound, value))
            {
                return true;
            }
            if (bound == null || value == null)
            {
                return false;
            }
            var v = value;
            if (BindableProperty.TryConvert(ref v, bound.GetType()) && Equals(bound, v))
            {
                return true;
            }
            return string.Equals(bound.ToString(), value.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }

    [ContentProperty("Setters")]
    public sealed class DataTrigger : TriggerBase
    {
        readonly BindableProperty _valueProperty;

        public DataTrigger(Type targetType) : base(targetType)
        {
            _valueProperty = BindableProperty.Create("DataTriggerValue", typeof(object), typeof(DataTrigger), null, propertyChanged: (b, o, n) => Evaluate(b));
        }

        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        internal override void OnAttachedTo(BindableObject bindable)
        {
            if (Binding != null)
            {
                bindable.SetBinding(_valueProperty, Binding);
            }
        }

        internal override void OnDetachingFrom(BindableObject bindable) => bindable.RemoveBinding(_valueProperty);

        internal override bool IsMatch(BindableObject bindable) => Matches(bindable.GetValue(_valueProperty), Value);
    }

    public abstract class Behavior : BindableObject, IAttachedObject
    {
        internal Behavior(Type associatedType)
        {
            AssociatedType = associatedType;
        }

        protected Type AssociatedType { get; }

        void IAttachedObject.AttachTo(BindableObject bindable) => OnAttachedTo(bindable);

        void IAttachedObject.DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);

        protected virtual void OnAttachedTo(BindableObject bindable)
        {
        }

        protected virtual void OnDetachingFrom(BindableObject bindable)
        {
        }
    }

    public class ElementTemplate
    {
        internal ElementTemplate()
        {
        }

        internal ElementTemplate(Type type) : this(() => Activator.CreateInstance(type))
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
        }

        internal ElementTemplate(Func<object> loadTemplate)
        {
            LoadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate));
        }

        public Func<object> LoadTemplate { get; set; }

        public object CreateContent()
        {
            if (LoadTemplate == null)
            {
                throw new InvalidOperationException("LoadTemplate should not be null");
            }
            var content = LoadTemplate();
            if (this is DataTemplate dt && content is BindableObject b)
            {
                foreach (var kv in dt.Values)
                {
                    b.SetValue(kv.Key, kv.Value);
                }
                foreach (var kv in dt.Bindings)
                {
                    b.SetBinding(kv.Key, kv.Value);
                }
            }
            return content;
        }
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate()
        {
        }

        public DataTemplate(Type type) : base(type)
        {
        }

        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate)
        {
        }

        public IDictionary<BindableProperty, BindingBase> Bindings { get; } = new Dictionary<BindableProperty, BindingBase>();
        public IDictionary<BindableProperty, object> Values { get; } = new Dictionary<BindableProperty, object>();

        internal static View CreateItemView(DataTemplate template, object item, BindableObject container)
        {
            while (template is DataTemplateSelector s)
            {
                template = s.SelectTemplate(item, container);
            }
            View view;
            if (template == null)
            {
                view = new Label { Text = item?.ToString() };
            }
            else
            {
                var content = template.CreateContent();
                view = content as View ?? throw new InvalidOperationException($"The DataTemplate's content must be a View (got {content?.GetType()}).");
            }
            view.BindingContext = item;
            return view;
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var t = OnSelectTemplate(item, container);
            if (t is DataTemplateSelector)
            {
                throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            }
            return t;
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }
}
