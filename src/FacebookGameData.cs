using System.Collections.Generic;

/// <summary>
/// What FacebookAPI knows: the logged user, the friends that play and the friends that can be invited.
/// </summary>
public class FacebookGameData
{
    public User user = new User();
    public List<User> friends = new List<User>();
    public List<User> invitableFriends = new List<User>();

    /// <summary>
    /// The user of the list with the same id, or null.
    /// </summary>
    public User GetUserInList(List<User> list, User user)
    {
        foreach (User u in list)
        {
            if (u != null && user != null && u.id == user.id)
            {
                return u;
            }
        }
        return null;
    }
}
