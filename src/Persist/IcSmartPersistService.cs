/*
 * Keeps lists of IIcBase objects in three places: the CachedObjects dictionary, the phone's
 * transient application state, and a JSON file per list in an isolated-storage folder named by the
 * settings prefix plus the interface name. Initialize fills the dictionary from those files; loads
 * take the first place that holds a list, and adds, deletes and updates change the dictionary and
 * app state together. File contents are written only by PersistObject or PersistAll, which
 * serialize the whole cache entry. Loading, persisting and the start-up scan retry on any
 * exception until Settings.MaxAttemptsToAccessISF is exceeded.
 */
using BrideTia.WP7.Toolkit.Base;
using Microsoft.Phone.Shell;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;

namespace BrideTia.WP7.Toolkit.Persist
{
    /// <summary>
    /// Caches isolated storage objects for quick access and will auto save
    /// when user either navigates back or exits the app and the serialized
    /// app state has been set.
    /// </summary>
    public class IcSmartPersistService
    {
        /// <summary>
        /// True while AddObjectList, UpdateObject or PersistObjectInternal runs; each resets it in
        /// a finally block, so it also drops back to false after an exception.
        /// </summary>
        public bool IsSaving { get; private set; }
        /// <summary>
        /// Keyed by typeof(TInterface).Name without the settings prefix, whereas app state keys and
        /// folders use prefix plus that name; Initialize replaces the whole dictionary.
        /// </summary>
        public Dictionary<string, IcSmartPersistCacheModel> CachedObjects { get; private set; }
        public IcSmartPersistSettings Settings { get; private set; }

        #region Constructors

        public IcSmartPersistService()
        {
            CachedObjects = new Dictionary<string, IcSmartPersistCacheModel>();
            Settings = new IcSmartPersistSettings();
        }

        public IcSmartPersistService(IcSmartPersistSettings settings)
            : this()
        {
            // Runs after the parameterless constructor, so the empty cache is created and the
            // default settings are then replaced by the given ones.
            Settings = settings;
        }

        #endregion

        // Cached all isolated storage objects into dictionary
        public void Initialize()
        {
            // Fills only the in-memory dictionary from files; app state is not written here.
            CacheAllIsolatedStorageObjects();
        }

        public bool IsObjectPersisted<TInterface>(string fileName)
        {
            IDictionary<string, object> state = PhoneApplicationService.Current.State;
            string classKey = GetAppStateKey<TInterface>();

            // A list in app state counts as persisted even if nothing has been written to its file
            // yet; the file is checked only when the key is absent.
            bool isPersisted = state.ContainsKey(classKey);

            if (!isPersisted)
            {
                using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    string path = GetPath<TInterface>(fileName);
                    // GetPath creates an empty file when none exists, so only a file with content
                    // counts as saved.
                    using (var isfs = new IsolatedStorageFileStream(path, FileMode.Open, FileAccess.Read, isf))
                        isPersisted = isfs.Length > 0;
                }
            }

            return isPersisted;
        }

        public bool IsObjectCached<TInterface>()
        {
            bool result = false;

            if (CachedObjects.Count > 0)
            {
                string className = typeof(TInterface).Name;
                result = CachedObjects.ContainsKey(className);
            }

            return result;
        }

        #region Add Object

        /// <summary>
        /// Wraps obj in a one-item list and adds it incrementally, so it lands in front of the
        /// items already stored for TInterface.
        /// </summary>
        public bool AddObject<TModel, TInterface>(TInterface obj, string fileName, bool cacheOnly = false)
            where TModel : TInterface, new()
            where TInterface : IIcBase
        {
            try
            {
                var objList = new List<TInterface>() { obj };
                return AddObjectList<TModel, TInterface>(objList, true, fileName, cacheOnly);
            }
            catch (Exception)
            { throw; }
        }

        public bool AddObjectList<TModel, TInterface>(List<TInterface> obj, bool isIncremental, string fileName, bool cacheOnly = false)
            where TModel : TInterface, new()
            where TInterface : IIcBase
        {
            IsSaving = true;

            try
            {
                // New items go first and existing ones follow: stored [A, B] plus incremental [C]
                // becomes [C, A, B]. No duplicate check is made, so adding A again gives [A, A,
                // B]. Without isIncremental the given list replaces what was stored.
                var combine = new List<TInterface>(obj);

                // Passes cacheOnly through so a cache-only list never reads its file, and skips
                // the empty check so a first add to an empty store succeeds.
                if (isIncremental)
                {
                    // Load and add objects together
                    var source = LoadObjectListInternal<TModel, TInterface>(fileName, 0, cacheOnly, true);
                    combine.AddRange(source);
                }

                // Updates memory and app state only; the file changes on the next PersistObject or
                // PersistAll.
                AddOrUpdateCacheList<TModel, TInterface>(combine, fileName, cacheOnly);
                return true;
            }
            catch (Exception)
            { throw; }
            finally
            {
                IsSaving = false;
            }
        }

