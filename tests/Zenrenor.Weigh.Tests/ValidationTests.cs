/*
 * Checks the static Validation rules directly, without a database or a server: email format, login
 * inputs, password strength, and the MD5 hashing that login and sign-up compare.
 */
using TR.Zenrenor.Weigh.Common;
using Xunit;

namespace Zenrenor.Weigh.Tests
{
    /// <summary>The login and sign-up rules that the login screen applies before it calls a repository.</summary>
    public class ValidationTests
    {
        [Fact]
        public void LoginNeedsAWellFormedEmailAndAPassword()
        {
            Assert.True(Validation.ValidLogin("storer@example.com", "Secret123"));
            // An email with no dot in its domain fails, and so does an empty password.
            Assert.False(Validation.ValidLogin("storer@example", "Secret123"));
            Assert.False(Validation.ValidLogin("storer@example.com", ""));
        }

        [Fact]
        public void EmailWithTextAroundItIsRejected()
        {
            Assert.True(Validation.EmailIsValid("first.last@mail.example.com"));
            // Trailing text makes the email invalid, so the whole string must match, not just part
            // of it.
            Assert.False(Validation.EmailIsValid("first.last@mail.example.com extra"));
        }

        [Fact]
        public void PasswordNeedsANumberACapitalAndEightCharacters()
        {
            Assert.True(Validation.PasswordIsValid("Abcdefg1"));
            // A missing capital fails, and so do seven characters.
            Assert.False(Validation.PasswordIsValid("abcdefg1"));
            Assert.False(Validation.PasswordIsValid("Abcdef1"));
        }

        [Fact]
        public void PasswordsAreStoredAsLowerCaseMd5Hex()
        {
            // The hash must be lowercase hex, and two inputs differing only in one non-ASCII
            // letter must hash differently.
            Assert.Equal("5f933566e6a228758725650790720349", Validation.CreateMD5("password"));
            Assert.NotEqual(Validation.CreateMD5("Año12345"), Validation.CreateMD5("Aéo12345"));
        }
    }
}
