/// <summary>
/// Three callback shapes for scene events, messages and posts, each returning bool.
/// </summary>
public interface ISceneEvent
{
    bool OnEvent(int what);
}

public interface ISceneMessage
{
    bool OnMessage(int what, object data);
}

public interface IScenePost
{
    bool OnPost(string title, object data);
}
