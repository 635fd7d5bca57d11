/*
 * Holds one process-wide Session for the logged-in user. Instance creates the manager on first
 * access under a lock, so concurrent first calls get the same object. CreateSession fills that
 * same Session in place and marks it authenticated; EndSession nulls each field and clears the
 * flag. Neither of these two methods takes the lock.
 */
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Viewmodels
{
    public class SessionManager
    {
        private static readonly object _lock = new object();

        private static SessionManager _instance;
        /// <summary>
        /// Never replaced after construction, so any code holding this reference sees later
        /// CreateSession and EndSession changes.
        /// </summary>
        public Session Session { get; private set; }

        private SessionManager()
        {
            Session = new Session();
        }

        public static SessionManager Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new SessionManager();
                    }

                    return _instance;
                }
            }
        }

        public void CreateSession(string userId, string profileId, string username, string email, string token)
        {
            Session.UserId = userId;
            Session.ProfileId = profileId;
            Session.Username = username;
            Session.Email = email;
            Session.Token = token;
            Session.IsAuthenticated = true;
        }

        public void EndSession()
        {
            Session.UserId = null;
            Session.ProfileId = null;
            Session.Username = null;
            Session.Email = null;
            Session.Token = null;
            Session.IsAuthenticated = false;
        }
    }
}
