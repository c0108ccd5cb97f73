// Stand-in for the maker's cloud data service (working): values kept as JSON in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Acme.Cloud.DataService.Interfaces
{
    public interface IDataService
    {
        bool Has(string key);
        bool GetBool(string key);
        void SetBool(string key, bool value);
        int GetInt(string key);
        void SetInt(string key, int value);
        T GetObject<T>(string key);
        void SetObject<T>(string key, T value);
        void Delete(string key);
        void Save();
    }
}

namespace Acme.Cloud.DataService
{
    using Acme.Cloud.DataService.Interfaces;

    /// <summary>Reads the file when made; Save writes every value back to it.</summary>
    public class FileDataService : IDataService
    {
        private readonly string _path = Path.Combine(Application.persistentDataPath, "data.json");
        private readonly Dictionary<string, JToken> _values;

        public FileDataService()
        {
            _values = File.Exists(_path)
                ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(_path))
                : new Dictionary<string, JToken>();
        }

        public bool Has(string key) => _values.ContainsKey(key);
        public bool GetBool(string key) => GetObject<bool>(key);
        public void SetBool(string key, bool value) => SetObject(key, value);
        public int GetInt(string key) => GetObject<int>(key);
        public void SetInt(string key, int value) => SetObject(key, value);
        public T GetObject<T>(string key) => Has(key) ? _values[key].ToObject<T>() : default;
        public void SetObject<T>(string key, T value) => _values[key] = JToken.FromObject(value);
        public void Delete(string key) => _values.Remove(key);

        public void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(_path, JsonConvert.SerializeObject(_values));
        }
    }
}