        #endregion

        #region Load Object

        /// <summary>
        /// With skipFileEmptyException false an empty result throws FileEmptyException; with the
        /// default true it comes back as an empty list.
        /// </summary>
        public List<TInterface> LoadObjectList<TModel, TInterface>(string fileName, bool cacheOnly = false, bool skipFileEmptyException = true)
            where TModel : TInterface, new()
            where TInterface : IIcBase
        {
            try
            {
                return LoadObjectListInternal<TModel, TInterface>(fileName, 0, cacheOnly, skipFileEmptyException);
            }
            catch (Exception)
            { throw; }
        }

        #endregion

        #region Delete Object

        public bool DeleteObject<TModel, TInterface>(TInterface obj, string fileName)
            where TModel : TInterface, new()
            where TInterface : IIcBase
        {
            try
            {
                // Loads from storage too, so a list not yet loaded into memory or app state keeps
                // its saved items.
                var objList = LoadObjectList<TModel, TInterface>(fileName, false);
                // Removes the first item that Equals obj; if none matches, the list is stored
                // again unchanged.
                objList.Remove(obj);
                // Rewrites non-incrementally with cacheOnly false, so the entry afterwards is
                // written by PersistAll even if it was cache-only before.
                return AddObjectList<TModel, TInterface>(objList, false, fileName, false);
            }
            catch (Exception)
            { throw; }
        }

