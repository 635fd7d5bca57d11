/*
 * User access for id lookup, detail, listing, login, saving, group assignment and a forgot call.
 * Most methods choose between two UserDao methods by Common.Common.MODE_LOCAL. getId and forgot
 * call the same DAO method in both modes.
 */
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class UserRepository
    {

        public static async Task<int> getId(User user)
        {
            return await UserDao.getId(user);
        }

        public static async Task<string> userDetail(int id)
        {
            if (Common.Common.MODE_LOCAL)
                return await UserDao.getUserDetail(id);
            else
                return await UserDao.userDetail(id);
        }

        public static async Task<string> users()
        {
            if (Common.Common.MODE_LOCAL)
                return await UserDao.getAllUser();
            else
                return await UserDao.users();
        }

        /// <summary>
        /// In local mode, login is answered by UserDao.getUser with the given user; otherwise
        /// UserDao.login handles it. The string result goes back unchanged.
        /// </summary>
        public static async Task<string> login(User user)
        {
            if (Common.Common.MODE_LOCAL)
                return await UserDao.getUser(user);
            else
                return await UserDao.login(user);
        }

        public static async Task<string> save(User user)
        {
            if (Common.Common.MODE_LOCAL)
                return await UserDao.saveUser(user);
            else
                return await UserDao.save(user);
        }

        /// <summary>
        /// Local mode uses saveUserGroup, otherwise saveToGroup, both with the same user object.
        /// </summary>
        public static async Task<string> saveToGroup(User user)
        {
            if (Common.Common.MODE_LOCAL)
                return  await UserDao.saveUserGroup(user);
            else
                return await UserDao.saveToGroup(user);
        }

        public static async Task<string> forgot(User user)
        {
            return await UserDao.forgot(user);
        }

    }
}
