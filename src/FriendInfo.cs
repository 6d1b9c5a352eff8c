/// <summary>
/// Empty placeholder types with no members.
/// </summary>
public sealed class FriendInfo 
{
}

public sealed class FriendCollection
{
}
