/*
 * Stores each command-line argument as a note, writes every list to isolated storage, then reads
 * the "notes" list back and prints it. The application service comes first because the persistence
 * service keeps its cached lists in that service's State.
 */
using BrideTia.WP7.Toolkit.Base;
using BrideTia.WP7.Toolkit.Persist;
using Microsoft.Phone.Shell;
using System;

public interface INote : IIcBase
{
    string Text { get; set; }
}

public class Note : INote
{
    public Guid Id { get; set; }
    public string Text { get; set; }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // The host's part: the phone makes the application service at start.
        new PhoneApplicationService();

        var service = new IcSmartPersistService();
        service.Initialize();
        foreach (var text in args)
            service.AddObject<Note, INote>(new Note { Id = Guid.NewGuid(), Text = text }, "notes");
        service.PersistAll();

        // New items go ahead of older ones, so the arguments "a b" print "b" and then "a".
        foreach (var note in service.LoadObjectList<Note, INote>("notes"))
            Console.WriteLine(note.Text);
    }
}
