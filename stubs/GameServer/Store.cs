// Stands in for the game's web server: its store of users, events, ranking groups, entries (points)
// and the asset-bundle version table, kept as one JSON file in the data folder.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServer;

public class User
{
    public int Id { get; set; }
    public string Uid { get; set; }          // userregist's "userid" (null for CreateUser/CreateDummyUser users)
    public int Provider { get; set; }
    public int Test { get; set; }
    public bool Dummy { get; set; }
    public string Name { get; set; } = "";
}

public class Bonus
{
    public int MonsterId { get; set; }
    public int Rate { get; set; }            // pointBonusRate, in hundredths (150 = 1.5)
}

public class Event
{
    public int Id { get; set; }
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public List<Bonus> Bonus { get; set; } = new List<Bonus>();

    public bool IsOpen(DateTime now) { return Start <= now && now < End; }
    public bool IsFinished(DateTime now) { return now >= End; }
}

public class Group
{
    public int Id { get; set; }
    public int EventId { get; set; }
}

public class Entry
{
    public int UserId { get; set; }
    public int EventId { get; set; }
    public int GroupId { get; set; }
    public int Point { get; set; }
    public bool Rewarded { get; set; }       // NotifyGetEventReward was called
}

public class Store
{
    public int EncryptKey { get; set; }      // the real key; GetEncryptKey hands it out masked
    public int NextUserId { get; set; } = 1;
    public int NextGroupId { get; set; } = 1;
    public List<User> Users { get; set; } = new List<User>();
    public List<Event> Events { get; set; } = new List<Event>();
    public List<Group> Groups { get; set; } = new List<Group>();
    public List<Entry> Entries { get; set; } = new List<Entry>();
    public Dictionary<string, int> AsbVer { get; set; } = new Dictionary<string, int>();

    [JsonIgnore] public string FilePath;

    static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true };

    public static Store Load(string dir)
    {
        Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, "store.json");
        Store s = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), Options) : new Store();
        s.FilePath = path;
        if (s.EncryptKey == 0)
        {
            s.EncryptKey = Random.Shared.Next(1, 0x40000000);
            s.Save();
        }
        return s;
    }

    public void Save()
    {
        string tmp = FilePath + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(this, Options));
        File.Move(tmp, FilePath, true);
    }

    public Event CurrentEvent { get { return Events.Count == 0 ? null : Events[Events.Count - 1]; } }

    public User FindUser(int id) { return Users.Find(u => u.Id == id); }

    // The user's latest entry (the event they are in, or were in last).
    public Entry LatestEntry(int userId) { return Entries.FindLast(e => e.UserId == userId); }

    public User AddUser(string name)
    {
        User u = new User { Id = NextUserId++, Name = name ?? "" };
        Users.Add(u);
        return u;
    }

    // Puts the user into the event: the first group of the event with room, else a new group.
    public Entry Enter(User u, Event ev, int groupSize, int point)
    {
        Entry entry = Entries.Find(e => e.UserId == u.Id && e.EventId == ev.Id);
        if (entry != null) return entry;
        Group g = Groups.Find(x => x.EventId == ev.Id && Entries.Count(e => e.GroupId == x.Id) < groupSize);
        if (g == null)
        {
            g = new Group { Id = NextGroupId++, EventId = ev.Id };
            Groups.Add(g);
        }
        entry = new Entry { UserId = u.Id, EventId = ev.Id, GroupId = g.Id, Point = point };
        Entries.Add(entry);
        return entry;
    }
}
