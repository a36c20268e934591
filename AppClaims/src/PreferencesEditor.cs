/*
 * Buffers preference changes in memory and passes them to a FileEncryptedStore in one call. Put
 * methods write into a ValueStore, Remove drops the key there and records it in a removal list,
 * and Clear only sets a flag. Apply and Commit both pass the flag, list and store to SetPrefs,
 * differing in the first argument and in Commit returning the result. None of this state is reset
 * here, so reusing the editor passes the same changes again.
 */
using Android.Content;
using Android.Runtime;
using System;
using System.Collections.Generic;

namespace App.Claims
{
    internal sealed class PreferencesEditor : Java.Lang.Object, ISharedPreferencesEditor
    {
        private readonly FileEncryptedStore mEditorContext;
        private bool mClear = false;
        private readonly List<string> mRemoveList = new List<string>();
        private readonly ValueStore editorImpl = new ValueStore();


        public PreferencesEditor(FileEncryptedStore context)
        {
            mEditorContext = context;
        }

        /// <summary>
        /// This constructor leaves mEditorContext unset.
        /// </summary>
        public PreferencesEditor(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }


        #region ISharedPreferencesEditor
        public void Apply()
        {
            mEditorContext.SetPrefs(false, mClear, mRemoveList, editorImpl);

        }

        public ISharedPreferencesEditor Clear()
        {
            // Puts made before or after this stay in editorImpl and reach SetPrefs along with the
            // flag.
            mClear = true;

            return this;
        }

        public bool Commit()
        {
            return mEditorContext.SetPrefs(true, mClear, mRemoveList, editorImpl);
        }

        public ISharedPreferencesEditor PutBoolean(string key, bool value)
        {
            editorImpl.SetValue(key, value);
            return this;

        }

        public ISharedPreferencesEditor PutFloat(string key, float value)
        {
            editorImpl.SetValue(key, value);
            return this;
        }

        public ISharedPreferencesEditor PutInt(string key, int value)
        {
            editorImpl.SetValue(key, value);
            return this;

        }

        public ISharedPreferencesEditor PutLong(string key, long value)
        {
            editorImpl.SetValue(key, value);
            return this;

        }

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            editorImpl.SetValue(key, value);
            return this;

        }

        public ISharedPreferencesEditor PutStringSet(string key, System.Collections.Generic.ICollection<string> values)
        {
            editorImpl.SetValue(key, values);
            return this;

        }

        public ISharedPreferencesEditor Remove(string key)
        {
            // A put followed by a remove of the same key therefore sends no value for it.
            editorImpl.Remove(key);
            mRemoveList.Add(key);

            return this;
        }
        #endregion
    }
}
