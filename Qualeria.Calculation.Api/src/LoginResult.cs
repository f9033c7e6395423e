/*
 * Result and exception types for login. LoginResult carries a success flag, a message and the
 * product and role names granted to the user; the exception classes carry only a message.
 */
using Qualeria.Calculation.Api.Entity;
using System.Collections.Generic;

namespace Qualeria.Calculation.Api
{

    public class LoginResult
    {
        public bool IsLoggedIn { get; set; }
        public string Message { get; set; }
        public IEnumerable<AuthenticationInfo> Authentications { get; private set; }

        /// <summary>
        /// Internal, so only this assembly creates results; Login passes an empty sequence rather
        /// than null on failure and a null message on success.
        /// </summary>
        internal LoginResult(bool isLoggedIn, string message, IEnumerable<AuthenticationInfo> auths)
        {
            IsLoggedIn = isLoggedIn;
            Message = message;
            Authentications = auths;
        }
    }

    public class AuthenticationInfo
    {
        public string Name { get; set; }
        public string Role { get; set; }
    }

    public class NotAuthenticationExeption : System.Exception
    {
        public NotAuthenticationExeption(string message) : base(message)
        {

        }
    }

    public class NotAuthorizedExeption : System.Exception
    {
        public NotAuthorizedExeption(string message) :base(message)
        {

        }
    }

    public class NotLicensedExeption : System.Exception
    {
        public NotLicensedExeption(string message) : base(message)
        {

        }
    }
}
