/*
 * Login state: user and profile ids, name, email and token as text, plus an authentication flag
 * that defaults to false.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Session
    {
        public string? UserId { get; set; }        
        public string? ProfileId { get; set; }        
        public string? Username { get; set; }        
        public string? Email { get; set; }        
        public string? Token { get; set; }
        public bool IsAuthenticated { get; set; }
    }
}
