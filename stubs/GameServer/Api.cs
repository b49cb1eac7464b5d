// Stands in for the game's web server: the answers to the calls the game's scripts make, in the
// formats they parse (see RankingManager, Login/ServiceMng, RankingTest, FileVerMgr, WebAct).
using System.Globalization;

namespace GameServer;

public class Api
{
    const int DECRYPT_KEY = 543210;                              // RankingManager.DECRYPT_KEY
    const int ErrorRequest = 103;                                // eNetworkError.Request
    static readonly TimeSpan DefaultLength = new TimeSpan(22, 59, 0); // RankingManager.m_EventTotalTime

    readonly Store store;
    readonly int groupSize;

    public Api(Store store, int groupSize)
    {
        this.store = store;
        this.groupSize = groupSize;
    }

    static object Error(int code) { return new Dictionary<string, object> { ["Error"] = code }; }

    static string Str(Dictionary<string, string> f, string name)
    {
        string v;
        return f.TryGetValue(name, out v) ? v : null;
    }

    static int? Int(Dictionary<string, string> f, string name)
    {
        int v;
        return int.TryParse(Str(f, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (int?)null;
    }

    // path: below /appli/buddycoin/ (or /admin/...). Returns null for an unknown path.
    public object Handle(string path, Dictionary<string, string> f)
    {
        if (path.StartsWith("v0/")) path = path.Substring(3);    // v0/Game/CreateDummyUser.php
        DateTime now = DateTime.Now;
        switch (path)
        {
            case "User/userregist.php": return UserRegist(f);
            case "Game/GetEncryptKey.php": return new { Key = store.EncryptKey ^ DECRYPT_KEY };
            case "Game/GetEventBonusMast.php": return GetEventBonusMast(f);
            case "Game/CreateUser.php": return CreateUser(f);
            case "Game/IsEventOpen.php":
                return new { IsOpen = store.CurrentEvent != null && store.CurrentEvent.IsOpen(now) };
            case "Game/EntryRankingGroup.php": return EntryRankingGroup(f, now);
            case "Game/UpdateRankingPoint.php": return UpdateRanking(f, now, true);
            case "Game/UpdateRankingGroup.php": return UpdateRanking(f, now, false);
            case "Game/GetRankingInfoList.php": return GetRankingInfoList(f);
            case "Game/GetUserInfoList.php": return GetUserInfoList();
            case "Game/GetEventRemainingTime.php": return GetEventRemainingTime(f, now);
            case "Game/CheckEventReward.php": return CheckEventReward(f);
            case "Game/NotifyGetEventReward.php": return NotifyGetEventReward(f);
            case "Game/CreateDummyUser.php": return CreateDummyUser(f, now);
            case "Game/Version/GetAsbVer.php": return store.AsbVer;
            case "/admin/event": return SetEvent(f);
            case "/admin/asbver": return SetAsbVer(f);
        }
        return null;
    }

    // userid, provider, name, test -> {"Error":0,"id":N}; the same userid keeps its id, a new name renames.
    object UserRegist(Dictionary<string, string> f)
    {
        string uid = Str(f, "userid");
        if (string.IsNullOrEmpty(uid)) return Error(ErrorRequest);
        User u = store.Users.Find(x => x.Uid == uid);
        if (u == null)
        {
            u = store.AddUser(Str(f, "name"));
            u.Uid = uid;
        }
        else if (!string.IsNullOrEmpty(Str(f, "name")))
            u.Name = Str(f, "name");
        u.Provider = Int(f, "provider") ?? u.Provider;
        u.Test = Int(f, "test") ?? u.Test;
        store.Save();
        return new { Error = 0, id = u.Id };
    }

    // UserName -> {"UserID":N,"UserName":"..."}
    object CreateUser(Dictionary<string, string> f)
    {
        string name = Str(f, "UserName");
        if (string.IsNullOrEmpty(name)) return Error(ErrorRequest);
        User u = store.AddUser(name);
        store.Save();
        return new { UserID = u.Id, UserName = u.Name };
    }

    // EventID -> {"EventBonusMast":[{"eventID","monsterID","pointBonusRate"}]}, every value ^ key.
    object GetEventBonusMast(Dictionary<string, string> f)
    {
        int id = Int(f, "EventID") ?? -1;
        Event ev = store.Events.Find(e => e.Id == id);
        var list = new List<object>();
        if (ev != null)
            foreach (Bonus b in ev.Bonus)
                list.Add(new { eventID = ev.Id ^ store.EncryptKey, monsterID = b.MonsterId ^ store.EncryptKey, pointBonusRate = b.Rate ^ store.EncryptKey });
        return new { EventBonusMast = list };
    }

    // UserID -> {"EventID":E,"GroupID":G}; only while the current event is open.
    object EntryRankingGroup(Dictionary<string, string> f, DateTime now)
    {
        User u = store.FindUser(Int(f, "UserID") ?? -1);
        Event ev = store.CurrentEvent;
        if (u == null || ev == null || !ev.IsOpen(now)) return Error(ErrorRequest);
        Entry e = store.Enter(u, ev, groupSize, 0);
        store.Save();
        return new { EventID = e.EventId, GroupID = e.GroupId };
    }

    // UpdateRankingPoint: UserID, Point (^ key); UpdateRankingGroup: UserID.
    // -> {"IsFinished":bool,"Point":P}; P is the stored point, plain (RankingManager reads it unmasked).
    object UpdateRanking(Dictionary<string, string> f, DateTime now, bool setPoint)
    {
        int userId = Int(f, "UserID") ?? -1;
        Entry e = store.LatestEntry(userId);
        if (e == null) return Error(ErrorRequest);
        Event ev = store.Events.Find(x => x.Id == e.EventId);
        bool finished = ev == null || ev.IsFinished(now);
        int? masked = Int(f, "Point");
        if (setPoint && !finished && masked != null)
        {
            e.Point = masked.Value ^ store.EncryptKey;
            store.Save();
        }
        return new { IsFinished = finished, Point = e.Point };
    }

    // UserID -> {"RankingInfoList":[{"userID","groupID","point"(^ key),"ranking"}]} of the user's group.
    object GetRankingInfoList(Dictionary<string, string> f)
    {
        Entry mine = store.LatestEntry(Int(f, "UserID") ?? -1);
        if (mine == null) return Error(ErrorRequest);
        List<Entry> group = store.Entries.FindAll(e => e.GroupId == mine.GroupId);
        group.Sort((a, b) => a.Point != b.Point ? b.Point.CompareTo(a.Point) : a.UserId.CompareTo(b.UserId));
        var list = new List<object>();
        for (int i = 0; i < group.Count; i++)
            list.Add(new { userID = group[i].UserId, groupID = group[i].GroupId, point = group[i].Point ^ store.EncryptKey, ranking = i + 1 });
        return new { RankingInfoList = list };
    }

    // -> {"UserInfoList":[{"userID","userName","entryEventID","groupID"}]}: every user (the UserID the
    // game appends here is NetworkMgr's, never set, so the caller is not known).
    object GetUserInfoList()
    {
        var list = new List<object>();
        foreach (User u in store.Users)
        {
            Entry e = store.LatestEntry(u.Id);
            bool held = e != null && !e.Rewarded;
            list.Add(new { userID = u.Id, userName = u.Name, entryEventID = held ? e.EventId : -1, groupID = held ? e.GroupId : -1 });
        }
        return new { UserInfoList = list };
    }

    // EventID -> {"RemainingTime":"H:MM:SS"} (hours may pass 24; "0:00:00" once ended).
    object GetEventRemainingTime(Dictionary<string, string> f, DateTime now)
    {
        int id = Int(f, "EventID") ?? -1;
        Event ev = store.Events.Find(e => e.Id == id) ?? store.CurrentEvent;
        TimeSpan left = ev == null || ev.End <= now ? TimeSpan.Zero : ev.End - now;
        return new { RemainingTime = string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds) };
    }

    // UserID -> {"Reward":bool}: true when the user holds no entry whose reward is still to be taken
    // (RankingManager then drops its entry); false while the entry is running or its reward is waiting.
    object CheckEventReward(Dictionary<string, string> f)
    {
        int userId = Int(f, "UserID") ?? -1;
        if (store.FindUser(userId) == null) return Error(ErrorRequest);
        Entry e = store.LatestEntry(userId);
        return new { Reward = e == null || e.Rewarded };
    }

    // UserID -> {"Error":0}; marks the reward of the user's finished entry as taken (again: no change).
    object NotifyGetEventReward(Dictionary<string, string> f)
    {
        Entry e = store.LatestEntry(Int(f, "UserID") ?? -1);
        Event ev = e == null ? null : store.Events.Find(x => x.Id == e.EventId);
        if (e == null || (ev != null && !ev.IsFinished(DateTime.Now))) return Error(ErrorRequest);
        e.Rewarded = true;
        store.Save();
        return new { Error = 0 };
    }

    // InfoList = {"list":[{"name":..,"point":float}]} -> {"Count":N}. The users are entered into the
    // open event, if any, with (int)point points.
    object CreateDummyUser(Dictionary<string, string> f, DateTime now)
    {
        string json = Str(f, "InfoList");
        if (string.IsNullOrEmpty(json)) return Error(ErrorRequest);
        System.Text.Json.JsonElement list;
        try { list = System.Text.Json.JsonDocument.Parse(json).RootElement.GetProperty("list"); }
        catch (Exception) { return Error(ErrorRequest); }
        Event ev = store.CurrentEvent;
        int count = 0;
        foreach (var item in list.EnumerateArray())
        {
            User u = store.AddUser(item.GetProperty("name").GetString());
            u.Dummy = true;
            if (ev != null && ev.IsOpen(now))
                store.Enter(u, ev, groupSize, (int)item.GetProperty("point").GetDouble());
            count++;
        }
        store.Save();
        return new { Count = count };
    }

    // Admin: fields start, end (local date/time), minutesLeft, ended=1, new=1, bonus ("monsterID:rate,...").
    // -> the current event.
    public object SetEvent(Dictionary<string, string> f)
    {
        DateTime now = DateTime.Now;
        Event ev = store.CurrentEvent;
        if (ev == null || Str(f, "new") == "1")
        {
            Event prev = ev;
            ev = new Event { Id = prev == null ? 1 : prev.Id + 1, Start = now, End = now + DefaultLength };
            if (prev != null) ev.Bonus = new List<Bonus>(prev.Bonus);
            store.Events.Add(ev);
        }
        if (Str(f, "start") != null) ev.Start = DateTime.Parse(Str(f, "start"), CultureInfo.InvariantCulture);
        if (Str(f, "end") != null) ev.End = DateTime.Parse(Str(f, "end"), CultureInfo.InvariantCulture);
        if (Int(f, "minutesLeft") != null) ev.End = now.AddMinutes(Int(f, "minutesLeft").Value);
        if (Str(f, "ended") == "1") ev.End = now;
        if ((Int(f, "minutesLeft") != null || Str(f, "ended") == "1") && ev.Start > now) ev.Start = now;
        if (Str(f, "bonus") != null)
        {
            ev.Bonus = new List<Bonus>();
            foreach (string pair in Str(f, "bonus").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = pair.Split(':');
                ev.Bonus.Add(new Bonus { MonsterId = int.Parse(p[0]), Rate = int.Parse(p[1]) });
            }
        }
        store.Save();
        return new
        {
            EventID = ev.Id,
            Start = ev.Start.ToString("yyyy-MM-dd HH:mm:ss"),
            End = ev.End.ToString("yyyy-MM-dd HH:mm:ss"),
            IsOpen = ev.IsOpen(now),
            IsFinished = ev.IsFinished(now),
            Bonus = ev.Bonus,
        };
    }

    // Admin: name, ver -> the version table GetAsbVer.php answers.
    object SetAsbVer(Dictionary<string, string> f)
    {
        string name = Str(f, "name");
        int? ver = Int(f, "ver");
        if (string.IsNullOrEmpty(name) || ver == null) return Error(ErrorRequest);
        store.AsbVer[name] = ver.Value;
        store.Save();
        return store.AsbVer;
    }
}
