/// <summary>
/// Public-field record of a user's ID, name, entered event ID and group ID.
/// </summary>
public class UserInfo
{
    public int userID;
    public string userName;
    public int entryEventID;
    public int groupID;
}
