// Stand-in for the MAUI platform members the client calls (SecureStorage, Launcher, Browser, Application, Window):
// MAUI has no Linux implementation. Secure storage is a file under the client's data folder; Launcher and Browser
// log what they would open; Application.Quit asks the host to stop.
using System.Text.Json;

namespace Microsoft.Maui.Storage
{
    public interface ISecureStorage
    {
        Task<string?> GetAsync(string key);
        Task SetAsync(string key, string value);
        bool Remove(string key);
        void RemoveAll();
    }

    public static class SecureStorage
    {
        /// <summary>The same folder as the client's GlobalConfigs.DataFolder.</summary>
        public static string FilePath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CYTAVAN", "data", "securestorage.json");

        public static ISecureStorage Default { get; } = new FileSecureStorage();

        private sealed class FileSecureStorage : ISecureStorage
        {
            private static readonly object Lock = new();

            private static Dictionary<string, string> Read() => File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new()
                : new();

            private static void Write(Dictionary<string, string> values)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }

            public Task<string?> GetAsync(string key)
            {
                lock (Lock) return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
            }

            public Task SetAsync(string key, string value)
            {
                lock (Lock) { var values = Read(); values[key] = value; Write(values); }
                return Task.CompletedTask;
            }

            public bool Remove(string key)
            {
                lock (Lock) { var values = Read(); var removed = values.Remove(key); Write(values); return removed; }
            }

            public void RemoveAll()
            {
                lock (Lock) Write(new());
            }
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class Launcher
    {
        public static Task<bool> OpenAsync(string uri)
        {
            Console.WriteLine($"Launcher would open: {uri}");
            return Task.FromResult(true);
        }
    }

    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri)
        {
            Console.WriteLine($"Browser would open: {uri}");
            return Task.FromResult(true);
        }
    }
}

namespace Microsoft.Maui.Controls
{
    public class Window
    {
        public string Title { get; set; } = "CYTAVAN";
    }

    public class Application
    {
        public static Application? Current { get; set; } = new();

        public List<Window> Windows { get; } = [new Window()];

        /// <summary>Set by the host: what Quit does (stop the host).</summary>
        public Action? QuitRequested { get; set; }

        public void Quit()
        {
            Console.WriteLine("Application quit requested.");
            QuitRequested?.Invoke();
        }
    }
}
