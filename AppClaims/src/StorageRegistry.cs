/*
 * Keeps one process-wide table of stores keyed by integer id, reached through a lazily created
 * instance. Register requires each preference base, secure name and id to be used only once. It
 * checks them in that order and throws on the first clash, then hands off to RegisterUnchecked,
 * which appends to both name lists and binds the id. Reset clears all three collections, so the
 * names and ids can be registered again.
 */
namespace App.Claims
{
    internal sealed class StorageRegistry
    {
        private static StorageRegistry instance;
        /// <summary>
        /// The two name lists and the id map are filled together by RegisterUnchecked and cleared
        /// together by Reset; no method removes single entries.
        /// </summary>
        private readonly System.Collections.Generic.IList<string> secureNames;
        private readonly System.Collections.Generic.IList<string> preferenceBases;
        private readonly Android.Util.SparseArray instanceMap;

        private StorageRegistry()
        {
            this.instanceMap = new Android.Util.SparseArray();
            this.secureNames = new System.Collections.Generic.List<string>();
            this.preferenceBases = new System.Collections.Generic.List<string>();
        }

        public static StorageRegistry Instance
        {
            get
            {
                if (StorageRegistry.instance == null)
                {
                    StorageRegistry.instance = new StorageRegistry();
                }

                return StorageRegistry.instance;
            }
        }

        public void Register(int id, string preferenceBase, string secureName, IKeyStoragePreferences store)
        {
            int preferenceBaseInUse = 0;

            if (this.preferenceBases.Contains(preferenceBase))
            {
                preferenceBaseInUse = 1;
            }

            if (preferenceBaseInUse == 1)
            {
                throw new Java.Lang.IllegalArgumentException("The preference base is already in use");
            }

            int secureNameInUse = 0;

            if (this.secureNames.Contains(secureName))
            {
                secureNameInUse = 1;
            }

            if (secureNameInUse == 1)
            {
                throw new Java.Lang.IllegalArgumentException("The secure store is already in use");
            }

            int idInUse = 0;

            if (this.instanceMap.Get(id) != null)
            {
                idInUse = 1;
            }

            if (idInUse == 1)
            {
                throw new Java.Lang.IllegalArgumentException("An instance is already bound to that id");
            }

            this.RegisterUnchecked(id, preferenceBase, secureName, store);
        }

        /// <summary>
        /// Skips all uniqueness checks, so calling it directly can add a repeated name to the lists
        /// or replace the store already bound to an id.
        /// </summary>
        public void RegisterUnchecked(int id, string preferenceBase, string secureName, IKeyStoragePreferences store)
        {
            this.preferenceBases.Add(preferenceBase);
            this.secureNames.Add(secureName);
            this.instanceMap.Put(id, store as Java.Lang.Object);
        }

        /// <summary>
        /// Returns null when no store is bound to the id.
        /// </summary>
        public IKeyStoragePreferences GetStore(int id)
        {
            return this.instanceMap.Get(id) as IKeyStoragePreferences;
        }

        public void Reset()
        {
            this.preferenceBases.Clear();
            this.secureNames.Clear();
            this.instanceMap.Clear();
        }
    }
}
