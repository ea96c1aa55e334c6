/*
 * Exercises the persistence service from end to end: adding, merging, replacing, updating and
 * deleting cached lists, writing them to isolated storage files, and reading them back after a
 * simulated restart. Each test starts from an emptied store and a fresh application service.
 * Storage is shared across the process, so the tests sit in one xUnit collection.
 */
using BrideTia.WP7.Toolkit.Base;
using BrideTia.WP7.Toolkit.Persist;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using Xunit;

namespace BrideTia.WP7.Toolkit.Tests
{
    public interface INote : IIcBase
    {
        string Text { get; set; }
    }

    public class Note : INote
    {
        public Guid Id { get; set; }
        public string Text { get; set; }
    }

    public interface IDraft : INote
    {
    }

    public class Draft : Note, IDraft
    {
    }

    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which matters because isolated storage
    /// and PhoneApplicationService.Current are shared across the process.
    /// </summary>
    [Collection("Store")]
    public class PersistTests
    {
        private IcSmartPersistService _service;

        /// <summary>
        /// xUnit makes a new instance for each test, so every test begins with the user store
        /// removed and a new service.
        /// </summary>
        public PersistTests()
        {
            IsolatedStorageFile.GetUserStoreForApplication().Remove();
            _service = Restart();
        }

        private static IcSmartPersistService Restart()
        {
            // A new PhoneApplicationService replaces Current with an empty State, much as a fresh
            // launch would. Files in isolated storage survive, so only what was persisted can come
            // back.
            new PhoneApplicationService();
            return new IcSmartPersistService();
        }

        private static Note NewNote(string text)
        {
            return new Note { Id = Guid.NewGuid(), Text = text };
        }

        private string[] LoadTexts()
        {
            return _service.LoadObjectList<Note, INote>("notes").Select(n => n.Text).ToArray();
        }

        [Fact]
        public void AddsLoadsUpdatesAndDeletesInMemory()
        {
            var first = NewNote("first");
            var second = NewNote("second");

            Assert.True(_service.AddObject<Note, INote>(first, "notes"));
            _service.AddObjectList<Note, INote>(new List<INote> { second }, true, "notes");
            // Merging with true puts the new item ahead of the existing one: after adding first
            // and then [second], the list reads second, first.
            Assert.Equal(new[] { "second", "first" }, LoadTexts());

            // The item whose Id matches is replaced by the new object, so "first" becomes
            // "changed" and keeps its place.
            Assert.True(_service.UpdateObject<Note, INote>(first.Id, new Note { Id = first.Id, Text = "changed" }));
            Assert.True(_service.DeleteObject<Note, INote>(second, "notes"));
            Assert.Equal(new[] { "changed" }, LoadTexts());
            Assert.True(_service.IsObjectCached<INote>());
        }

        [Fact]
        public void ReplaceUnknownIdAndDeletedListRules()
        {
            _service.AddObject<Note, INote>(NewNote("old"), "notes");
            // With false the given list replaces the cached items, so only "new" remains.
            _service.AddObjectList<Note, INote>(new List<INote> { NewNote("new") }, false, "notes");
            Assert.Equal(new[] { "new" }, LoadTexts());
            // An Id that no item has gives false.
            Assert.False(_service.UpdateObject<Note, INote>(Guid.NewGuid(), NewNote("none")));

            _service.PersistObject<Note, INote>("notes");
            // Deleting the list removes the cache and the app state entry, which is the prefix
            // plus the interface name ("IcSmartPersist_INote" under the default settings). A
            // default load then gives an empty list, while a load with both flags false throws
            // FileEmptyException.
            Assert.True(_service.DeleteObjectList<INote>("notes"));

            Assert.False(_service.IsObjectCached<INote>());
            Assert.False(PhoneApplicationService.Current.State.ContainsKey(_service.Settings.AppStatePrefix + "INote"));
            Assert.Empty(LoadTexts());
            Assert.Throws<FileEmptyException>(() => _service.LoadObjectList<Note, INote>("notes", false, false));
        }

        [Fact]
        public void PersistedListIsReadFromTheFileAfterARestart()
        {
            // Nothing is persisted yet, because the constructor emptied the store.
            Assert.False(_service.IsObjectPersisted<INote>("notes"));
            _service.AddObject<Note, INote>(NewNote("kept"), "notes");
            Assert.True(_service.PersistObject<Note, INote>("notes"));

            _service = Restart();
            // After the restart the cache is empty, so persisting reports false, while the file
            // written before the restart is still there.
            Assert.False(_service.PersistObject<Note, INote>("notes"));
            Assert.True(_service.IsObjectPersisted<INote>("notes"));
            // Deleting an item the list does not hold still returns true, and the following load
            // reads the file's one item.
            Assert.True(_service.DeleteObject<Note, INote>(NewNote("other"), "notes"));
            Assert.Equal(new[] { "kept" }, LoadTexts());

            _service.DeleteObjectList<INote>("notes");
            Assert.False(_service.IsObjectPersisted<INote>("notes"));
        }

        [Fact]
        public void PersistAllSkipsCacheOnlyListsAndInitializeCachesTheRest()
        {
            _service.AddObject<Note, INote>(NewNote("kept"), "notes");
            // The third argument true keeps the drafts list cache-only. PersistAll therefore
            // writes only the notes, and after the restart Initialize caches INote but not IDraft.
            _service.AddObject<Draft, IDraft>(new Draft { Id = Guid.NewGuid(), Text = "draft" }, "drafts", true);
            Assert.True(_service.PersistAll());

            _service = Restart();
            _service.Initialize();
            Assert.True(_service.IsObjectCached<INote>());
            Assert.False(_service.IsObjectCached<IDraft>());
            var notes = _service.LoadObjectList<Note, INote>("notes");
            Assert.Equal("kept", notes.Single().Text);

            // notes[0] is the item read back from the file, and deleting it leaves the list empty.
            Assert.True(_service.DeleteObject<Note, INote>(notes[0], "notes"));
            Assert.Empty(LoadTexts());
        }

        [Fact]
        public void InitializeKeepsTheNewestOfTwoFilesForOneInterface()
        {
            _service.AddObject<Note, INote>(NewNote("old"), "notes");
            _service.PersistObject<Note, INote>("notes");
            // Both names share the one INote cache, so "other" is written as [new, old] and
            // "notes" as [old]. After the restart Initialize keeps the newer "other" file, so
            // loading gives new, old.
            _service.AddObject<Note, INote>(NewNote("new"), "other");
            _service.PersistObject<Note, INote>("other");

            _service = Restart();
            _service.Initialize();
            Assert.Equal(new[] { "new", "old" }, _service.LoadObjectList<Note, INote>("other").Select(n => n.Text));
        }
    }
}
