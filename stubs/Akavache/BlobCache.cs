// Stand-in for Akavache (not served here): BlobCache.UserAccount, a typed object cache kept as JSON in a file
// in the phone's data folder ($DEVICE_DATA_DIR). Work happens when called; results arrive on the task pool.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Akavache
{
    public interface IBlobCache
    {
        IObservable<T> GetObject<T>(string key);
        IObservable<Unit> InsertObject<T>(string key, T value);
        IObservable<IEnumerable<T>> GetAllObjects<T>();
        IObservable<Unit> InsertAllObjects<T>(IDictionary<string, T> keyValuePairs);
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> InvalidateAll();
        IObservable<Unit> InvalidateAllObjects<T>();
    }

    public static class BlobCache
    {
        private static readonly Lazy<IBlobCache> _userAccount = new Lazy<IBlobCache>(() => new FileBlobCache("useraccount.json"));

        public static IBlobCache UserAccount => _userAccount.Value;
    }

    /// <summary>
    /// Holds every entry in memory and rewrites the whole JSON file after each change, where
    /// Akavache's persistent caches keep their entries in SQLite.
    /// </summary>
    internal sealed class FileBlobCache : IBlobCache
    {
        private sealed class Entry
        {
            public string Type { get; set; }
            public JToken Value { get; set; }
        }

        private readonly string _path;
        private readonly object _gate = new object();
        private readonly Dictionary<string, Entry> _entries;

        public FileBlobCache(string fileName)
        {
            var folder = Path.GetFullPath(Environment.GetEnvironmentVariable("DEVICE_DATA_DIR") ?? "device-data");
            Directory.CreateDirectory(folder);
            _path = Path.Combine(folder, fileName);
            _entries = File.Exists(_path)
                ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(_path),
                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) ?? new Dictionary<string, Entry>()
                : new Dictionary<string, Entry>();
        }

        public IObservable<T> GetObject<T>(string key) => Run(() =>
            _entries.TryGetValue(key, out var entry)
                ? entry.Value.ToObject<T>()
                : throw new KeyNotFoundException($"The given key '{key}' was not present in the cache."));

        /// <summary>
        /// Takes no absoluteExpiration argument, so entries never expire, unlike Akavache's
        /// InsertObject, which accepts an optional expiry.
        /// </summary>
        public IObservable<Unit> InsertObject<T>(string key, T value) =>
            Write(() => _entries[key] = ToEntry(value));

        public IObservable<IEnumerable<T>> GetAllObjects<T>() => Run(() =>
            (IEnumerable<T>)_entries.Values.Where(e => e.Type == TypeName<T>()).Select(e => e.Value.ToObject<T>()).ToList());

        public IObservable<Unit> InsertAllObjects<T>(IDictionary<string, T> keyValuePairs) => Write(() =>
        {
            foreach (var pair in keyValuePairs) _entries[pair.Key] = ToEntry(pair.Value);
        });

        public IObservable<Unit> Invalidate(string key) => Write(() => _entries.Remove(key));

        public IObservable<Unit> InvalidateAll() => Write(() => _entries.Clear());

        public IObservable<Unit> InvalidateAllObjects<T>() => Write(() =>
        {
            foreach (var key in _entries.Where(e => e.Value.Type == TypeName<T>()).Select(e => e.Key).ToList())
                _entries.Remove(key);
        });

        private static string TypeName<T>() => typeof(T).FullName;

        private static Entry ToEntry<T>(T value) =>
            new Entry { Type = TypeName<T>(), Value = value == null ? JValue.CreateNull() : JToken.FromObject(value) };

        private IObservable<Unit> Write(Action change) => Run(() =>
        {
            change();
            var temp = _path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(_entries, Formatting.Indented));
            File.Move(temp, _path, true);
            return Unit.Default;
        });

        // Does the work now, under the lock; each subscriber gets the outcome later, from a task-pool task
        // (so an unhandled error there ends up an unobserved task exception, not a crash).
        private IObservable<T> Run<T>(Func<T> work)
        {
            T result = default;
            Exception error = null;
            lock (_gate)
            {
                try { result = work(); }
                catch (Exception e) { error = e; }
            }
            return Observable.Create<T>(observer =>
            {
                Task.Run(() =>
                {
                    if (error != null) observer.OnError(error);
                    else
                    {
                        observer.OnNext(result);
                        observer.OnCompleted();
                    }
                });
                return Disposable.Empty;
            });
        }
    }
}
