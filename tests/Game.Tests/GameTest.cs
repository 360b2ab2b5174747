using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using StandIn;
using UnityEngine;
using Xunit;
using game;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Every test starts from a reset stand-in, the game's statics as they were at first use, and
    /// HOME and the data folders in a new temporary folder.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        static Dictionary<FieldInfo, object> _statics;
        protected readonly string Home;
        protected readonly List<string> Log = new List<string>();

        protected GameTest()
        {
            Driver.Reset();
            RestoreStatics();
            Home = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            foreach (var dir in new[] { ".config", ".local/share", "Documents" })
                Directory.CreateDirectory(Path.Combine(Home, dir));
            Environment.SetEnvironmentVariable("HOME", Home);
            foreach (var xdg in new[] { "XDG_CONFIG_HOME", "XDG_DATA_HOME", "XDG_DOCUMENTS_DIR" })
                Environment.SetEnvironmentVariable(xdg, null);
            Application.persistentDataPath = Path.Combine(Home, "persistent");
            Debug.Logged += (message, type) => Log.Add(message);
            Host.Scenes.Register();
        }

        /// <summary>Boots the game as the start does and runs until the main menu is up.</summary>
        protected void Boot(bool toMainMenu = false)
        {
            Driver.Boot(Host.Scenes.Logo, typeof(GameInitializer).Assembly);
            if (toMainMenu)
                Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "MainMenuScene", 30f));
        }

        /// <summary>Ends this run of the game and resets the stand-in and the statics; the files under Home stay.</summary>
        protected void Restart()
        {
            Driver.Reset();
            RestoreStatics();
            Host.Scenes.Register();
        }

        static IEnumerable<FieldInfo> GameStatics() => typeof(GameInitializer).Assembly.GetTypes()
            .Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly);

        static void RestoreStatics()
        {
            if (_statics == null)
            {
                _statics = new Dictionary<FieldInfo, object>();
                foreach (var f in GameStatics())
                {
                    RuntimeHelpers.RunClassConstructor(f.DeclaringType.TypeHandle);
                    _statics[f] = f.GetValue(null);
                    if (_statics[f] is System.Collections.IList l && !l.IsFixedSize) _contents[l] = l.Cast<object>().ToList();
                    if (_statics[f] is System.Collections.IDictionary d) _contents[d] = d.Keys.Cast<object>().Select(k => (k, d[k])).ToList();
                }
            }
            foreach (var kv in _statics) kv.Key.SetValue(null, kv.Value);
            // A list or dictionary held by a static gets back the contents it had at first use.
            foreach (var kv in _contents)
            {
                if (kv.Key is System.Collections.IList l) { l.Clear(); foreach (var item in (List<object>)kv.Value) l.Add(item); }
                if (kv.Key is System.Collections.IDictionary d) { d.Clear(); foreach (var (k, v) in (List<(object, object)>)kv.Value) d[k] = v; }
            }
        }
        static readonly Dictionary<object, object> _contents = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

        /// <summary>The game's folder under a HOME folder: its company folder, then company and product.</summary>
        protected string GameFolder(string root)
        {
            var vendor = Directory.GetDirectories(Path.Combine(Home, root)).Single(d => Directory.Exists(Path.Combine(d, Application.companyName)));
            return Path.Combine(vendor, Application.companyName, Application.productName);
        }

        /// <summary>A copy of Assets in the temporary folder, for a test that changes data files.</summary>
        protected string CopyAssets()
        {
            var source = Application.dataPath;
            var target = Path.Combine(Home, "Assets");
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var to = Path.Combine(target, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            Application.dataPath = target;
            return target;
        }

        public void Dispose()
        {
            Driver.Reset();
            Application.dataPath = null;
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
