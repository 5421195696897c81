// Stand-in for the game's server: in process, it answers each request that ND.ClientServer's
// ServerInteraction hands it with the request's own (controller, action) command, then with the
// commands the host queued for that request (as the real server adds, say, an advert to show).
using System.Collections.Generic;

public static class GameServer
{
    static readonly Dictionary<string, List<KeyValuePair<string, string>>> s_queued = new Dictionary<string, List<KeyValuePair<string, string>>>();

    /// <summary>The host's call: the next answer to (controller, action) carries this command too.</summary>
    public static void Queue(string controller, string action, string commandController, string commandAction)
    {
        string key = controller + "/" + action;
        if (!s_queued.ContainsKey(key))
        {
            s_queued[key] = new List<KeyValuePair<string, string>>();
        }
        s_queued[key].Add(new KeyValuePair<string, string>(commandController, commandAction));
    }

    /// <summary>The commands answering the request: its own, then the queued ones (once).</summary>
    public static List<KeyValuePair<string, string>> Answer(string controller, string action)
    {
        string key = controller + "/" + action;
        var answer = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(controller, action) };
        List<KeyValuePair<string, string>> queued;
        if (s_queued.TryGetValue(key, out queued))
        {
            answer.AddRange(queued);
            s_queued.Remove(key);
        }
        return answer;
    }
}