        public bool DeleteObjectList<TInterface>(string fileName)
        {
            try
            {
                // Clears the list from memory, then app state, then storage.
                var state = PhoneApplicationService.Current.State;
                string appStateKey = GetAppStateKey<TInterface>();
                bool appStateKeyExists = state.ContainsKey(appStateKey);

                if (IsObjectCached<TInterface>())
                {
                    string className = typeof(TInterface).Name;
                    CachedObjects.Remove(className);
                }

                if (appStateKeyExists)
                {
                    state.Remove(appStateKey);
                }

                // GetPath creates the file when it is missing, so DeleteFile below has a file to
                // delete.
                string path = GetPath<TInterface>(fileName);

                IsolatedStorageFile.GetUserStoreForApplication().Dispose();
                using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    isf.DeleteFile(path);
                    return true;
                }
            }
            catch (Exception)
            { throw; }
        }

        #endregion

        public bool UpdateObject<TModel, TInterface>(Guid id, TInterface obj)
            where TModel : TInterface, new()
            where TInterface : IIcBase
        {
            bool updated = false;
            IsSaving = true;

            // Only the in-memory cache is searched; when TInterface is not cached the method
            // returns false and app state and the file stay as they are.
            bool cacheObjectIsSet = IsObjectCached<TInterface>();

            try
            {
                if (cacheObjectIsSet)
                {
                    var cacheObject = GetCacheObject<TModel, TInterface>();
                    var cachedList = (IList)cacheObject.Obj;
                    var objToChange = cachedList.Cast<TInterface>().FirstOrDefault(i => i.Id == id);
                    if (objToChange != null)
                    {
                        // GetCacheObject returns the stored model, so this assignment edits the
                        // cached list in place at the matched item's position; only the first item
                        // with that Id is replaced.
                        cachedList[cachedList.IndexOf(objToChange)] = obj;
                        updated = true;
                    }
                    // Runs even when no Id matched, which refreshes LastUpdate and points app
                    // state at the same list instance.
                    AddOrUpdateCacheList<TModel, TInterface>(cacheObject.Obj, cacheObject.FileName, cacheObject.CacheOnly);
                }

                return updated;
            }
            catch (Exception)
            { throw; }
            finally
            {
                IsSaving = false;
            }
        }

        #region Persist Object (Isolated Storage)

        public bool PersistObject<TModel, TInterface>(string fileName)
            where TModel : TInterface, new()
            where TInterface : IIcBase
        {
            try
            {
                return PersistObjectInternal<TModel, TInterface>(fileName);
            }
            catch (Exception)
            { throw; }
        }

        #endregion

        // Persists all cached app state to isolated storage
        public bool PersistAll()
        {
            try
            {
                if (CachedObjects.Count > 0)
                {
                    var type = typeof(IcSmartPersistService);
                    // PersistObjectInternal is generic and its type arguments are known only at
                    // run time from each entry's ClassType and InterfaceType, so it is found and
                    // closed by reflection.
                    var persistMethod = type.GetMethod("PersistObjectInternal", BindingFlags.Instance | BindingFlags.NonPublic);

                    // Cache-only entries are skipped.
                    var collection = CachedObjects.Values.Where(i => !i.CacheOnly).ToList();
                    foreach (var c in collection)
                    {
                        Type[] classArgs = new Type[] { c.ClassType, c.InterfaceType };
                        // MethodInfo.Invoke needs a value for every parameter, including the
                        // optional count, which starts at 0.
                        object[] invokeArgs = new object[] { c.FileName, 0 };
                        var classPersistMethod = persistMethod.MakeGenericMethod(classArgs);

                        classPersistMethod.Invoke(this, invokeArgs);
                    }

                    // True whenever anything is cached, even if every entry was cache-only and
                    // nothing was written.
                    return true;
                }

                return false;
            }
            catch (Exception)
            { throw; }
        }

        #region Load and Save Isolated Storage Setting

        public static T GetIsolatedStorageSettting<T>(string key)
        {
            T result = default(T);

            // Returns default(T) for a missing key; a stored value of another type makes the cast
            // throw InvalidCastException.
            if (IsolatedStorageSettings.ApplicationSettings.Contains(key))
            {
                result = (T)IsolatedStorageSettings.ApplicationSettings[key];
            }

            return result;
        }

        public static bool SaveIsolatedStorageSetting(string key, object value, bool checkIsPersisted = false)
        {
            bool isPersisted = true;

            // Adds a new key or overwrites an existing one in the ApplicationSettings dictionary.
            if (!IsolatedStorageSettings.ApplicationSettings.Contains(key))
            {
                IsolatedStorageSettings.ApplicationSettings.Add(key, value);
            }
            else
            {
                IsolatedStorageSettings.ApplicationSettings[key] = value;
            }
            // The check only reports whether the key is now present in ApplicationSettings.
            if (checkIsPersisted) isPersisted = IsIsolatedStorageSettingPersisted(key);
            return isPersisted;
        }

        public static bool IsIsolatedStorageSettingPersisted(string key)
        {
            return IsolatedStorageSettings.ApplicationSettings.Contains(key);
        }

        #endregion

        #region Private Methods

        // Generates path in storage with app state prefix
        private string GetPath<TInterface>(string fileName)
        {
            // For prefix P and interface IFoo the folder is PIFoo; fileName data becomes
            // data.json, data.json stays as is, and null or empty becomes IFoo.json, each combined
            // under that folder.
            using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                string path = string.Empty;
                Type type = typeof(TInterface);
                string classFolder = Settings.AppStatePrefix + type.Name;
                if (string.IsNullOrEmpty(fileName))
                {
                    path = type.Name + ".json";
                }
                else
                {
                    // Contains matches .json anywhere, so a name like a.json.bak is used without
                    // an added extension.
                    path = fileName.Contains(".json") ? fileName : fileName + ".json";
                }

                // Make sure that we have a parent folder
                if (!string.IsNullOrWhiteSpace(classFolder) && !isf.DirectoryExists(classFolder))
                    isf.CreateDirectory(classFolder);

                // Set new parent folder and path
                var relative = Path.Combine(classFolder, path);
                // Creating an empty file here lets later opens with FileMode.Open or
                // FileMode.Truncate succeed, and is why an empty file means nothing was saved.
                if (!isf.FileExists(relative))
                    isf.CreateFile(relative).Dispose(); // always create a file first if does not exist

                return relative;
            }
        }

        // Generates app state key
        private string GetAppStateKey<TInterface>()
        {
            Type type = typeof(TInterface);
            // Same string as the storage folder name built in GetPath.
            return Settings.AppStatePrefix + type.Name;
        }

        // Load object(isolated storage or app state) into list and pushes object into app state
        private List<TInterface> LoadObjectListInternal<TModel, TInterface>(string fileName, int count, bool cacheOnly, bool skipFileEmptyException)
            where TModel : TInterface, new()
            where TInterface : IIcBase
        {
            // Reads the in-memory cache first, then app state, then the file unless cacheOnly is
            // set; a file read also stores the list in app state but not in CachedObjects.
            try
            {
                var objList = new List<TInterface>();
                IDictionary<string, object> state = PhoneApplicationService.Current.State;
                string classKey = GetAppStateKey<TInterface>();
                bool appStateExists = state.ContainsKey(classKey);
                bool cacheObjectExists = IsObjectCached<TInterface>();

                if (cacheObjectExists)
                {
                    objList = GetObjectListCached<TModel, TInterface>();
                }
                else if (appStateExists) // if app state has been set, get object from state
                {
                    // A state value that is not an IList leaves the result empty.
                    var cachedObjects = state[classKey] as IList;
                    if (cachedObjects != null)
                        objList = cachedObjects.Cast<TInterface>().ToList(); // state contains TModel
                }
                else if (!cacheOnly) // not found in app state so get from isolated storage
                {
                    string path = GetPath<TInterface>(fileName);

                    IsolatedStorageFile.GetUserStoreForApplication().Dispose();
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    using (var isfs = new IsolatedStorageFileStream(path, FileMode.OpenOrCreate, isf))
                    using (var sr = new StreamReader(isfs))
                    {
                        string content = sr.ReadToEnd();

                        if (!string.IsNullOrWhiteSpace(content))
                        {
                            var cacheModel = IcJsonSerializer.Deserialize<IcSmartPersistCacheModel>(content);

                            string json = cacheModel.Obj.ToString();
                            objList = IcJsonSerializer.DeserializeList<TModel, TInterface>(json);
                            // Later loads that miss the in-memory cache now find the list in app
                            // state instead of reading the file again.
                            state[classKey] = objList;
                        }

                        sr.Close();
                        isfs.Close();
                    }
                }

                if (!skipFileEmptyException && objList.Count == 0)
                    throw new FileEmptyException();

                // Null items are dropped from every result, including cached ones, and the
                // returned list is a new one, so removing from it leaves the cache untouched.
                return objList.Where(i => i != null).ToList();
            }
            catch (FileEmptyException)
            {
                // Caught separately so an empty result is rethrown at once instead of being
                // retried by the general handler below.
                throw;
            }
            catch (Exception)
            {
                // count starts at 0 and a retry happens while count <= MaxAttemptsToAccessISF, so
                // with a maximum of 3 the load runs with counts 0 through 4, five attempts, before
                // the exception propagates.
                if (count <= Settings.MaxAttemptsToAccessISF)
                    return this.LoadObjectListInternal<TModel, TInterface>(fileName, ++count, cacheOnly, skipFileEmptyException);

                throw;
            }

        }

        // Add objects to app state and update cached app state list
        private void AddOrUpdateCacheList<TModel, TInterface>(object obj, string fileName, bool cacheOnly)
            where TModel : TInterface, new()
            where TInterface : IIcBase
        {
            try
            {
                string className = typeof(TInterface).Name;

                // LastUpdate is what the start-up scan compares when two files describe the same
                // interface.
                var model = new IcSmartPersistCacheModel()
                {
                    ClassType = typeof(TModel),
                    InterfaceType = typeof(TInterface),
                    Obj = obj,
                    FileName = fileName,
                    LastUpdate = DateTime.Now,
                    CacheOnly = cacheOnly
                };

                IDictionary<string, object> state = PhoneApplicationService.Current.State;
                string appStateKey = GetAppStateKey<TInterface>();
                // App state and the cache model hold the same list object, so later in-place edits
                // through either are seen by both.
                state[appStateKey] = obj;

                if (IsObjectCached<TInterface>()) CachedObjects[className] = model;
                else CachedObjects.Add(className, model);
            }
            catch (Exception)
            { throw; }
        }

        // Get list of objects from app state
        private List<TInterface> GetObjectListCached<TModel, TInterface>()
            where TModel : TInterface, new()
            where TInterface : IIcBase
        {
            var objectList = new List<TInterface>();
            string className = typeof(TInterface).Name;

            // Returns a fresh list, so callers adding to or removing from it do not change the
            // cached one.
            if (IsObjectCached<TInterface>())
            {
                var objList = (IList)CachedObjects[className].Obj;
                objectList = objList.Cast<TInterface>().ToList(); // state contains TModel, but using TInterface to reduce coupling
            }

            return objectList;
        }

        private IcSmartPersistCacheModel GetCacheObject<TModel, TInterface>()
            where TModel : TInterface, new()
            where TInterface : IIcBase
        {
            // When nothing is cached an empty model is returned.
            var cacheModel = new IcSmartPersistCacheModel();
            string className = typeof(TInterface).Name;

            if (IsObjectCached<TInterface>())
            {
                // The stored instance itself is returned, not a copy.
                cacheModel = CachedObjects[className];
            }

            return cacheModel;
        }

        private bool PersistObjectInternal<TModel, TInterface>(string fileName, int count = 0)
            where TModel : TInterface, new()
            where TInterface : IIcBase
        {
            try
            {
                IsSaving = true;
                // Nothing cached means nothing to write; the file keeps what it holds.
                if (!IsObjectCached<TInterface>())
                    return false;
                // GetPath makes sure the file exists, which FileMode.Truncate requires.
                string path = GetPath<TInterface>(fileName);
                var cacheModel = GetCacheObject<TModel, TInterface>();

                IsolatedStorageFile.GetUserStoreForApplication().Dispose();
                using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                using (var isfs = new IsolatedStorageFileStream(path, FileMode.Truncate, FileAccess.Write, isf))
                using (var sw = new StreamWriter(isfs))
                {
                    // The whole cache model is written, including both Type values, the file name
                    // and LastUpdate, which the start-up scan needs to rebuild the typed list.
                    var content = IcJsonSerializer.Serialize(cacheModel);
                    sw.Write(content);
                }

                return true;
            }
            catch (Exception)
            {
                // Same retry rule as loading: extra attempts until count passes
                // MaxAttemptsToAccessISF, then the exception is rethrown.
                if (count <= Settings.MaxAttemptsToAccessISF)
                    return this.PersistObjectInternal<TModel, TInterface>(fileName, ++count);

                throw;
            }
            finally
            {
                IsSaving = false;
            }
        }

        // Caches all isolated storage in app state root folder
        private void CacheAllIsolatedStorageObjects(int count = 0)
        {
            try
            {
                var dict = new Dictionary<string, IcSmartPersistCacheModel>();

                // Using a new IsolatedStorageFile as the dispose may happen after new IsolatedStorageFile is called below
                IsolatedStorageFile.GetUserStoreForApplication().Dispose();
                using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // For each directory/class matching the Settings.AppStatePrefix
                    var directories = isf.GetDirectoryNames(Settings.AppStatePrefix + "*").ToList();
                    foreach (var directory in directories)
                    {
                        string searchPattern = Path.Combine(directory, "*.*");
                        // Every file in the folder is read; empty files, such as those GetPath
                        // creates, are skipped below.
                        var files = isf.GetFileNames(searchPattern).ToList();
                        foreach (var file in files)
                        {
                            using (var isfs = new IsolatedStorageFileStream(Path.Combine(directory, file), FileMode.OpenOrCreate, isf))
                            using (var sr = new StreamReader(isfs))
                            {
                                string content = sr.ReadToEnd();

                                if (!string.IsNullOrWhiteSpace(content))
                                {
                                    var cacheModel = IcJsonSerializer.Deserialize<IcSmartPersistCacheModel>(content);
                                    // Obj holds raw JSON; it is parsed once into the typed list.
                                    var deserializeList = typeof(IcJsonSerializer).GetMethod("DeserializeList").MakeGenericMethod(cacheModel.ClassType, cacheModel.InterfaceType);
                                    cacheModel.Obj = deserializeList.Invoke(null, new object[] { cacheModel.Obj.ToString() });

                                    // Two files in one class folder share the interface name; the
                                    // newest one is cached.
                                    string name = cacheModel.InterfaceType.Name;
                                    if (!dict.ContainsKey(name) || dict[name].LastUpdate < cacheModel.LastUpdate)
                                        dict[name] = cacheModel;
                                }

                                sr.Close();
                                isfs.Close();
                            }
                        }
                    }

                    isf.Dispose();
                }

                // The cache is replaced only after the whole scan succeeds, so a failing attempt
                // leaves the previous dictionary in place.
                this.CachedObjects = dict;
            }
            catch (Exception)
            {
                // Retries with an incremented count and throws once count passes
                // MaxAttemptsToAccessISF.
                if (count <= Settings.MaxAttemptsToAccessISF)
                    this.CacheAllIsolatedStorageObjects(++count);
                else
                    throw;
            }
        }

        #endregion
    }
}
