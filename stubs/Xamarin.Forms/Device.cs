// Stand-in for Xamarin.Forms (not the real library): Device (main thread, timers, platform), DependencyService, Easing and animations (completing at once).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Internals
{
    public interface IPlatformServices
    {
        void BeginInvokeOnMainThread(Action action);
        void StartTimer(TimeSpan interval, Func<bool> callback);
    }
}

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        public static IPlatformServices PlatformServices { get; set; }
        public static string RuntimePlatform { get; internal set; } = Android;
        public static TargetIdiom Idiom { get; internal set; } = TargetIdiom.Phone;
        internal static IReadOnlyList<string> Flags { get; private set; } = new string[0];

        public static bool IsInvokeRequired => PlatformServices != null && SynchronizationContext.Current == null && Thread.CurrentThread.IsThreadPoolThread;

        public static void SetFlags(IReadOnlyList<string> flags) => Flags = flags;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (PlatformServices != null)
            {
                PlatformServices.BeginInvokeOnMainThread(action);
                return;
            }
            Post(SynchronizationContext.Current, action);
        }

        static void Post(SynchronizationContext context, Action action)
        {
            if (context != null)
            {
                context.Post(s => action(), null);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Unlike Xamarin.Forms, which always hands the timer to the platform, this stub falls back
        /// to a System.Threading.Timer when no PlatformServices are set. Each tick is posted to the
        /// context captured at start, or run inline on a pool thread if there is none.
        /// </summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (PlatformServices != null)
            {
                PlatformServices.StartTimer(interval, callback);
                return;
            }
            var context = SynchronizationContext.Current;
            Timer timer = null;
            timer = new Timer(s => Post(context, () =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        public static double GetNamedSize(NamedSize size, Type targetElementType) => GetNamedSize(size, targetElementType, false);

        /// <summary>
        /// Unlike Xamarin.Forms, which asks the platform for a size, this stub returns fixed
        /// numbers and ignores targetElementType and useOldSizes. Any unlisted NamedSize gives 14.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }
    }

    public enum DependencyFetchTarget
    {
        GlobalInstance
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        internal Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly object Lock = new object();
        static readonly List<Type> Types = new List<Type>();
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
        static bool _scanned;

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (Lock)
            {
                Scan();
                var target = typeof(T);
                if (fetchTarget == DependencyFetchTarget.GlobalInstance && Instances.TryGetValue(target, out var instance))
                {
                    return (T)instance;
                }
                var impl = Types.LastOrDefault(t => t == target) ?? Types.LastOrDefault(t => target.IsAssignableFrom(t));
                if (impl == null)
                {
                    var single = Instances.Values.LastOrDefault(v => v is T);
                    return (T)single;
                }
                var created = (T)Activator.CreateInstance(impl);
                if (fetchTarget == DependencyFetchTarget.GlobalInstance)
                {
                    Instances[target] = created;
                }
                return created;
            }
        }

        public static void Register<T>() where T : class => Register<T, T>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (Lock)
            {
                Types.Remove(typeof(TImpl));
                Types.Add(typeof(TImpl));
                Instances.Remove(typeof(T));
            }
        }

        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (Lock)
            {
                Instances[typeof(T)] = instance;
            }
        }

        static void Scan()
        {
            if (_scanned)
            {
                return;
            }
            _scanned = true;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    foreach (var a in assembly.GetCustomAttributes<DependencyAttribute>())
                    {
                        if (!Types.Contains(a.Implementor))
                        {
                            Types.Insert(0, a.Implementor);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }

    public class Easing
    {
        readonly Func<double, double> _easingFunc;

        public Easing(Func<double, double> easingFunc)
        {
            _easingFunc = easingFunc ?? throw new ArgumentNullException(nameof(easingFunc));
        }

        public static implicit operator Easing(Func<double, double> func) => new Easing(func);

        public static readonly Easing Linear = new Easing(x => x);
        public static readonly Easing CubicIn = new Easing(x => x * x * x);
        public static readonly Easing CubicInOut = new Easing(x => x < 0.5f ? Math.Pow(x * 2.0f, 3.0f) / 2.0f : (Math.Pow((x - 1) * 2.0f, 3.0f) + 2.0f) / 2.0f);
    }

    public class Animation : IEnumerable<Animation>
    {
        readonly List<Animation> _children = new List<Animation>();
        readonly Action<double> _step;
        readonly double _start, _end;
        readonly Action _finished;

        public Animation()
        {
        }

        public Animation(Action<double> callback, double start = 0.0f, double end = 1.0f, Easing easing = null, Action finished = null)
        {
            _step = callback;
            _start = start;
            _end = end;
            _finished = finished;
        }

        /// <summary>
        /// Unlike Xamarin.Forms, the stub ignores beginAt and finishAt. Every child simply runs
        /// with its parent, at its end value.
        /// </summary>
        public void Add(double beginAt, double finishAt, Animation animation) => _children.Add(animation);

        public Animation Insert(double beginAt, double finishAt, Animation animation)
        {
            Add(beginAt, finishAt, animation);
            return this;
        }

        internal void Run()
        {
            _step?.Invoke(_end);
            foreach (var c in _children)
            {
                c.Run();
            }
            _finished?.Invoke();
        }

        /// <summary>
        /// Unlike Xamarin.Forms, which steps the callback over length milliseconds, this stub runs
        /// synchronously before returning. Each step gets its end value once, and finished is
        /// called with (_end, false). The rate, length, easing and repeat arguments are ignored.
        /// </summary>
        public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            Run();
            finished?.Invoke(_end, false);
        }

        public IEnumerator<Animation> GetEnumerator() => _children.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class ViewExtensions
    {
        static Task<bool> Done() => Task.FromResult(false);

        /// <summary>
        /// Unlike Xamarin.Forms, this stub sets Opacity at once, ignoring length and easing. It
        /// returns an already completed false, the value the library gives for an animation that
        /// was not cancelled.
        /// </summary>
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null)
        {
            view.Opacity = opacity;
            return Done();
        }
    }
}
