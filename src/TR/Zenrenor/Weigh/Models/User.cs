/*
 * User record that holds each fact twice, as a typed or plain-named member and as a v- or
 * i-prefixed text member, such as UserId and idUser or Status and iStatus. Nothing here keeps the
 * two in step, and isMaster defaults to false.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class User
    {
        public int UserId { get; set; }
        public string? idUser { get; set; }
        public int UserProfileId { get; set; }
        public string? idUserProfile { get; set; }
        public string? Profile { get; set; }
        public string? vProfile { get; set; }
        public string? Name { get; set; }
        public string? vName { get; set; }
        public string? Password { get; set; }
        public string? vPassword { get; set; }
        public string? Email { get; set; }
        public string? vEmail { get; set; }
        public string? Token { get; set; }
        public string? vToken { get; set; }
        public int Status { get; set; }
        public string? iStatus { get; set; }
        public bool isMaster { get; set; }
        public string? dtCreation { get; set; }
        public string? Creation { get; set; }
        public string? dtLastUpdate { get; set; }
        public string? LastUpdate { get; set; }
    }
}
