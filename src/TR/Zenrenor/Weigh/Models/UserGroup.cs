/*
 * Links a user to an admin user under a group id, all held as integers.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class UserGroup
    {
        public int UserGroupId { get; set; }
        public int UserAdminId { get; set; }
        public int UserId { get; set; }

        public UserGroup(int UserGroupId, int UserAdminId, int UserId)
        {
            this.UserGroupId = UserGroupId;
            this.UserAdminId = UserAdminId;
            this.UserId = UserId;
        }

        /// <summary>
        /// All three ids stay 0.
        /// </summary>
        public UserGroup()
        {
        }
    }
}
